/*
 * Runs transfers: Exec and SendAsync each take a transfer handle. SendEventAsync sends an Event
 * for a transfer, in one overload bounded by a cancellation token and in another by a millisecond
 * timeout given as a uint.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    /// <exception cref="InvalidCastException"/>
    /// <exception cref="ErrorMessage"/>
    /// <exception cref="OperationCanceledException"/>
    /// <exception cref="TimeoutException"/>
    public interface IucCtrlTransferHandler
    {
        void Exec(IucCtrlTransferHandle req);
        Task SendAsync(IucCtrlTransferHandle req);

        Task SendEventAsync(IucCtrlTransferHandle trans, Event e);
        Task SendEventAsync(IucCtrlTransferHandle trans, Event e, CancellationToken token);
        Task SendEventAsync(IucCtrlTransferHandle trans, Event e, uint timeout_ms);
    }
}
