using Ixtelin.Emily.Common;
using System.Threading.Tasks;

namespace Ixtelin.License
{
    /// <summary>
    /// The interface of Ixtelin Licence
    /// </summary>
    public interface IIxtelinLicenseClient
    {
        /// <summary>
        /// Activates the product with the given licence code; the outcome comes back wrapped in an
        /// IxtelinLicenseResult rather than as a bare License.
        /// </summary>
        Task<IxtelinLicenseResult<License>> RegisterAsync(string licenseCode);
        Task<IxtelinLicenseResult<License>> GetCurrentLicenseAsync(MachineID machineID);
        Task<IxtelinLicenseResult<License>> GetLicenseAsync(DeviceIdentity deviceID);

        /// <summary>
        /// Only reports whether this machine has already used its free trial; it does not start
        /// one.
        /// </summary>
        Task<bool> IsRegisteredFreeTrialAsync(MachineID machineID);
        Task<IxtelinLicenseResult<License>> RegisterFreeTrialAsync(MachineID machineID);
    }
}
