/*
 * Runs one licence call from the command line. The first argument is the server URL and the second
 * picks the command; the rest are that command's values, while the user ID, token, app ID and
 * service code come from environment variables. Each command checks its argument count and falls
 * back to the usage text when too few are given. Otherwise it awaits one client method and prints
 * the licence code, the registration and expiry times, and the result time. The exit code is 0
 * after a printed result and 1 after the usage text or a caught failure.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.Emily.Common;

namespace Ixtelin.License.Example
{
    /// <summary>
    /// Calls the licence server at the URL given as the first argument with IxtelinLicenseClient,
    /// taking the credentials from the environment.
    /// </summary>
    public class Program
    {
        public static async Task<int> Main(string[] args) {
            // A missing command becomes the empty string, which falls to the default case and
            // prints the usage.
            var command = args.Length > 1 ? args[1] : string.Empty;

            var client = new IxtelinLicenseClient();
            client.ServerUrl = args.Length > 0 ? args[0] : string.Empty;
            // An unset variable gives null, and nothing here checks for it, so any rejection of a
            // missing credential comes from the client.
            client.UserUUID = Environment.GetEnvironmentVariable("LICENSE_USER_ID");
            client.UserToken = Environment.GetEnvironmentVariable("LICENSE_USER_TOKEN");
            client.AppID = Environment.GetEnvironmentVariable("LICENSE_APP_ID");
            client.ServiceCode = Environment.GetEnvironmentVariable("LICENSE_SERVICE_CODE");

            try {
                IxtelinLicenseResult<License> result;
                switch (command) {
                    case "register":
                        if (args.Length < 3)
                            return PrintUsage();
                        result = await client.RegisterAsync(args[2]);
                        break;
                    case "device":
                        if (args.Length < 4)
                            return PrintUsage();
                        result = await client.GetLicenseAsync(new DeviceIdentity { SerialNumber = args[2], ProductCode = args[3] });
                        break;
                    case "current":
                    case "trial-registered":
                    case "register-trial":
                        if (args.Length < 5)
                            return PrintUsage();
                        var machineID = new MachineID { MacAddress = args[2], VolumeSerialNumber = args[3], SystemOSId = args[4] };
                        if (command == "trial-registered") {
                            // This command yields a bool, not a licence result, so it prints and
                            // returns here instead of reaching the shared output below.
                            Console.WriteLine(await client.IsRegisteredFreeTrialAsync(machineID));
                            return 0;
                        }
                        result = command == "current"
                            ? await client.GetCurrentLicenseAsync(machineID)
                            : await client.RegisterFreeTrialAsync(machineID);
                        break;
                    default:
                        return PrintUsage();
                }

                Console.WriteLine(string.Format("Code: {0}, RegisterTime: {1}, ExpireTime: {2}, Time: {3}",
                    result.Data.Code, result.Data.RegisterTime, result.Data.ExpireTime, result.Time));
                return 0;
            } catch (Exception ex) when (ex is IxtelinLicenseRequestException || ex is InvalidOperationException) {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Returns 1 so that each caller can print the usage text and exit in a single return.
        /// </summary>
        private static int PrintUsage() {
            Console.WriteLine("Usage: example <server-url> <command> <values...>");
            Console.WriteLine("  register <licence-code>");
            Console.WriteLine("  current <mac-address> <volume-serial> <os-id>");
            Console.WriteLine("  device <serial-number> <product-code>");
            Console.WriteLine("  trial-registered <mac-address> <volume-serial> <os-id>");
            Console.WriteLine("  register-trial <mac-address> <volume-serial> <os-id>");
            Console.WriteLine("Credentials come from LICENSE_USER_ID, LICENSE_USER_TOKEN, LICENSE_APP_ID and LICENSE_SERVICE_CODE.");
            return 1;
        }
    }
}
