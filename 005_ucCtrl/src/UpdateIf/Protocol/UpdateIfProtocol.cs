/*
 * Base class for update-module protocols over a ucCtrl connection. Subclasses supply write, verify
 * and validate steps for applications and for images, and this class chains them. Each Update
 * method runs write, then verify, then validate, stops at the first step that returns false, and
 * returns the last step's result. The IAction overloads forward to the group overloads when given
 * an IActionGroup; otherwise they count the three steps on one progress action.
 */
using SEE;
using SEE.Extensions;
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.UpdaterIf.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ucCtrl.UpdateIf.Protocol
{
    public abstract class UpdateIfProtocol : ProtocolBase, IUpdateIfProtocol, IModuleProtocolHandle
    {
        /// <summary>
        /// The connection is shared with subclasses, which send every request through it.
        /// </summary>
        protected ucCtrlProtocol _ucCtrlProto;

        public abstract uint ModuleID { get; }

        public abstract Task<bool> WriteVerifyApplicationAsync(IImage image, IAction action = null);
        public abstract Task<bool> WriteApplicationAsync(IImage image, IAction action = null);
        public abstract Task<bool> VerifyApplicationAsync(IImage image, IAction action = null);
        public abstract Task<bool> ValidateApplicationAsync(IImage image, IAction action = null);

        public abstract Task<SEE.VersionExt> GetAppVersionAsync();

        public abstract Task<bool> WriteVerifyImageAsync(IImage image, IAction action = null);
        public abstract Task<bool> WriteImageAsync(IImage image, IAction action = null);
        public abstract Task<bool> VerifyImageAsync(IImage image, IAction action = null);
        public abstract Task<bool> ValidateImageAsync(IImage image, IAction action = null);

        public IEnumerable<UpdateIfFeature> ModuleFeatures => Features.Cast<UpdateIfFeature>();

        public bool HasFeature(UpdateIfFeature feature)
            => HasFeature((uint)feature);

        public ucCtrlDevice.eStdModule ModuleType => ucCtrlDevice.eStdModule.UpdaterIf;

        /// <summary>
        /// Returns null for every id, so this module decodes no device errors.
        /// </summary>
        public Error GetError(uint id, BinaryReader reader)
        {
            return null;
        }

        public Event GetEvent(uint id, BinaryReader reader)
        {
            return null;
        }

        /// <summary>
        /// Every event is reported as unhandled.
        /// </summary>
        public Task<bool> HandleEventAsync(Event ev)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// grpAction must not be null, because all three actions are created from it before any
        /// step runs.
        /// </summary>
        public async virtual Task<bool> UpdateApplicationAsync(IImage image, IActionGroup grpAction)
        {
            var write = grpAction.AddProgressAction("Write Application");
            var verify = grpAction.AddProgressAction("Verify Application");
            var validate = grpAction.AddAction("Validate Application");

            bool ret;
            using (write)
            {
                // Each step's result completes its own action, and a false result leaves the later
                // actions created but never completed.
                ret = await WriteApplicationAsync(image, write);
                write.Complete(ret);
                if (ret)
                {
                    ret = await VerifyApplicationAsync(image, verify);
                    verify.Complete(ret);

                    if (ret)
                    {
                        // Validation gets no action, so it reports no progress; its action is only
                        // completed with the result.
                        ret = await ValidateApplicationAsync(image);
                        validate.Complete(ret);
                    }
                }
            }

            return ret;
        }

        public async virtual Task<bool> UpdateApplicationAsync(IImage image, IAction action = null)
        {
            // The pattern match picks the IActionGroup overload, so group callers get three
            // separate actions.
            if (action is IActionGroup grp)
                return await UpdateApplicationAsync(image, grp);
            
            // Three steps count one each; for example, a failed verify leaves the counter at 1 and
            // completes it with false.
            using (var cnt = action?.AddProgressAction("Update Applicatio", 3))
            {
                // The steps here get no action of their own, so only the counter above shows
                // progress.
                var ret = await WriteApplicationAsync(image);
                if (ret)
                {
                    cnt?.Report(1);
                    ret = await VerifyApplicationAsync(image);
                    if (ret)
                    {
                        cnt?.Report(1);
                        ret = await ValidateApplicationAsync(image);
                        if (ret)
                            cnt?.Report(1);
                    }
                }
                cnt?.Complete(ret);
                return ret;
            }
        }

        /// <summary>
        /// Same chain as UpdateApplicationAsync, but using the Image step methods, which subclasses
        /// may route by image type.
        /// </summary>
        public async virtual Task<bool> UpdateImageAsync(IImage image, IAction action = null)
        {
            if (action is IActionGroup grp)
                return await UpdateImageAsync(image, grp);

            using (var cnt = action?.AddProgressAction("Update Image", 3))
            {
                var ret = await WriteImageAsync(image);
                if (ret)
                {
                    cnt?.Report(1);
                    ret = await VerifyImageAsync(image);
                    if (ret)
                    {
                        cnt?.Report(1);
                        ret = await ValidateImageAsync(image);
                        if (ret)
                            cnt?.Report(1);
                    }
                }
                cnt?.Complete(ret);
                return ret;
            }
        }

        /// <summary>
        /// Callers must pass a group, because its members are called at once.
        /// </summary>
        public async virtual Task<bool> UpdateImageAsync(IImage image, IActionGroup grpAction = null)
        {
            var write = grpAction.AddProgressAction("Write Image");
            var verify = grpAction.AddProgressAction("Verify Image");
            var validate = grpAction.AddAction("Validate Image");

            bool ret;
            using (write)
            {
                ret = await WriteImageAsync(image, write);
                write.Complete(ret);
                if (ret)
                {
                    ret = await VerifyImageAsync(image, verify);
                    verify.Complete(ret);

                    if (ret)
                    {
                        ret = await ValidateImageAsync(image);
                        validate.Complete(ret);
                    }
                }
            }

            return ret;
        }

        public UpdateIfProtocol(ucCtrlProtocol ucCtrlProto, VersionExt version) : base(version)
        {
            _ucCtrlProto = ucCtrlProto;
        }

    }
}
