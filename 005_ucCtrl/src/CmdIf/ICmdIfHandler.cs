using ucCtrl.CmdIf.Protocol;

namespace ucCtrl.CmdIf
	{
	/// <summary>
	/// Interface for a handler of a CmdIf module
	/// </summary>
	public interface ICmdIfHandler
		{
		/// <summary>
		/// The CmdIfModule of this handler
		/// </summary>
		ICmdIfModule Module { get; }

		/// <summary>
		/// The module protocol of the device
		/// </summary>
		ICmdIfProtocol ModuleProtocol { get; }
		}
	}
