/*
 * Builds a device fingerprint by joining the MAC address, volume serial number and OS id with
 * underscores, then Base64-encoding the UTF-8 bytes, so "A_B_C" becomes "QV9CX0M=".
 */
using System;
using System.Text;
using Ixtelin.Emily.Common;

namespace Ixtelin.License.Commons
{


/// <summary>
/// 对<see cref="MachineID"/>的静态帮助类。
/// </summary>
internal static class MachineIDExtensions
{


	/// <summary>
	/// 转换为设备标识（Base64）。
	/// </summary>
	/// <param name="mID">机器码</param>
	/// <returns>设备标识（Base64）</returns>
	public static string ToDeviceFingerprintBase64(this MachineID mID)
	{
		var s = string.Format("{0}_{1}_{2}", mID.MacAddress, mID.VolumeSerialNumber, mID.SystemOSId);
		var bytes = Encoding.UTF8.GetBytes(s);
		return Convert.ToBase64String(bytes);
	}


}


}
