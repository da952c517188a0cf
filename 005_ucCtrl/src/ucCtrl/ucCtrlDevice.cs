/*
 * Wraps one carrier and runs one session on it at a time. Opening, closing and handling an
 * unplugged carrier wait for the same one-slot semaphore, so they never overlap. A failed open
 * undoes every step by closing again before the exception is passed on. SetModuleAsync tears down
 * and rebuilds the module and application after the device accepts a mode change. An unplugged
 * carrier ends the session without closing the carrier, and a new carrier can be swapped in later
 * without opening it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ucCtrl.control;
using ucCtrl.control.Data;
using ucCtrl.control.Internal;
using ucCtrl.control.Internal.Strings;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Features;
using ucCtrl.ucCtrl.Internal;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl
{
    /// <summary>
    /// A device on a carrier: opening it reads the carrier's protocol version, starts the matching
    /// transport protocol (Factory.Create), connects, and sets up the module and application the
    /// registered factories find on it.
    /// </summary>
    public class ucCtrlDevice : IucCtrlDevice, IucCtrlProtocolEventHandler
    {
        /// <summary>The standard modules a device may run.</summary>
        public enum eStdModule
        {
            ConfigIf,
            UpdaterIf,
            CmdIf
        }

        /// <summary>Module id that keeps the module the device runs.</summary>
        public const uint CurrentModule = 0xFFFFFFFF;

        /// <summary>
        /// One slot, taken by ThreadSafeOpenAsync, ThreadSafeCloseAsync and DisconnectedAsync.
        /// DeInitAsync and SetModuleAsync do not take it.
        /// </summary>
        private readonly SemaphoreSlim _accessSem = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Replaced by ReconnectedAsync, together with Handle.
        /// </summary>
        private Carrier _carrier;
        /// <summary>
        /// Null while the device is closed; IsOpen and CloseAsync test it.
        /// </summary>
        private ucCtrlProtocol _protocol;
        /// <summary>
        /// Stays null when the module factory finds no module for the device.
        /// </summary>
        private IModuleHandle _module;
        private IApplicationHandle _application;

        public ucCtrlDevice(Carrier carrier)
        {
            _carrier = carrier;
            // Built from the carrier; ReconnectedAsync builds a new one for a new carrier.
            Handle = new DeviceHandle(carrier);
        }

        public DeviceHandle Handle { get; private set; }

        public IucCtrlProtocol Protocol => _protocol;
        /// <summary>
        /// A direct cast, so asking for a protocol type that is not the running one throws
        /// InvalidCastException.
        /// </summary>
        public P GetProtocol<P>() where P : IucCtrlProtocol => (P)Protocol;

        public IModule Module => _module;
        public IModuleProtocol ModuleProtocol => _module?.Protocol;
        public M GetModule<M>() where M : IModule => (M)Module;
        public P GetModuleProtocol<P>() where P : IModuleProtocol => (P)ModuleProtocol;

        public IApplication Application => _application;
        public IApplicationProtocol ApplicationProtocol => _application?.Protocol;
        public A GetApplication<A>() where A : IApplication => (A)Application;
        public P GetApplicationProtocol<P>() where P : IApplicationProtocol => (P)ApplicationProtocol;

        /// <summary>
        /// Falls back to the CurrentModule marker when no module is set up, which OpenAsync and
        /// SetModuleAsync treat as "keep the current one".
        /// </summary>
        public uint ModuleID => _module?.ModuleID ?? CurrentModule;

        /// <summary>
        /// Needs both a protocol and a started one, so the device counts as closed during protocol
        /// start and after StopAsync.
        /// </summary>
        public bool IsOpen => _protocol != null && _protocol.Started;
        public bool IsConnected => _carrier.IsConnected;

        public bool KeepAlive { get; set; }
        public string Title => _carrier.Title;
        public string Serial => _carrier.Serial;
        public string Product => _carrier.Product;
        public bool IsDebug { get; private set; }

        public IEnumerable<Tuple<string, string>> ConnectionDescriptions => _carrier.Description;

        public async Task<IEnumerable<Tuple<string, string>>> UpdateConnectionDescriptionsAsync()
        {
            await _carrier.UpdateDescriptionsAsync();
            return ConnectionDescriptions;
        }

        #region IControl
        public IString Name => new FixedString(Product);
        public IBrand Brand => new Brand(Product);
        public eControlDataType DataType => eControlDataType.UcDevice;

        public event ControlEventHandler Event;

        public void OnControlEvent(IControlEvent ctrlEvent)
        {
            // Stamps this device as sender before subscribers see the event.
            ctrlEvent.SetSender(this);
            Event?.Invoke(this, ctrlEvent);
        }

        private void Raise(ucCtrlDeviceEventType type) => OnControlEvent(new ucControlEvent(type));

        /// <summary>The device's data: its connection descriptions.</summary>
        public IControlData CreateControlData(eControlDataType dataType = eControlDataType.Unknown)
        {
            ControlData data = new ControlData(Name, Brand, DataType);
            data.Replace(new DeviceInfoFeatureData(ConnectionDescriptions.ToArray()));
            return data;
        }
        #endregion

        #region life cycle
        public Task InitAsync() => _carrier.InitAsync();

        /// <summary>
        /// Closes the session first, then de-initialises the carrier. With disconnected true the
        /// carrier itself is not closed. The semaphore is not taken here.
        /// </summary>
        public async Task DeInitAsync(bool disconnected)
        {
            await CloseAsync(disconnected);
            await _carrier.DeInitAsync(disconnected);
        }

        public async Task ThreadSafeOpenAsync(uint targetModule = CurrentModule)
        {
            // Waits for any running open, close or disconnect handling to finish first.
            await _accessSem.WaitAsync();
            try
            {
                await OpenAsync(targetModule);
            }
            finally
            {
                _accessSem.Release();
            }
        }

        public async Task ThreadSafeCloseAsync()
        {
            await _accessSem.WaitAsync();
            try
            {
                await CloseAsync(false);
            }
            finally
            {
                _accessSem.Release();
            }
        }

        private async Task OpenAsync(uint targetModule)
        {
            // An open device is left as it is, even when targetModule names another module.
            if (IsOpen)
                return;
            // Opened outside the try, so a failing carrier open leaves nothing for CloseAsync to
            // undo.
            await _carrier.OpenAsync();
            try
            {
                // Assigned before StartAsync, so the catch below can stop a protocol whose start
                // or connect failed.
                _protocol = Factory.Create(this, _carrier);
                await _protocol.StartAsync(_carrier);
                await _protocol.ConnectAsync();
                try
                {
                    // A device that rejects the debug query with a ProtocolException counts as
                    // non-debug. Any other exception reaches the outer catch and closes the
                    // device.
                    IsDebug = await _protocol.GetDebugFlagAsync();
                }
                catch (ProtocolException)
                {
                    IsDebug = false;
                }
                await SetupModuleAsync();
                // Switches only when a real target was given and it differs from the module just
                // set up. For example, a target equal to the module the factory found sends no
                // mode change.
                if (targetModule != CurrentModule && targetModule != ModuleID)
                    await SetModuleAsync(targetModule);
            }
            catch
            {
                // Stops the module, application and protocol and closes the carrier, then rethrows
                // the original exception.
                await CloseAsync(false);
                throw;
            }
        }

        private async Task CloseAsync(bool disconnected)
        {
            if (_protocol != null)
            {
                // The module and application are stopped while the protocol still runs, and only
                // then is the protocol stopped.
                await StopModuleAsync();
                await _protocol.StopAsync();
                _protocol = null;
            }
            if (!disconnected)
                await _carrier.CloseAsync();
        }

        private async Task SetupModuleAsync()
        {
            // When the factory returns null, the module steps are skipped and the protocol's
            // ModuleHandle is left as it was.
            _module = await ModuleFactory.CreateAsync(_protocol);
            if (_module != null)
            {
                await _module.InitAsync();
                // The handle is set after the module's InitAsync and before its StartAsync.
                _protocol.ModuleHandle = _module.ProtoHandle;
                await _module.StartAsync();
            }
            // The application's result is used without a null check.
            _application = await ApplicationFactory.CreateAsync(this);
            await _application.InitAsync();
            _protocol.ApplicationHandle = _application.ProtoHandle;
            await _application.StartAsync();
        }

        private async Task StopModuleAsync()
        {
            if (_application != null)
            {
                // The application is stopped before the module, the reverse of the setup order.
                await _application.StopAsync();
                await _application.DeInitAsync();
                _application = null;
            }
            if (_module != null)
            {
                await _module.StopAsync();
                _module = null;
            }
            if (_protocol != null)
            {
                // Clearing the handles makes the protocol's GetError and GetEvent stop asking the
                // old module and application.
                _protocol.ModuleHandle = null;
                _protocol.ApplicationHandle = null;
            }
        }

        /// <summary>Asks the device to run another module; CurrentModule keeps the one it runs.</summary>
        public async Task<bool> SetModuleAsync(uint module = CurrentModule)
        {
            // The marker returns true without any request to the device.
            if (module == CurrentModule)
                return true;
            // When the device refuses, false is returned and the current module and application
            // keep running.
            if (!await _protocol.SetModeAsync(module))
                return false;
            // Rebuilds the module and application from the factories for the module the device now
            // runs.
            await StopModuleAsync();
            await SetupModuleAsync();
            return true;
        }

        /// <summary>
        /// Only ModuleChanged is forwarded as a device event; other protocol event types are
        /// ignored.
        /// </summary>
        public Task HandleAsync(ucCtrlProtocolEventType eEv, object eventParam)
        {
            if (eEv == ucCtrlProtocolEventType.ModuleChanged)
                Raise(ucCtrlDeviceEventType.ModuleChanged);
            return Task.CompletedTask;
        }
        #endregion

        #region carrier plug and unplug
        /// <summary>The carrier is gone: the session ends, and a device not kept alive is lost.</summary>
        public async Task DisconnectedAsync()
        {
            await _accessSem.WaitAsync();
            try
            {
                // Closes with disconnected true, so only the session is stopped and the carrier is
                // not closed.
                await CloseAsync(true);
                await _carrier.DeInitAsync(true);
            }
            finally
            {
                _accessSem.Release();
            }
            // Raised after the semaphore is released. Disconnected is always raised;
            // ConnectionLost is added only when KeepAlive is false.
            Raise(ucCtrlDeviceEventType.Disconnected);
            if (!KeepAlive)
                Raise(ucCtrlDeviceEventType.ConnectionLost);
        }

        public Task ReconnectedAsync(Carrier carrier)
        {
            // Swaps in the new carrier and handle without opening; the device stays closed until
            // it is opened again.
            _carrier = carrier;
            Handle = new DeviceHandle(carrier);
            Raise(ucCtrlDeviceEventType.Reconnected);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Compares against the current carrier, which ReconnectedAsync may have replaced.
        /// </summary>
        public Task<bool> HasCarrierAsync(Carrier carrier) => Task.FromResult(_carrier.IsSameCarrier(carrier));
        public Task<bool> HasCarrierAsync(ICarrierHandle handle) => Task.FromResult(_carrier.IsSameCarrier(handle));
        #endregion
    }
}
