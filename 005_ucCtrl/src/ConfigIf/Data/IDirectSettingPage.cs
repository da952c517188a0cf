using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Provides access to a directly controllable value in the devices main settings page
	/// </summary>
	public interface IDirectSettingPage : ICloneable<IDirectSettingPage>
		{
		/// <summary>
		/// Handle object object of the property in the device
		/// </summary>
		IHandle Handle { get; }

		/// <summary>
		/// Name of the setting
		/// </summary>
		IString Name { get; }
		}
	}
