/*
 * Registers a single module factory and builds update modules per connection. On a
 * ucCtrlProtocolV2 connection it creates an UpdaterIfModule when the module version is accepted.
 * On any other connection it creates a BoloIfModule when the V1 protocol accepts it. Otherwise it
 * yields null.
 */
using System.Threading.Tasks;
using System;
using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.V2.Protocol;
using SEE;
using ucCtrl.UpdateIf.Bolo;
using ucCtrl.UpdateIf.Bolo.Protocol;
using ucCtrl.UpdateIf.UpdaterIf.Protocol;
using ucCtrl.UpdateIf.UpdaterIf;

namespace ucCtrl.UpdaterIf
{
    public class UpdateIfFactory : IModuleFactory
    {
        private static Lazy<UpdateIfFactory> _instance = new Lazy<UpdateIfFactory>(() => new UpdateIfFactory());
        private static UpdateIfFactory Instance => _instance.Value;

        /// <summary>
        /// Reading Instance creates the lazy value, so only the first call registers with
        /// ModuleFactory; later calls do nothing.
        /// </summary>
        public static void Setup()
        {
            if (!_instance.IsValueCreated)
            {
                ModuleFactory.Add(Instance);
            }
        }
        private UpdateIfFactory()
        {
        }

        /// <summary>
        /// Completes synchronously. The task result is null when neither protocol branch accepts
        /// the device, so callers must handle a null module.
        /// </summary>
        public Task<IModuleHandle> CreateAsync(ucCtrlProtocol oProtocol, VersionExt moduleVersion)
        {
            UpdateIfModule modul = null;

            // Detect if its Protocol V2
            if (oProtocol is ucCtrlProtocolV2)
            {
                // Protocol V2
                if (UpdaterIfProtocol.IsValid(moduleVersion))
                {
                    modul = new UpdaterIfModule(new UpdaterIfProtocol(oProtocol, moduleVersion));
                }
            }
            else
            {
                // Protocol v1
                if (BoloIfProtocolV1.IsValid(oProtocol))
                {
                    // The V1 protocol is always built with BoloIfProtocolV1.Proto_Version rather
                    // than the reported moduleVersion.
                    modul = new BoloIfModule(new BoloIfProtocolV1(oProtocol, BoloIfProtocolV1.Proto_Version));
                }
            }
            return Task.FromResult<IModuleHandle>(modul);
        }
    }

}
