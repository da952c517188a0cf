using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// An item of device info, which carries its string with it.
	/// </summary>
	public interface IDeviceInfoStringItem : ICloneable<IDeviceInfoStringItem>
		{
		/// <summary>
		/// Name of this item
		/// </summary>
		IString Name { get; }

		/// <summary>
		/// Value of this device info item
		/// </summary>
		string Value { get; }
		}
	}
