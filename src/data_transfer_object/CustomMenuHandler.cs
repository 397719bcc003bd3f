using CefSharp;

namespace TeldeNix.data_transfer_object
{
    /// <summary>
    /// The web pages' context-menu handler.
    /// </summary>
    public class CustomMenuHandler : IContextMenuHandler
    {
    }
}
