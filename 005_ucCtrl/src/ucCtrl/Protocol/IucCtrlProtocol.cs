/*
 * Declares the base device protocol: feature queries, the IDs of the update, config and command
 * modules, and module-ID lookup by standard module. It also covers memory info and reads, device
 * errors and error descriptions, and trace start, stop and status.
 */
using SEE;

using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    // ucCtrlProtocol, data layer, knows different modules (id⇒start_byte),
    // provides data transfer, error checking...

    public interface IucCtrlProtocol : IProtocol
    {
        IEnumerable<ucCtrlFeature> ModuleFeatures { get; }
        bool HasFeature(ucCtrlFeature feature);

        uint ModuleID_UpdateIf { get; }
        uint ModuleID_ConfigIf { get; }
        uint ModuleID_CmdIf { get; }

        uint GetModuleID(ucCtrlDevice.eStdModule eModule);

        Task<ucCtrl_Mem_Info[]> MemGetInfoAsync();
        /// <summary>
        /// Takes a memory region's info and a caller-supplied Stream and returns success as a bool;
        /// offset and size default to 0, and action defaults to null.
        /// </summary>
        Task<bool> MemReadAsync(ucCtrl_Mem_Info Info, Stream stream, uint offset = 0, uint size = 0, IAction action = null);

        Task<DeviceErrorInfo> GetDeviceErrorInfoAsync();
        Task<IEnumerable<DeviceError>> GetDeviceErrorsAsync();
        Task<IEnumerable<DeviceError>> GetAllDeviceErrorsAsync();

        Task<IEnumerable<DeviceErrorGroupDescription>> GetDeviceErrorGroupDesciptionsAsync();
        Task<IEnumerable<DeviceErrorDescr>> GetDeviceErrorDescriptionsAsync();
        Task<IEnumerable<DeviceErrorDescr>> GetAllDeviceErrorDescriptionsAsync();

        Task<bool> TraceGetStatusAsync();
        Task TraceStartAsync();
        Task TraceStopAsync();
    }
}
