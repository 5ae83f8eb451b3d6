namespace Ixtelin.License
{


/// <summary>
/// 表示已被授权的激活码对象。
/// </summary>
public class License
{

	private string _code;
	private System.DateTime _expireTime;
	private System.DateTime _registerTime;


	///<summary>
	/// 激活码。
	///</summary>
	public string Code { get { return _code; } set { _code = value; } }

	///<summary>
	/// 到期时间。
	///</summary>
	public System.DateTime ExpireTime { get { return _expireTime; } set { _expireTime = value; } }

	///<summary>
	/// 授权时间。
	///</summary>
	public System.DateTime RegisterTime { get { return _registerTime; } set { _registerTime = value; } }



	///<summary>
	/// 初始化<see cref="License"/>类的实例。
	///</summary>
	public License()
	{
		// An empty code and MinValue dates mean no licence details have been set; callers
		// comparing dates should treat MinValue as unset.
		_code = string.Empty;
		_expireTime = System.DateTime.MinValue;
		_registerTime = System.DateTime.MinValue;
	}


}


}
