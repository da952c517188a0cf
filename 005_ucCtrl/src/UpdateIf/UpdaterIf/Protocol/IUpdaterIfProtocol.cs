/*
 * Adds overloads for update, write, verify and validate that take the concrete UpdaterIfImage,
 * plus a backup-and-verify operation for the updater.
 */
using System.Threading.Tasks;

using SEE;

using ucCtrl.UpdateIf.Protocol;
using ucCtrl.UpdaterIf.Data;
using ucCtrl.UpdaterIf.UpdaterIf.Data.Images;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.UpdateIf.UpdaterIf.Protocol
{
    public interface IUpdaterIfProtocol : IUpdateIfProtocol
    {
        /// <summary>
        /// An argument whose static type is UpdaterIfImage selects these overloads, while one typed
        /// only as IImage selects the inherited versions.
        /// </summary>
        Task<bool> UpdateImageAsync(UpdaterIfImage image, IAction action = null);
        Task<bool> UpdateImageAsync(UpdaterIfImage image, IActionGroup action = null);

        Task<bool> WriteVerifyImageAsync(UpdaterIfImage image, IAction action = null);
        Task<bool> WriteImageAsync(UpdaterIfImage image, IAction action = null);
        Task<bool> VerifyImageAsync(UpdaterIfImage image, IAction action = null);

        Task<bool> ValidateImageAsync(UpdaterIfImage image, IAction action = null);

        Task<bool> BackupVerifyUpdaterAsync(IAction action = null);
    }
}
