using RestSharp;
using RestSharp.Serialization.Json;
using TeldeNix.Response;
using Xunit;

namespace TeldeNix.Tests
{
    public class SettingResponseTests
    {
        // GET preference as the server sends it, non-ASCII text escaped.
        private const string Preference = @"{""result"":{""code"":1,""message"":""\uC131\uACF5""},
""data"":{""loginId"":""store01"",""storeName"":""\uBD84\uC2DD \uBCF8\uC810"",
""devices"":[{""ID"":""0A1B2C3D4E5F"",""name"":""\uC8FC\uBC29 PC"",""lastLoginDate"":""2026-12-01 09:30:00""},
{""ID"":""AABBCCDDEEFF"",""name"":""\uCE74\uC6B4\uD130"",""lastLoginDate"":""2026-12-13 17:26:18""}],
""help"":""1588-0000"",""updateUrl"":""http://localhost:5000/files/TeldeNixSetup.exe"",
""guideUrl"":""http://localhost:5000/files/guide.pdf"",
""salesDate"":[""\uD3C9\uC77C 10:00 - 22:00"",""\uC8FC\uB9D0 11:00 - 21:00""],""holiday"":""\uC6D4\uC694\uC77C \uD734\uBB34"",
""webviews"":[{""description"":""\uC601\uC5C5\uC2DC\uAC04"",""url"":""http://localhost:5000/files/hours.html""},
{""description"":""\uB3C4\uCC29 \uC2DC\uAC04"",""url"":""""}]}}";

        /// <summary>
        /// The RestResponse carries only Content, which is all the deserializer reads, so no
        /// request is made.
        /// </summary>
        [Fact]
        public void PreferenceIsReadAsSettingPageReadsIt()
        {
            // The deserializer that RestClient.Execute<SettingResponse> uses for a JSON answer.
            SettingResponse response = new JsonSerializer().Deserialize<SettingResponse>(new RestResponse { Content = Preference });

            // The escaped JSON and the literal strings in the assertions must decode to the same
            // text, so the result depends on the source file being saved in an encoding the
            // compiler reads correctly.
            Assert.Equal(1, response.result.code);
            Assert.Equal("성공", response.result.message);
            SettingResponse.Data data = response.data;
            Assert.Equal("store01", data.loginId);
            Assert.Equal("분식 본점", data.storeName);
            Assert.Equal(2, data.devices.Count);
            // The second device is checked, so a pass shows that the whole array was read and not
            // only its first element.
            Assert.Equal("AABBCCDDEEFF", data.devices[1].ID);
            Assert.Equal("카운터", data.devices[1].name);
            Assert.Equal("2026-12-13 17:26:18", data.devices[1].lastLoginDate);
            Assert.Equal("1588-0000", data.help);
            Assert.Equal("http://localhost:5000/files/TeldeNixSetup.exe", data.updateUrl);
            Assert.Equal("http://localhost:5000/files/guide.pdf", data.guideUrl);
            // Assert.Equal compares the array with the List one element at a time, in order.
            Assert.Equal(new[] { "평일 10:00 - 22:00", "주말 11:00 - 21:00" }, data.salesDate);
            Assert.Equal("월요일 휴무", data.holiday);
            Assert.Equal("영업시간", data.webviews[0].description);
            Assert.Equal("http://localhost:5000/files/hours.html", data.webviews[0].url);
            // A menu with no url is shown as not ready, so it must come back empty, not null.
            Assert.Equal("", data.webviews[1].url);
        }
    }
}
