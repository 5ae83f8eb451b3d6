/*
 * Reads an HTTP response body as XML and returns either the App element under AppList or throws
 * the caller's exception object. ExtractAsync fills that object with the status code, time, error
 * number, message and code as it parses, so a thrown exception holds whatever was read up to that
 * point.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Ixtelin.License.Commons
{
/// <summary>
/// 对<see cref="HttpResponseMessage"/>的静态帮助类。
/// </summary>
internal static class HttpResponseMessageExtensions
{


	/// <summary>
	/// 将异步操作的结果提取为<see cref="XElement"/>，提取出异常则抛出。
	/// </summary>
	/// <param name="response">要提取的响应对象</param>
	/// <param name="ex">请求异常的基础数据</param>
	/// <returns>异步操作的结果</returns>
	/// <exception cref="IxtelinLicenseRequestException"/>
	public static async Task<XElement> ExtractAsync(this HttpResponseMessage response, IxtelinLicenseRequestException ex)
	{
		var responseString = await response.Content.ReadAsStringAsync();
		// The HTTP status is recorded but not checked; success or failure is decided by Errno
		// alone.
		ex.HttpStatusCode = response.StatusCode;

		// 解析数据
		var xTable = responseString.ToXml();
		// ToXml yields null for text that is not well-formed XML, so the raw body goes into the
		// message instead.
		if (xTable == null)
		{
			ex.ErrorMessage = string.Format("Unkown format data: {0}", responseString);
			throw ex;
		}

		// 请求状态
		var xRqStatus = xTable.Element("RequestStatus");
		ex.Time = xRqStatus.Element("Timestamp").Value.ToDateTime();
		// Empty or non-numeric Errno text parses as 0, which counts as success; only negative
		// values throw.
		int errno = xRqStatus.Element("Errno").Value.ToInt(0);
		ex.ErrorNumber = errno;
		ex.ErrorMessage = xRqStatus.Element("Message").Value;

		// 检查标志
		if (errno < 0)
		{
			var xErrorLs = xRqStatus.Element("ErrorList");
			if (xErrorLs != null)
			{
				var xError = xErrorLs.Element("Error");
				if (xError != null)
					ex.ErrorCode = xError.Element("ErrorCode").Value.ToInt(0);
			}

			throw ex;
		}

		// 解析数据块
		return xTable.Element("AppList").Element("App");
	}


}


}
