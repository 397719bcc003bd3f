/*
 * Plain property bags that the JSON deserializer fills from the GET preference answer: a result
 * with a code and message, and data with the login id, registered devices, store texts, links and
 * the list of web-view menus.
 */
using System.Collections.Generic;

namespace TeldeNix.Response
{
    /// <summary>
    /// The answer to GET preference, as SettingPage reads it.
    /// </summary>
    public class SettingResponse
    {
        public Result result { get; set; }
        public Data data { get; set; }

        public class Result
        {
            /// <summary>
            /// The test expects 1 here on a successful answer.
            /// </summary>
            public int code { get; set; }
            public string message { get; set; }
        }

        public class Data
        {
            public string loginId { get; set; }
            public List<Device> devices { get; set; }
            public string help { get; set; }
            public string updateUrl { get; set; }
            public string guideUrl { get; set; }
            public string storeName { get; set; }
            public List<string> salesDate { get; set; }
            public string holiday { get; set; }
            public List<WebView> webviews { get; set; }
        }

        public class Device
        {
            /// <summary>
            /// The key is "ID" in the JSON; its value is the device id that requests put after
            /// "devices/".
            /// </summary>
            public string ID { get; set; }
            public string name { get; set; }
            public string lastLoginDate { get; set; }
        }

        public class WebView
        {
            public string description { get; set; }
            /// <summary>
            /// May be an empty string, which the test expects to come back as "" rather than null.
            /// </summary>
            public string url { get; set; }
        }
    }
}
