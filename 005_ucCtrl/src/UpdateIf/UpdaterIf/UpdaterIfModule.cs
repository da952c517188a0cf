/*
 * Adapts an UpdaterIfProtocol to the UpdateIfModule base. The same instance is kept privately,
 * handed to the base as its protocol, and asked to validate the connection; the title is the fixed
 * text "Updater".
 */
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Protocol;
using ucCtrl.UpdateIf.UpdaterIf.Protocol;
using ucCtrl.UpdaterIf;

namespace ucCtrl.UpdateIf.UpdaterIf
{
	public class UpdaterIfModule : UpdateIfModule
	{
		UpdaterIfProtocol _Protocol { get; }
		public UpdaterIfModule(UpdaterIfProtocol protocol) {
			_Protocol = protocol;
		}
		protected override UpdateIf.Protocol.UpdateIfProtocol _UpdateIfProtocol => _Protocol;
		public override string Title => "Updater";
		public override Task<bool> ValidateAsync(ucCtrlProtocol protocol)
		{
			return _Protocol.ValidateAsync(protocol);
		}
	}
}
