/*
 * Extends a transfer with its request, its cancellation token and a settable retry count. It is
 * started by Start, and it takes incoming messages and exceptions through async handlers; the
 * message handler returns a bool.
 */
using SEE;

using System;
using System.Threading;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    public interface IucCtrlTransferHandle : IucCtrlTransfer, IDisposable
    {
        ucCtrlRequest Request { get; }
        CancellationToken Token { get; }
        uint RetryCount { get; set; }

        void Start();

        /// <exception cref="ErrorMessage"/>
        Task<bool> HandleMessageAsync(IMessage msg);

        /// <exception cref="ErrorMessage"/>
        /// <exception cref="TimeoutException"/>
        /// <exception cref="OperationCanceledException"/>
        Task HandleExceptionAsync(Exception e);
    }
}
