/*
 * Decodes a received MemoryStream into an IMessage asynchronously; errors and events can come back
 * as thrown exceptions.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    public interface IucCtrlMessageHandler
    {
        /// <exception cref="InvalidCastException"/>
        /// <exception cref="ErrorMessage"/>
        /// <exception cref="Event"/>
        Task<IMessage> HandleMessageAsync(MemoryStream stream);
    }
}
