/*
 * Protocol errors for the config interface, all raised with type Failed. The invalid-handle form
 * puts the handle ID in its message.
 */
using System;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ConfigIf.Protocol
{
    public abstract class ConfigIfProtcolException : ProtocolException
    {
        public ConfigIfProtcolException() : base(ucCtrlException.eType.Failed)
        {
        }

        public ConfigIfProtcolException(String message) : base(ucCtrlException.eType.Failed, message)
        {
        }
    }

    public class ConfigIfInvalidHandleException : ConfigIfProtcolException
    {
        /// <summary>
        /// Shows the ID as hex with at least four digits, so ID 26 gives "Invalid Handle 0x001A";
        /// the handle must not be null.
        /// </summary>
        internal ConfigIfInvalidHandleException(IHandle handle) : base(String.Format("Invalid Handle 0x{0:X4}", handle.ID))
        {
        }
    }
}
