// Stand-in for the maker's Ixtelin.Emily library, which can't be had here: it holds only the
// MachineID members that Ixtelin.License reads.
namespace Ixtelin.Emily.Common
{


/// <summary>
/// Identifies the machine that the product runs on.
/// </summary>
public class MachineID
{

	private string _macAddress;
	private string _volumeSerialNumber;
	private string _systemOSId;


	///<summary>
	/// The network adapter's MAC address.
	///</summary>
	public string MacAddress { get { return _macAddress; } set { _macAddress = value; } }

	///<summary>
	/// The system volume's serial number.
	///</summary>
	public string VolumeSerialNumber { get { return _volumeSerialNumber; } set { _volumeSerialNumber = value; } }

	///<summary>
	/// The operating system's identifier.
	///</summary>
	public string SystemOSId { get { return _systemOSId; } set { _systemOSId = value; } }



	///<summary>
	/// Initialises an instance of the <see cref="MachineID"/> class.
	///</summary>
	public MachineID()
	{
		_macAddress = string.Empty;
		_volumeSerialNumber = string.Empty;
		_systemOSId = string.Empty;
	}


}


}
