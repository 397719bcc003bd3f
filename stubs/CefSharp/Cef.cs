// Stand-in for CefSharp's cookie API: one in-memory cookie store for the whole process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CefSharp
{
    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool Secure { get; set; }
        public bool HttpOnly { get; set; }
        public DateTime? Expires { get; set; }
        public DateTime LastAccess { get; set; }
    }

    public interface ICookieVisitor : IDisposable
    {
        /// <summary>Called once per cookie; returning false stops the visit.</summary>
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        Task<bool> SetCookieAsync(string url, Cookie cookie);
        bool VisitAllCookies(ICookieVisitor visitor);
    }

    public static class Cef
    {
        private static readonly ICookieManager globalCookieManager = new MemoryCookieManager();

        public static ICookieManager GetGlobalCookieManager()
        {
            return globalCookieManager;
        }

        /// <summary>Keeps cookies by domain, path and name, as a browser does.</summary>
        private class MemoryCookieManager : ICookieManager
        {
            private readonly List<Cookie> cookies = new List<Cookie>();

            public Task<bool> SetCookieAsync(string url, Cookie cookie)
            {
                if (String.IsNullOrEmpty(cookie.Domain))
                {
                    cookie.Domain = new Uri(url).Host;
                }
                cookies.RemoveAll(c => c.Domain == cookie.Domain && c.Path == cookie.Path && c.Name == cookie.Name);
                cookies.Add(cookie);
                return Task.FromResult(true);
            }

            /// <summary>
            /// Visits run at once on the calling thread, in the order the cookies were set, unlike
            /// CefSharp, which visits them later on the CEF IO thread, ordered by longest path and
            /// then by earliest creation.
            /// </summary>
            public bool VisitAllCookies(ICookieVisitor visitor)
            {
                List<Cookie> visited = cookies.ToList();
                for (int i = 0; i < visited.Count; i++)
                {
                    bool deleteCookie = false;
                    bool goOn = visitor.Visit(visited[i], i, visited.Count, ref deleteCookie);
                    if (deleteCookie)
                    {
                        cookies.Remove(visited[i]);
                    }
                    if (!goOn)
                    {
                        break;
                    }
                }
                visitor.Dispose();
                return true;
            }
        }
    }
}
