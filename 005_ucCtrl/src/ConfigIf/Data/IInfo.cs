using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Adds a device handle and a user handle to the ConfigIf.Data.Info object
	/// </summary>
	public interface IInfo
		{
		/// <summary>
		/// Device handle of an element
		/// </summary>
		IHandle Handle { get; }

		/// <summary>
		/// User Id of an element
		/// </summary>
		byte ID { get; }
		}
	}
