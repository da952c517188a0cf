/*
 * Failure exception with the message "Invalid Image"; HexImage throws it when a hex line's
 * checksum fails.
 */
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.UpdateIf.Bolo.Data
{
    public class BoloImageException : ModuleProtocolException
    {
        internal BoloImageException() : 
            base(ucCtrlException.eType.Failed,
                "Invalid Image")
        {
        }
    }
}
