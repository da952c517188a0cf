using ucCtrl.ConfigIf.Protocol;
using ucCtrl.ucCtrl;

namespace ucCtrl.ConfigIf
	{
	/// <summary>
	/// Interface which extends the base IModule interface with specific ConfigIf properties
	/// </summary>
	public interface IConfigIfModule : IModule
		{
		/// <summary>
		/// Provides access to the specific protocol of this ConfigIf module
		/// </summary>
		IConfigIfProtocol ConfigIfProtocol { get; }
		}
	}
