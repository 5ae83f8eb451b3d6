/*
 * Sends license operations to a remote service as XML POST requests and turns the XML replies into
 * license results or thrown exceptions. Each public method builds a fresh parameter dictionary and
 * passes it to CreateRequest, which checks the server URL and API version and forms the URL.
 * CreateParameters then checks the credentials, appends AppID and wraps everything in a COP
 * envelope built by CreateParametersRecursively. Replies go through ExtractAsync together with an
 * exception object; ResultCode and ResultMsg are read into that object, and each operation accepts
 * its own set of codes and throws the object for any other. UserUUID, UserToken, AppID and
 * ServiceCode must be set before any call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixtelin.Emily.Common;

using Ixtelin.License.Commons;

namespace Ixtelin.License
{
    public class IxtelinLicenseClient : IIxtelinLicenseClient
    {
        /// <summary>
        /// Created once in the constructor and shared by every request this instance sends.
        /// </summary>
        private HttpClient _client;

        /// <summary>
        /// Sent as User/ID in every envelope; CreateParameters throws InvalidOperationException
        /// while it is null or empty.
        /// </summary>
        private string _userUUID;
        /// <summary>
        /// Sent as User/Token; must be non-empty, like the user ID.
        /// </summary>
        private string _userToken;
        /// <summary>
        /// Joined with the API version and the operation path by slashes, so a trailing slash here
        /// would produce a double slash in the URL.
        /// </summary>
        private string _serverUrl = "https://ec.vendor.example";
        private string _apiVersion = "1";
        /// <summary>
        /// Written as the envelope's ServiceCode element; must be non-empty before a request.
        /// </summary>
        private string _serviceCode;
        /// <summary>
        /// Added to every App element as AppID; must be non-empty before a request.
        /// </summary>
        private string _appID;

        public string UserUUID {
            get {
                return this._userUUID;
            }
            set {
                this._userUUID = value;
            }
        }

        public string UserToken {
            get {
                return this._userToken;
            }
            set {
                this._userToken = value;
            }
        }

        public string ServerUrl {
            get {
                return this._serverUrl;
            }
            set {
                this._serverUrl = value;
            }
        }

        public string APIVersion {
            get {
                return this._apiVersion;
            }
            set {
                this._apiVersion = value;
            }
        }

        public string ServiceCode {
            get {
                return this._serviceCode;
            }
            set {
                this._serviceCode = value;
            }
        }

        public string AppID {
            get {
                return this._appID;
            }
            set {
                this._appID = value;
            }
        }

        public IxtelinLicenseClient() {
            this._client = new HttpClient();
        }

        /// <summary>
        /// Sends the code to license/put and accepts result codes 0 and 1; the returned License is
        /// read from the LicenseCode, LicenseExpire and RegisterTime elements.
        /// </summary>
        public async Task<IxtelinLicenseResult<License>> RegisterAsync(string licenseCode) {
            var param = new Dictionary<string, object>();
            param.Add("LicenseCode", licenseCode);

            var request = this.CreateRequest("license/put", param);

            var response = await this._client.SendAsync(request);

            // Made before the reply is read so ExtractAsync can record into it; it is thrown only
            // when the result code is not accepted below.
            var requestEx = new IxtelinLicenseRequestException();
            var rspXml = await response.ExtractAsync(requestEx);
            // Element returns null for a missing element, so a reply without ResultCode fails here
            // with NullReferenceException rather than a license exception.
            requestEx.ResultCode = rspXml.Element("ResultCode").Value.ToInt();
            requestEx.ResultMessage = rspXml.Element("ResultMsg").Value;

            switch (requestEx.ResultCode) {
                case 0:
                case 1: break;
                default: throw requestEx;
            }

            // The result's Time is taken from the exception object filled during extraction.
            return new IxtelinLicenseResult<License> {
                Time = requestEx.Time,
                Data = new License {
                    Code = rspXml.Element("LicenseCode").Value,
                    ExpireTime = rspXml.Element("LicenseExpire").Value.ToDateTime(),
                    RegisterTime = rspXml.Element("RegisterTime").Value.ToDateTime()
                }
            };
        }

        /// <summary>
        /// Identifies the machine by its base64 fingerprint with HistoryCode 0; result codes 0 and
        /// 11 are both treated as success.
        /// </summary>
        public async Task<IxtelinLicenseResult<License>> GetCurrentLicenseAsync(MachineID machineID) {
            var param = new Dictionary<string, object>();
            param.Add("DeviceFingerprint", machineID.ToDeviceFingerprintBase64());
            param.Add("HistoryCode", 0);

            var request = this.CreateRequest("license/get", param);

            var response = await this._client.SendAsync(request);

            var requestEx = new IxtelinLicenseRequestException();
            var rspXml = await response.ExtractAsync(requestEx);
            requestEx.ResultCode = rspXml.Element("ResultCode").Value.ToInt();
            requestEx.ResultMessage = rspXml.Element("ResultMsg").Value;

            switch (requestEx.ResultCode) {
                case 0:
                case 11: break;
                default: throw requestEx;
            }

            return new IxtelinLicenseResult<License> {
                Time = requestEx.Time,
                Data = new License {
                    Code = rspXml.Element("LicenseCode").Value,
                    ExpireTime = rspXml.Element("LicenseExpire").Value.ToDateTime(),
                    RegisterTime = rspXml.Element("RegisterTime").Value.ToDateTime()
                }
            };
        }

        /// <summary>
        /// Only a non-empty SerialNumber or ProductCode is sent; with both empty the App element
        /// carries AppID alone. Only result code 4 counts as success.
        /// </summary>
        public async Task<IxtelinLicenseResult<License>> GetLicenseAsync(DeviceIdentity deviceID) {
            var param = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(deviceID.SerialNumber))
                param.Add("SerialNumber", deviceID.SerialNumber);
            if (!string.IsNullOrEmpty(deviceID.ProductCode))
                param.Add("ProdCode", deviceID.ProductCode);
            
            var request = this.CreateRequest("license/post", param);

            var response = await this._client.SendAsync(request);

            var requestEx = new IxtelinLicenseRequestException();
            var rspXml = await response.ExtractAsync(requestEx);
            requestEx.ResultCode = rspXml.Element("ResultCode").Value.ToInt();
            requestEx.ResultMessage = rspXml.Element("ResultMsg").Value;

            switch (requestEx.ResultCode) {
                case 4: break;
                default: throw requestEx;
            }

            return new IxtelinLicenseResult<License> {
                Time = requestEx.Time,
                Data = new License {
                    Code = rspXml.Element("LicenseCode").Value,
                    ExpireTime = rspXml.Element("LicenseExpire").Value.ToDateTime(),
                    RegisterTime = rspXml.Element("RegisterTime").Value.ToDateTime()
                }
            };
        }

        /// <summary>
        /// Maps the service's reply to a flag: code -17 gives true, code 10 gives false, and any
        /// other code throws.
        /// </summary>
        public async Task<bool> IsRegisteredFreeTrialAsync(MachineID machineID) {
            var machineIDStr = machineID.ToDeviceFingerprintBase64();

            var param = new Dictionary<string, object>();
            param.Add("DeviceFingerprint", machineIDStr);

            var request = this.CreateRequest("licensemachine/get", param);

            var response = await this._client.SendAsync(request);

            var requestEx = new IxtelinLicenseRequestException();
            var rspXml = await response.ExtractAsync(requestEx);
            requestEx.ResultCode = rspXml.Element("ResultCode").Value.ToInt();
            requestEx.ResultMessage = rspXml.Element("ResultMsg").Value;

            switch (requestEx.ResultCode) {
                case -17: return true;
                case 10: return false;
                default: throw requestEx;
            }
        }

        /// <summary>
        /// Posts the fingerprint to licensemachine/post; only result code 7 is accepted, and the
        /// new license is read from the same three elements.
        /// </summary>
        public async Task<IxtelinLicenseResult<License>> RegisterFreeTrialAsync(MachineID machineID) {
            var machineIDStr = machineID.ToDeviceFingerprintBase64();

            var param = new Dictionary<string, object>();
            param.Add("DeviceFingerprint", machineIDStr);

            var request = this.CreateRequest("licensemachine/post", param);

            var response = await this._client.SendAsync(request);

            var requestEx = new IxtelinLicenseRequestException();
            var rspXml = await response.ExtractAsync(requestEx);
            requestEx.ResultCode = rspXml.Element("ResultCode").Value.ToInt();
            requestEx.ResultMessage = rspXml.Element("ResultMsg").Value;

            switch (requestEx.ResultCode) {
                case 7: break;
                default: throw requestEx;
            }

            return new IxtelinLicenseResult<License> {
                Time = requestEx.Time,
                Data = new License {
                    Code = rspXml.Element("LicenseCode").Value,
                    ExpireTime = rspXml.Element("LicenseExpire").Value.ToDateTime(),
                    RegisterTime = rspXml.Element("RegisterTime").Value.ToDateTime()
                }
            };
        }

        /// <summary>
        /// Every operation is a POST with an XML body, whatever the path name suggests.
        /// </summary>
        private HttpRequestMessage CreateRequest(string path, Dictionary<string, object> parameters) {
            if (string.IsNullOrEmpty(this._serverUrl))
                throw new InvalidOperationException("_serverUrl url can not be null or empty");
            if (string.IsNullOrEmpty(this._apiVersion))
                throw new InvalidOperationException("_apiVersion url can not be null or empty");
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            
            var url = string.Format("{0}/{1}/{2}", this._serverUrl, this._apiVersion, path);

            var request = new HttpRequestMessage(HttpMethod.Post, url);

            var requestXml = this.CreateParameters(parameters);
            
            var content = new StringContent(requestXml.ToString(), Encoding.UTF8);
            // Replaces the content type that StringContent set, so the header says application/xml
            // without a charset parameter.
            content.Headers.ContentType = new MediaTypeHeaderValue("application/xml");
            request.Content = content;
            
            return request;
        }

        /// <summary>
        /// Changes the caller's dictionary by adding AppID, so passing the same dictionary twice
        /// throws ArgumentException on the duplicate key.
        /// </summary>
        private XElement CreateParameters(Dictionary<string, object> parameters) {
            if (string.IsNullOrEmpty(this._userUUID))
                throw new InvalidOperationException("_userUUID can not be null or empty");
            if (string.IsNullOrEmpty(this._userToken))
                throw new InvalidOperationException("_userToken can not be null or empty");
            if (string.IsNullOrEmpty(this._appID)) 
                throw new InvalidOperationException("_appID can not be null or empty");
            if (string.IsNullOrEmpty(this._serviceCode))
                throw new InvalidOperationException("_serviceCode can not be null or empty");

            parameters.Add("AppID", this._appID);

            var appXml = this.CreateParametersRecursively("App", parameters);
            // Builds COP containing User (ID, Token), AppList holding the single App element, and
            // ServiceCode.
            var xml = new XElement("COP",
                new XElement("User", new XElement("ID", this._userUUID), new XElement("Token", this._userToken)),
                new XElement("AppList", appXml),
                new XElement("ServiceCode", this._serviceCode));
            return xml;
        }

        /// <summary>
        /// A value that is itself a Dictionary&lt;string, object&gt; becomes a nested element; any
        /// other value becomes element text, so HistoryCode 0 is written as "0". Keys are converted
        /// to XName, so a key that is not a valid XML name throws.
        /// </summary>
        private XElement CreateParametersRecursively(XName name, Dictionary<string, object> values) {
            var xml = new XElement(name);
            foreach (var kv in values) {
                if (kv.Value is Dictionary<string, object> children)
                    xml.Add(this.CreateParametersRecursively(kv.Key, children));
                else
                    xml.Add(new XElement(kv.Key, kv.Value));
            }
            return xml;
        }
    }
}
