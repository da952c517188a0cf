/*
 * Wraps a CmdIfProtocol and exposes it as a module handle, forwarding the protocol, ID, type and
 * version properties to the wrapped instance. InitAsync, StartAsync and StopAsync do nothing and
 * return completed tasks.
 */
using ucCtrl.CmdIf.Protocol;
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;
using static ucCtrl.ucCtrl.ucCtrlDevice;
using SEE;
using System;
using System.Threading.Tasks;

namespace ucCtrl.CmdIf {
    class CmdIfModule
        : ICmdIfModuleHandle
    {
        private CmdIfProtocol _Proto;
        public ICmdIfProtocol CmdIfProtocol => _Proto;

        public IModuleProtocolHandle ProtoHandle => _Proto;

        public IModuleProtocol Protocol => _Proto;

        public uint ModuleID => _Proto.ModuleID;

        public eStdModule ModuleType => _Proto.ModuleType;

        public VersionExt Version => _Proto.Version;

        public string Title { get => "CmdIf"; }
        public CmdIfModule(CmdIfProtocol oProto) {
            _Proto = oProto;
        }

        public Task InitAsync() { return Task.FromResult(0); }
        public Task StartAsync() { return Task.FromResult(0); }
        public Task StopAsync() { return Task.FromResult(0); }
        /// <summary>
        /// Validation is passed straight to the wrapped protocol, and its task is returned
        /// unchanged.
        /// </summary>
        public Task<bool> ValidateAsync(ucCtrlProtocol protocol) {
            return _Proto.ValidateAsync(protocol);
        }
    }
}
