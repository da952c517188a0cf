/*
 * Base for update modules: Version, ModuleID, ModuleType and both protocol views all read through
 * the protocol supplied by the subclass. The lifecycle calls finish immediately without doing
 * anything.
 */
using System;
using SEE;
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.UpdateIf.Protocol;
using System.Threading.Tasks;



namespace ucCtrl.UpdaterIf
{
    public abstract class UpdateIfModule : IModuleHandle, IModule
    {
        /// <summary>
        /// Read on every property access, so the subclass must have it set before any of them are
        /// used.
        /// </summary>
        protected abstract UpdateIfProtocol _UpdateIfProtocol { get; }

        public VersionExt Version => _UpdateIfProtocol.Version;

        public abstract string Title { get; }

        /// <summary>
        /// Task.FromResult(0) returns an already completed task, so awaiting these never yields.
        /// </summary>
        public Task InitAsync() => Task.FromResult(0);
        public Task StartAsync() => Task.FromResult(0);
        public Task StopAsync() => Task.FromResult(0);

        public IModuleProtocolHandle ProtoHandle => _UpdateIfProtocol;

        public IModuleProtocol Protocol => _UpdateIfProtocol;

        public uint ModuleID => _UpdateIfProtocol.ModuleID;

        public ucCtrlDevice.eStdModule ModuleType => _UpdateIfProtocol.ModuleType;

        public abstract Task<bool> ValidateAsync(ucCtrlProtocol protocol);
    }

}
