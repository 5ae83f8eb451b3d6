namespace Ixtelin.License
{


/// <summary>
/// Razer合规服务器响应HTTP请求的结果。
/// </summary>
/// <typeparam name="T">响应的业务数据类型</typeparam>
public class IxtelinLicenseResult<T>
{

	private T _data;
	/// <summary>
	/// Time has no initialiser and so starts as DateTime.MinValue; Data starts as default(T).
	/// </summary>
	private System.DateTime _time;


	///<summary>
	/// 业务数据。
	///</summary>
	public T Data { get { return _data; } set { _data = value; } }

	///<summary>
	/// 服务器端发生消息的时间点。
	///</summary>
	public System.DateTime Time { get { return _time; } set { _time = value; } }



	///<summary>
	/// 初始化<see cref="IxtelinLicenseResult{T}"/>类的实例。
	///</summary>
	public IxtelinLicenseResult()
	{
	}


}


}
