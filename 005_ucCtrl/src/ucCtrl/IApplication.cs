/*
 * A factory creates an IApplicationHandle from a ucCtrlDevice. The read-only IApplication side
 * exposes the device, protocol and title, and the handle adds its protocol handle and async init,
 * deinit, start, stop and a bool verify.
 */
using SEE;

using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Carriers.USB;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.Data;
using ucCtrl.control;

namespace ucCtrl.ucCtrl
{
    public interface IApplicationFactory
    {
        Task<IApplicationHandle> CreateAsync(ucCtrlDevice device);
    }

    public interface IApplication
    {
        ucCtrlDevice Device { get; }

        IApplicationProtocol Protocol { get; }

        string Title { get; }
    }

    public interface IApplicationHandle : IApplication
    {
        IApplicationProtocolHandle ProtoHandle { get; }

        Task InitAsync();

        Task DeInitAsync();

        Task StartAsync();

        Task StopAsync();

        Task<bool> VerifyAsync();
    }
}
