using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixtelin.Emily.Common;
using Ixtelin.License.Commons;
using Ixtelin.License.Stubs;
using Xunit;

namespace Ixtelin.License.Tests
{
    /// <summary>
    /// Each call of IxtelinLicenseClient against the licence server stand-in, which refuses all.
    /// </summary>
    public class ClientTests : IDisposable
    {
        private LicenseServer _server;
        private IxtelinLicenseClient _client;
        private MachineID _machineID = new MachineID { MacAddress = "00-11-22-33-44-55", VolumeSerialNumber = "1A2B-3C4D", SystemOSId = "os-1" };

        public ClientTests() {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // HttpListener prefixes must end in a slash, while the client URL is given without
            // one; the paths the client appends, such as /1/license/put, are checked in
            // AssertReceived.
            this._server = new LicenseServer(string.Format("http://127.0.0.1:{0}/", port));
            this._server.Start();
            this._client = new IxtelinLicenseClient {
                ServerUrl = string.Format("http://127.0.0.1:{0}", port),
                UserUUID = "user-1",
                UserToken = "token-1",
                AppID = "app-1",
                ServiceCode = "service-1"
            };
        }

        public void Dispose() {
            this._server.Stop();
        }

        /// <summary>
        /// Checks the credentials that every request carries, under User, ServiceCode and
        /// AppList/App. It returns the App element so that each test can check the fields of its
        /// own call.
        /// </summary>
        private XElement AssertReceived(string path) {
            Assert.Equal(path, this._server.LastPath);
            var xml = XElement.Parse(this._server.LastBody);
            Assert.Equal("user-1", xml.Element("User").Element("ID").Value);
            Assert.Equal("token-1", xml.Element("User").Element("Token").Value);
            Assert.Equal("service-1", xml.Element("ServiceCode").Value);
            var app = xml.Element("AppList").Element("App");
            Assert.Equal("app-1", app.Element("AppID").Value);
            return app;
        }

        private async Task AssertRefusedAsync(Func<Task> call) {
            var now = DateTime.Now;
            var before = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond);
            var ex = await Assert.ThrowsAsync<IxtelinLicenseRequestException>(call);

            Assert.Equal(-17, ex.ResultCode);
            Assert.Equal("Refused: this stand-in grants no licence or trial.", ex.ResultMessage);
            // The refusal comes back with HTTP 200, so the exception carries the App's ResultCode
            // of -17 rather than an HTTP failure.
            Assert.Equal(HttpStatusCode.OK, ex.HttpStatusCode);
            Assert.InRange(ex.Time, before, DateTime.Now);
        }

        [Fact]
        public async Task RegisterAsyncSendsTheLicenceCode() {
            await this.AssertRefusedAsync(() => this._client.RegisterAsync("CODE-1"));

            Assert.Equal("CODE-1", this.AssertReceived("/1/license/put").Element("LicenseCode").Value);
        }

        [Fact]
        public async Task GetCurrentLicenseAsyncSendsTheFingerprint() {
            await this.AssertRefusedAsync(() => this._client.GetCurrentLicenseAsync(this._machineID));

            var app = this.AssertReceived("/1/license/get");
            Assert.Equal(this._machineID.ToDeviceFingerprintBase64(), app.Element("DeviceFingerprint").Value);
            // The client sends a HistoryCode of 0 with the fingerprint on this path.
            Assert.Equal("0", app.Element("HistoryCode").Value);
        }

        [Fact]
        public async Task GetLicenseAsyncSendsTheSerialNumberAndProductCode() {
            await this.AssertRefusedAsync(() => this._client.GetLicenseAsync(new DeviceIdentity { SerialNumber = "SN-1", ProductCode = "PID-1" }));

            var app = this.AssertReceived("/1/license/post");
            Assert.Equal("SN-1", app.Element("SerialNumber").Value);
            Assert.Equal("PID-1", app.Element("ProdCode").Value);
        }

        [Fact]
        public async Task GetLicenseAsyncSendsOnlyAppIDForAnEmptyDevice() {
            await this.AssertRefusedAsync(() => this._client.GetLicenseAsync(new DeviceIdentity()));

            // An empty DeviceIdentity leaves its serial number and product code out of the App
            // element entirely, rather than sending empty elements.
            Assert.Equal(new[] { "AppID" }, this.AssertReceived("/1/license/post").Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public async Task IsRegisteredFreeTrialAsyncReadsTheRefusalAsUsed() {
            // Unlike the other calls, this one turns the refusal into true instead of throwing.
            Assert.True(await this._client.IsRegisteredFreeTrialAsync(this._machineID));

            var app = this.AssertReceived("/1/licensemachine/get");
            Assert.Equal(this._machineID.ToDeviceFingerprintBase64(), app.Element("DeviceFingerprint").Value);
        }

        [Fact]
        public async Task RegisterFreeTrialAsyncSendsTheFingerprint() {
            await this.AssertRefusedAsync(() => this._client.RegisterFreeTrialAsync(this._machineID));

            var app = this.AssertReceived("/1/licensemachine/post");
            Assert.Equal(this._machineID.ToDeviceFingerprintBase64(), app.Element("DeviceFingerprint").Value);
        }

        [Theory]
        [InlineData("ServerUrl")]
        [InlineData("UserUUID")]
        [InlineData("UserToken")]
        [InlineData("AppID")]
        [InlineData("ServiceCode")]
        public async Task AnEmptyServerUrlOrCredentialThrowsBeforeSending(string setting) {
            // Sets the named property by reflection, one case per property; renaming a property
            // makes GetProperty return null and this line throw.
            typeof(IxtelinLicenseClient).GetProperty(setting).SetValue(this._client, string.Empty);

            await Assert.ThrowsAsync<InvalidOperationException>(() => this._client.RegisterAsync("CODE-1"));
            // The server is new for this test, so a null LastPath shows that no request was sent.
            Assert.Null(this._server.LastPath);
        }
    }
}
