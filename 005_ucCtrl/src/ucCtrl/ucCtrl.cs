/*
 * Picks an application or module handle for a device from static, process-wide factory lists, and
 * supplies a do-nothing application to fall back on. Factories are tried in the order they were
 * added, and the first non-null handle wins. ApplicationFactory falls back to DefaultApplication
 * when no factory yields a handle, while ModuleFactory returns null in that case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SEE;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.UpdaterIf.Data;

namespace ucCtrl.ucCtrl
{
    /// <summary>
    /// A protocol handle with no features, errors or events. Its two version queries throw
    /// NotSupportedException instead of answering.
    /// </summary>
    class DefaultApplicationProtocol : IApplicationProtocolHandle
    {
        public VersionExt Version { get; }

        public string Title => "Default Application Protocol";

        public IEnumerable<uint> Features => Enumerable.Empty<uint>();

        public DefaultApplicationProtocol(VersionExt version)
        {
            Version = version;
        }

        public Task<VersionExt> GetApplicationVersionAsync()
        {
            throw new NotSupportedException();
        }

        public Error GetError(uint id, BinaryReader reader)
        {
            return null;
        }

        public Event GetEvent(uint id, BinaryReader reader)
        {
            return null;
        }

        /// <summary>
        /// Reports every event as unhandled by completing with false.
        /// </summary>
        public Task<bool> HandleEventAsync(Event ev)
        {
            return Task.FromResult(false);
        }

        public bool HasFeature(uint featureID)
        {
            return false;
        }

        public Task<IDictionary<FirmwareType, VersionExt>> GetFirmwareVersionsAsync()
        {
            throw new NotSupportedException();
        }

    }

    /// <summary>
    /// Lifecycle methods finish at once, and VerifyAsync always succeeds, so this application never
    /// blocks or rejects a device.
    /// </summary>
    class DefaultApplication : IApplicationHandle, IApplication
    {
        readonly DefaultApplicationProtocol _protocol;

        public IApplicationProtocolHandle ProtoHandle => _protocol;

        public ucCtrlDevice Device { get; }

        public IApplicationProtocol Protocol => _protocol;

        public string Title => "Default Application";

        public DefaultApplication(ucCtrlDevice device)
        {
            Device = device;
            // The protocol version is labelled "DefProto" and takes its inner Version from the
            // device's own protocol version.
            _protocol = new DefaultApplicationProtocol(new VersionExt("DefProto", device.Protocol.Version.Version, ""));
        }

        public Task DeInitAsync()
        {
            return Task.CompletedTask;
        }

        public Task InitAsync()
        {
            return Task.CompletedTask;
        }

        public Task StartAsync()
        {
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            return Task.CompletedTask;
        }

        public Task<bool> VerifyAsync()
        {
            return Task.FromResult(true);
        }
    }

    public static class ApplicationFactory
    {
        /// <summary>
        /// Shared by every caller. Adding the same factory twice makes it be tried twice.
        /// </summary>
        static List<IApplicationFactory> factories = new List<IApplicationFactory>();

        public static void Add(IApplicationFactory factory) => factories.Add(factory);

        public static void Clear() => factories.Clear();

        public static async Task<IApplicationHandle> CreateAsync(ucCtrlDevice device)
        {
            IApplicationHandle handle = null;

            // Later factories are not called once one returns a handle. An exception thrown by a
            // factory propagates out of CreateAsync.
            foreach (var factory in factories)
            {
                handle = await factory.CreateAsync(device);
                if (handle != null)
                    break;
            }

            // Reached when the list is empty or every factory returned null, so CreateAsync never
            // returns null.
            if (handle == null)
            {
                handle = new DefaultApplication(device);
            }

            return handle;
        }

    }

    public static class ModuleFactory
    {
        static List<IModuleFactory> olFactory = new List<IModuleFactory>();

        public static void Add(IModuleFactory iFactory) => olFactory.Add(iFactory);

        public static void Clear() => olFactory.Clear();

        public static async Task<IModuleHandle> CreateAsync(ucCtrlProtocol oProtocol)
        {
            IModuleHandle oModule = null;
            VersionExt moduleVersion = null;

            // Factories still run when the device rejects the version request; they then receive a
            // null version. Other exceptions propagate.
            try
            {
                moduleVersion = await oProtocol.GetModuleVersionAsync();
            }
            catch (RequestNotSupportedException)
            {
                moduleVersion = null;
            }

            // There is no fallback here, so the result is null when no factory matches.
            foreach (var factory in olFactory)
            {
                oModule = await factory.CreateAsync(oProtocol, moduleVersion);
                if (oModule != null)
                    break;
            }

            return oModule;
        }
    }


}
