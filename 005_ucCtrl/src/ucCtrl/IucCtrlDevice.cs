/*
 * Declares a device that is an IControl whose events carry a ucCtrlDeviceEventType. It exposes the
 * base protocol and the current module and application with their protocols, and generic getters
 * return each of these as a requested type. It also covers open and close, module selection,
 * keep-alive, identification strings and connection descriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SEE;

using ucCtrl.control;
using ucCtrl.control.Data;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl
{
    public interface IucControlEvent : IControlEvent
    {
        ucCtrlDeviceEventType Type { get; }
    }

    public enum ucCtrlDeviceEventType
    {
        Invalid,
        Disconnected,
        Reconnected,

        ModuleChanged,
        ApplicationChanged,

        ConnectionLost,

        DeviceInvalidated
    }

    public interface IucCtrlDevice : IControl, IControlEventHandler
    {
        DeviceHandle Handle { get; }

        IucCtrlProtocol Protocol { get; }

        P GetProtocol<P>() where P : IucCtrlProtocol;

        IModule Module { get; }

        IModuleProtocol ModuleProtocol { get; }

        M GetModule<M>() where M : IModule;

        P GetModuleProtocol<P>() where P : IModuleProtocol;

        IApplication Application { get; }

        IApplicationProtocol ApplicationProtocol { get; }

        A GetApplication<A>() where A : IApplication;

        P GetApplicationProtocol<P>() where P : IApplicationProtocol;

        uint ModuleID { get; }

        bool IsOpen { get; }

        bool IsConnected { get; }

        /// <summary>
        /// The default, 0xFFFFFFFF (uint.MaxValue), is the same default that SetModuleAsync uses
        /// for its module argument.
        /// </summary>
        Task ThreadSafeOpenAsync(uint targetModule = 0xFFFFFFFF);

        Task ThreadSafeCloseAsync();

        bool KeepAlive { get; set; }
        string Title { get; }
        string Serial { get; }
        string Product { get; }

        bool IsDebug { get; }

        Task<bool> SetModuleAsync(uint module = 0xFFFFFFFF);

        /// <summary>
        /// Each description is a pair of strings; the async method below returns a new set of
        /// pairs.
        /// </summary>
        IEnumerable<Tuple<string, string>> ConnectionDescriptions { get; }

        /// <exception cref="ErrorMessageException<SysAnswer>"></exception>
        Task<IEnumerable<Tuple<string, string>>> UpdateConnectionDescriptionsAsync();
    }
}
