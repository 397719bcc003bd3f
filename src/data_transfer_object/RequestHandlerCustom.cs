using CefSharp;

namespace TeldeNix.data_transfer_object
{
    /// <summary>
    /// The web pages' request handler: requests go through as the browser makes them.
    /// </summary>
    public class RequestHandlerCustom : IRequestHandler
    {
    }
}
