/*
 * Carries the outcome of a failed license request: the HTTP status, the error number, message and
 * code, a result code and message, and the server-side time. Every field starts at OK, zero, empty
 * or DateTime.MinValue, and callers fill them through the setters before throwing. Message is
 * rebuilt from the fields on each read rather than passed to the base constructor.
 */
using System.Net;

namespace Ixtelin.License
{


/// <summary>
/// Razer合规服务器请求异常。
/// </summary>
public class IxtelinLicenseRequestException : System.Exception
{

	private HttpStatusCode _httpStatusCode;
	private int _errorNumber;
	private string _errorMessage;
	private int _errorCode;

	private int _resultCode;
	private string _resultMessage;

	private System.DateTime _time;


	///<summary>
	/// HTTP状态码。
	///</summary>
	public HttpStatusCode HttpStatusCode { get { return _httpStatusCode; } set { _httpStatusCode = value; } }

	///<summary>
	/// 请求错误序号。
	///</summary>
	public int ErrorNumber { get { return _errorNumber; } set { _errorNumber = value; } }

	///<summary>
	/// 请求错误信息。
	///</summary>
	public string ErrorMessage { get { return _errorMessage; } set { _errorMessage = value; } }

	///<summary>
	/// 请求错误代码。
	///</summary>
	public int ErrorCode { get { return _errorCode; } set { _errorCode = value; } }

	///<summary>
	/// 业务错误代码。
	///</summary>
	public int ResultCode { get { return _resultCode; } set { _resultCode = value; } }

	///<summary>
	/// 业务错误信息。
	///</summary>
	public string ResultMessage { get { return _resultMessage; } set { _resultMessage = value; } }

	///<summary>
	/// 服务器端发生消息的时间点。
	///</summary>
	public System.DateTime Time { get { return _time; } set { _time = value; } }

	///<summary>
	/// 异常信息。
	///</summary>
	public override string Message
	{
		get
		{
			// The status code is cast to int, so NotFound prints as 404 rather than by name.
			return string.Format(
				"HttpStatusCode: {0}, ErrorNumber: {1}, ErrorMessage: {2}, ErrorCode: {3}, ResultCode: {4}, ResultMessage: {5}",
				(int)_httpStatusCode, _errorNumber, _errorMessage, _errorCode, _resultCode, _resultMessage
			);
		}
	}



	///<summary>
	/// 初始化<see cref="IxtelinLicenseRequestException"/>类的实例。
	///</summary>
	public IxtelinLicenseRequestException()
	{
		_httpStatusCode = HttpStatusCode.OK;
		_errorNumber = 0;
		_errorMessage = string.Empty;
		_errorCode = 0;

		_resultCode = 0;
		_resultMessage = string.Empty;

		_time = System.DateTime.MinValue;
	}


	///<summary>
	/// 创建的异常信息字符串。
	///</summary>
	///<returns>异常信息字符串</returns>
	public override string ToString()
	{
		// Puts the field summary on its own line above the base text, which adds the type name and
		// stack trace.
		return string.Format("{0}\r\n{1}", Message, base.ToString());
	}


}


}
