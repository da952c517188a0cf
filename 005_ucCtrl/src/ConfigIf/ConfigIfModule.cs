/*
 * Plugs the ConfigIf module into the device's module system: ConfigIfFactory, once registered by
 * Setup, is asked for each device and, for a fitting V2 one, wraps a ConfigIfProtocolV2 in a
 * ConfigIfModule, which forwards its ID, type, version and validation to that protocol.
 */
using System.Threading.Tasks;
using SEE;
using ucCtrl.ConfigIf.Protocol;
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.V2.Protocol;
using static ucCtrl.ucCtrl.ucCtrlDevice;

namespace ucCtrl.ConfigIf
{
    /// <summary>The ConfigIf module: its ID, type and version are those of its protocol.</summary>
    class ConfigIfModule : IConfigIfModule, IModuleHandle
    {
        private readonly ConfigIfProtocolV2 _Proto;
        public IConfigIfProtocol ConfigIfProtocol => _Proto;
        public IModuleProtocolHandle ProtoHandle => _Proto;
        public IModuleProtocol Protocol => _Proto;
        public uint ModuleID => _Proto.ModuleID;
        public eStdModule ModuleType => _Proto.ModuleType;
        public VersionExt Version => _Proto.Version;
        public string Title => "ConfigIf";

        public ConfigIfModule(ConfigIfProtocolV2 oProto)
        {
            _Proto = oProto;
        }

        /// <summary>
        /// The module keeps no state of its own, so its life-cycle calls complete at once.
        /// </summary>
        public Task InitAsync() => Task.CompletedTask;
        public Task StartAsync() => Task.CompletedTask;
        public Task StopAsync() => Task.CompletedTask;
        public Task<bool> ValidateAsync(ucCtrlProtocol protocol) => _Proto.ValidateAsync(protocol);
    }

    /// <summary>Creates the ConfigIf module for a V2 device whose module version fits; Setup registers it.</summary>
    public class ConfigIfFactory : IModuleFactory
    {
        private static readonly System.Lazy<ConfigIfFactory> _instance = new System.Lazy<ConfigIfFactory>(() => new ConfigIfFactory());

        public static void Setup()
        {
            // Reading Value creates the instance, so later calls find IsValueCreated true and the
            // factory is added only once.
            if (!_instance.IsValueCreated)
                ModuleFactory.Add(_instance.Value);
        }

        private ConfigIfFactory()
        {
        }

        public Task<IModuleHandle> CreateAsync(ucCtrlProtocol oProtocol, VersionExt moduleVersion)
        {
            IModuleHandle module = null;
            // For a protocol that is not V2, or a module version that does not fit, the task holds
            // null instead of a module.
            if (oProtocol is ucCtrlProtocolV2 && ConfigIfProtocolV2.IsValid(moduleVersion))
                module = new ConfigIfModule(new ConfigIfProtocolV2(oProtocol, moduleVersion));
            return Task.FromResult(module);
        }
    }
}
