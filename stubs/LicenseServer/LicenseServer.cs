// Stand-in for the licence server, which can't be had here. It always refuses: every request gets
// the same answer, ResultCode -17, and no licence or trial is ever granted.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.License.Stubs
{
    public class LicenseServer
    {
        private HttpListener _listener;

        private string _lastPath;
        private string _lastBody;

        /// <summary>
        /// The path of the last request received.
        /// </summary>
        public string LastPath {
            get {
                return this._lastPath;
            }
        }

        /// <summary>
        /// The XML body of the last request received.
        /// </summary>
        public string LastBody {
            get {
                return this._lastBody;
            }
        }

        public LicenseServer(string prefix) {
            this._listener = new HttpListener();
            this._listener.Prefixes.Add(prefix);
        }

        public void Start() {
            this._listener.Start();
            Task.Run(this.ServeAsync);
        }

        public void Stop() {
            this._listener.Close();
        }

        private async Task ServeAsync() {
            while (this._listener.IsListening) {
                HttpListenerContext context;
                try {
                    context = await this._listener.GetContextAsync();
                } catch (Exception) {
                    return;
                }

                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
                    this._lastBody = await reader.ReadToEndAsync();
                }
                this._lastPath = context.Request.Url.AbsolutePath;
                Console.WriteLine("{0} {1}", this._lastPath, this._lastBody);

                var answer = string.Format(
                    "<COP><RequestStatus><Timestamp>{0}</Timestamp><Errno>0</Errno><Message>OK</Message></RequestStatus>" +
                    "<AppList><App><ResultCode>-17</ResultCode><ResultMsg>Refused: this stand-in grants no licence or trial.</ResultMsg></App></AppList></COP>",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/xml";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public static void Main(string[] args) {
            if (args.Length != 1) {
                Console.WriteLine("Usage: LicenseServer <prefix>, for instance http://127.0.0.1:5080/");
                Environment.Exit(1);
            }

            var server = new LicenseServer(args[0]);
            server.Start();
            Console.WriteLine("Licence server stand-in listening on {0}; it refuses every request.", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
