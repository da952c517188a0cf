using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// An item of device info, which holds its own handle as reference to data in the device
	/// </summary>
	public interface IDeviceInfoPropertyItem : ICloneable<IDeviceInfoPropertyItem>
		{
		/// <summary>
		/// Handle of data in device
		/// </summary>
		IHandle Handle { get; }

		/// <summary>
		/// Data type of data in device
		/// </summary>
		eDataType DataType { get; }

		/// <summary>
		/// Data count of data in device
		/// </summary>
		byte Count { get; }

		/// <summary>
		/// Raw data bytes of data in device
		/// </summary>
		byte[] Data { get; }

		/// <summary>
		/// Name of this infomation item
		/// </summary>
		IString Name { get; }
		}
	}
