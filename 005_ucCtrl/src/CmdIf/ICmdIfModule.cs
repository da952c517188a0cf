using ucCtrl.CmdIf.Protocol;
using ucCtrl.ucCtrl;

namespace ucCtrl.CmdIf
	{
	/// <summary>
	/// Interface which extends the base IModule interface with specific CmdIf properties
	/// </summary>
	public interface ICmdIfModule : IModule
		{
		/// <summary>
		/// Provides access to the specific protocol of this CmdIf module
		/// </summary>
		ICmdIfProtocol CmdIfProtocol { get; }
		}
	}
