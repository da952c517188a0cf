/*
 * Wraps an UpdaterIfProtocol as an update module. Title and validation rules come from
 * UpdaterIfProtocol. ValidateAsync checks ModuleID, ModuleType and Version, which the base class
 * reads from that protocol, and only for a ucCtrlProtocolV2 connection.
 */
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.V2.Protocol;
using ucCtrl.UpdateIf.Protocol;
using ucCtrl.UpdateIf.UpdaterIf;
using ucCtrl.UpdaterIf;
using ucCtrl.UpdateIf.UpdaterIf.Protocol;

namespace ucCtrl.UpdateIf.UpdaterIf
{
    public class UpdaterIfModule : UpdateIfModule
    {
        public override string Title => UpdaterIfProtocol.Title;

        protected override UpdateIfProtocol _UpdateIfProtocol { get; }

        public UpdaterIfModule(UpdaterIfProtocol protocol)
        {
            this._UpdateIfProtocol = protocol;
        }

        /// <summary>
        /// Finishes synchronously; for any protocol that is not ucCtrlProtocolV2 the result is
        /// false without consulting IsValid.
        /// </summary>
        public override Task<bool> ValidateAsync(ucCtrlProtocol protocol) => protocol is ucCtrlProtocolV2 ? Task.FromResult(UpdaterIfProtocol.IsValid(ModuleID, ModuleType, Version)) : Task.FromResult(false);
    }

}
