/*
 * Declares the update-capable module protocol. Callers check UpdateIfFeature values with
 * HasFeature. The async operations write, verify, validate or update an application or an image,
 * each returning success as a bool and taking an optional action or action group.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SEE;

using ucCtrl.UpdaterIf.Data;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.UpdateIf.Protocol
{
    /// <summary>
    /// These are ordinal IDs from 0 to 3, not bit flags, so HasFeature tests one feature per call.
    /// </summary>
    public enum UpdateIfFeature : uint
    {
        WriteAndVerify      = 0,
        ApplicationUpdate   = 1,
        UpdaterUpdate       = 2,
        BootloaderUpdate    = 3
    }

    public interface IUpdateIfProtocol : IModuleProtocol
    {
        IEnumerable<UpdateIfFeature> ModuleFeatures { get; }
        bool HasFeature(UpdateIfFeature feature);

        Task<bool> UpdateApplicationAsync(IImage image, IAction action = null);
        /// <summary>
        /// Both action parameters default to null, so a call that passes only the image needs a
        /// typed action argument to choose an overload.
        /// </summary>
        Task<bool> UpdateApplicationAsync(IImage image, IActionGroup action = null);

        Task<bool> WriteVerifyApplicationAsync(IImage image, IAction action = null);
        Task<bool> WriteApplicationAsync(IImage image, IAction action = null);
        Task<bool> VerifyApplicationAsync(IImage image, IAction action = null);

        Task<bool> ValidateApplicationAsync(IImage image, IAction action = null);
        Task<bool> UpdateImageAsync(IImage image, IAction action = null);
        Task<bool> UpdateImageAsync(IImage image, IActionGroup action = null);

        Task<bool> WriteVerifyImageAsync(IImage image, IAction action = null);
        Task<bool> WriteImageAsync(IImage image, IAction action = null);
        Task<bool> VerifyImageAsync(IImage image, IAction action = null);

        Task<bool> ValidateImageAsync(IImage image, IAction action = null);
        Task<VersionExt> GetAppVersionAsync();
    }
}
