/*
 * Joins the protocol, its handle side and transfer provision. It adds three string parsers over a
 * BinaryReader, async reads of the module version and debug flag, and an exposed event handler.
 */
using SEE;

using System.IO;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    // ucCtrlProtocol, data layer, knows different modules (id⇒start_byte),
    // provides data transfer, error checking...

    public interface IucCtrlProtocolHandle : IucCtrlProtocol, IProtocol, IProtocolHandle, IucCtrlTransferProvider
    {
        string StringParse(BinaryReader reader);
        string ErrorStringParse(BinaryReader reader);
        string LenStringParse(BinaryReader reader);

        Task<VersionExt> GetModuleVersionAsync();
        Task<bool> GetDebugFlagAsync();

        IucCtrlProtocolEventHandler EvHandler { get; }
    }
}
