/*
 * A control channel that sends an IucCtrlCmd and returns the reply as a MemoryStream. RequestRead
 * also takes a read size, and each call has an overload that takes a cancellation token.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers.USB;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.Carriers
{
    public interface ICarrierControlChannel : ICarrierChannelBase
    {
        Task<MemoryStream> RequestRead(IucCtrlCmd cmd, int sizeRead);
        Task<MemoryStream> RequestRead(IucCtrlCmd cmd, int sizeRead, CancellationToken Token);
        Task<MemoryStream> Request(IucCtrlCmd cmd);
        Task<MemoryStream> Request(IucCtrlCmd cmd, CancellationToken Token);
    }
}
