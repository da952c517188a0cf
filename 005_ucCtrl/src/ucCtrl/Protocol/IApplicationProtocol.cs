/*
 * Reports versions both per firmware type, as a dictionary, and for the application alone.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SEE;

using ucCtrl.ucCtrl;
using ucCtrl.UpdaterIf.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    public interface IApplicationProtocol : IProtocol
    {
        Task<IDictionary<FirmwareType, VersionExt>> GetFirmwareVersionsAsync();
        Task<VersionExt> GetApplicationVersionAsync();
    }
}
