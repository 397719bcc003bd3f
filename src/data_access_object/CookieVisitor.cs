using CefSharp;

namespace TeldeNix.data_access_object
{
    /// <summary>
    /// Keeps every cookie the browser holds by name in both web pages' cookieMap, where the pages
    /// read the saved "posAl" login from.
    /// </summary>
    public class CookieVisitor : ICookieVisitor
    {
        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            HoursHolidaysPage.cookieMap[cookie.Name] = cookie;
            ArrivalTimePage.cookieMap[cookie.Name] = cookie;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
