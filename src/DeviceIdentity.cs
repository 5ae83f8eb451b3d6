namespace Ixtelin.License
{


/// <summary>
/// 表示设备所在硬件的标识对象。
/// </summary>
public class DeviceIdentity
{

	private string _serialNumber;
	private string _productCode;


	///<summary>
	/// 机器码。
	///</summary>
	public string SerialNumber { get { return _serialNumber; } set { _serialNumber = value; } }

	///<summary>
	/// 设备PID。
	///</summary>
	public string ProductCode { get { return _productCode; } set { _productCode = value; } }



	///<summary>
	/// 初始化<see cref="DeviceIdentity"/>类的实例。
	///</summary>
	public DeviceIdentity()
	{
		// Both values start empty rather than null, so readers get a string even when nothing has
		// been assigned.
		_serialNumber = string.Empty;
		_productCode = string.Empty;
	}


}


}
