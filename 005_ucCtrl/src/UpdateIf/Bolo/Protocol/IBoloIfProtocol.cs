/*
 * Extends the update protocol with flash-page operations: it reads flash information, writes and
 * reads single pages, sets or clears an application's signature, and flashes a whole application
 * from a stream.
 */
using System.IO;
using System.Threading.Tasks;

using SEE;

using ucCtrl.UpdateIf.Protocol;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.UpdateIf.Bolo.Protocol
{
    public interface IBoloIfProtocol : IUpdateIfProtocol
    {
        Task AppSignatureClearAsync(byte appIdx);
        Task AppSignatureSetAsync(byte appIdx, Stream firmware);
        Task AppSignatureSetAsync(byte appIdx, byte[] signature);

        Task<FlashInfo> FlashInfoGetAsync();

        /// <summary>
        /// Takes a FlashInfo, which FlashInfoGetAsync supplies.
        /// </summary>
        Task PageWriteAsync(Stream firmware, FlashInfo info, ushort pageNr);
        Task PageWriteAsync(byte[] data, ushort pageNr);
        Task<BinaryReader> PageReadAsync(ushort pageNr);

        Task FlashApplication(byte appIdx, Stream firmware, IActionGroup actionGroup = null);
    }
}
