/*
 * Wraps a BoloIfProtocol as this module's update protocol, titled "Bolo", and hands connection
 * validation straight to that protocol's ValidateAsync.
 */
using ucCtrl.UpdateIf.Bolo.Protocol;
using ucCtrl.UpdateIf.Protocol;
using ucCtrl.UpdaterIf;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.UpdateIf.Bolo
{
    public class BoloIfModule : UpdateIfModule
    {
        BoloIfProtocol BoloProtocol { get; }

        public BoloIfModule(BoloIfProtocol protocol)
        {
            BoloProtocol = protocol;
        }

        /// <summary>
        /// The base class reaches the same protocol instance that was passed to the constructor
        /// through this override.
        /// </summary>
        protected override UpdateIfProtocol _UpdateIfProtocol => BoloProtocol;

        public override string Title => "Bolo";

        public override Task<bool> ValidateAsync(ucCtrlProtocol protocol)
        {
            return BoloProtocol.ValidateAsync(protocol);
        }
    }
}
