/*
 * A bulk channel that sends and receives whole MemoryStream messages asynchronously, with an
 * overload of each that takes a CancellationToken.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers.USB;

namespace ucCtrl.ucCtrl.Carriers
{
    public interface ICarrierBulkChannel : ICarrierChannelBase
    {
        Task SendAsync(MemoryStream msg, CancellationToken Token);
        Task SendAsync(MemoryStream msg);
        Task<MemoryStream> ReceiveAsync();
        Task<MemoryStream> ReceiveAsync(CancellationToken Token);
    }
}
