/*
 * A factory builds an IModuleHandle from a ucCtrlProtocol and a module version. IModule exposes
 * the version, title, ID, standard type and protocol. The handle adds async init, start and stop,
 * a bool check against a protocol, and its protocol handle.
 */
using SEE;

using System;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Carriers.USB;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.Data;
using ucCtrl.control;

namespace ucCtrl.ucCtrl
{
    public interface IModuleFactory
    {
        Task<IModuleHandle> CreateAsync(ucCtrlProtocol oProtocol, VersionExt moduleVersion);
    }

    public interface IModule
    {
        VersionExt Version { get; }

        string Title { get; }

        uint ModuleID { get; }

        ucCtrlDevice.eStdModule ModuleType { get; }

        IModuleProtocol Protocol { get; }
    }

    public interface IModuleHandle : IModule
    {
        Task InitAsync();

        Task<bool> ValidateAsync(ucCtrlProtocol protocol);

        Task StartAsync();

        Task StopAsync();

        IModuleProtocolHandle ProtoHandle { get; }
    }
}
