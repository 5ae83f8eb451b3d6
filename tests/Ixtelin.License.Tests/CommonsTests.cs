/*
 * Tests the shared helpers directly, with no server: ExtractAsync reading a licence response,
 * ToDateTime parsing server times, and ToDeviceFingerprintBase64 encoding a MachineID. Response
 * builds each reply in memory, so every test fixes its own HTTP status and body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Ixtelin.Emily.Common;
using Ixtelin.License.Commons;
using Xunit;

namespace Ixtelin.License.Tests
{
    public class CommonsTests
    {
        private static HttpResponseMessage Response(HttpStatusCode status, string body) {
            return new HttpResponseMessage(status) { Content = new StringContent(body) };
        }

        [Fact]
        public async Task ExtractAsyncThrowsTheGivenExceptionForABodyThatIsNotXml() {
            var ex = new IxtelinLicenseRequestException();
            // ExtractAsync fills in and throws the exception it was given rather than a new one,
            // so the status and message are checked on that same object. A body that is not XML is
            // reported with the status and the raw text.
            var thrown = await Assert.ThrowsAsync<IxtelinLicenseRequestException>(
                () => Response(HttpStatusCode.BadGateway, "not xml").ExtractAsync(ex));

            Assert.Same(ex, thrown);
            Assert.Equal(HttpStatusCode.BadGateway, thrown.HttpStatusCode);
            Assert.Equal("Unkown format data: not xml", thrown.ErrorMessage);
        }

        [Fact]
        public async Task ExtractAsyncThrowsTheRequestStatusOfANegativeErrno() {
            // A negative Errno is a request-level failure: the Errno, the ErrorCode under
            // ErrorList, the Message and the parsed Timestamp all land on the thrown exception.
            var body = "<COP><RequestStatus><Timestamp>2026-12-01 10:20:30</Timestamp><Errno>-3</Errno><Message>bad token</Message>" +
                "<ErrorList><Error><ErrorCode>402</ErrorCode></Error></ErrorList></RequestStatus></COP>";
            var thrown = await Assert.ThrowsAsync<IxtelinLicenseRequestException>(
                () => Response(HttpStatusCode.OK, body).ExtractAsync(new IxtelinLicenseRequestException()));

            Assert.Equal(-3, thrown.ErrorNumber);
            Assert.Equal(402, thrown.ErrorCode);
            Assert.Equal("bad token", thrown.ErrorMessage);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 20, 30), thrown.Time);
        }

        [Fact]
        public async Task ExtractAsyncReturnsTheAppElementOfErrnoZero() {
            // With Errno 0, a Timestamp of plain 0 does not stop the App element from being
            // returned.
            var body = "<COP><RequestStatus><Timestamp>0</Timestamp><Errno>0</Errno><Message>OK</Message></RequestStatus>" +
                "<AppList><App><ResultCode>4</ResultCode></App></AppList></COP>";
            var app = await Response(HttpStatusCode.OK, body).ExtractAsync(new IxtelinLicenseRequestException());

            Assert.Equal("App", app.Name.LocalName);
            Assert.Equal("4", app.Element("ResultCode").Value);
        }

        [Fact]
        public void ToDateTimeReadsDateTextThenSecondsElseTheDefault() {
            // Date text in yyyy-MM-dd HH:mm:ss form is tried first, then a number of seconds after
            // 1970-01-01, so 60 gives 00:01:00; text that is neither returns the given default.
            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), "2026-03-04 05:06:07".ToDateTime());
            Assert.Equal(new DateTime(1970, 1, 1, 0, 1, 0), "60".ToDateTime());
            Assert.Equal(new DateTime(2000, 1, 1), "neither".ToDateTime(new DateTime(2000, 1, 1)));
        }

        [Fact]
        public void ToDeviceFingerprintBase64EncodesTheJoinedParts() {
            var machineID = new MachineID { MacAddress = "mac", VolumeSerialNumber = "volume", SystemOSId = "os" };

            // The expected string pins the part order, the separator and the text encoding;
            // changing any of them changes the fingerprint that the client tests expect in
            // requests.
            Assert.Equal("bWFjX3ZvbHVtZV9vcw==", machineID.ToDeviceFingerprintBase64());
        }
    }
}
