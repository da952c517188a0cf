/*
 * Registers one lazily created factory with ModuleFactory. Given a connection protocol and a
 * module version, it builds a CmdIfModule around the V2 or V1 command-interface protocol, or
 * returns null when neither fits. V2 connections are judged from the module version alone, while
 * other connections are probed with an asynchronous version query.
 */
using System;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.V2.Protocol;

using ucCtrl.CmdIf.V1.Protocol;
using ucCtrl.CmdIf.V2.Protocol;
using ucCtrl.ucCtrl;
using SEE;

namespace ucCtrl.CmdIf
{
public class CmdIfFactory : IModuleFactory {
    private static Lazy<CmdIfFactory> _instance = new Lazy<CmdIfFactory>(() => new CmdIfFactory());
    private static CmdIfFactory Instance { get { return _instance.Value; } }
    public static void Setup() {
        // Reading Instance creates the lazy value, so only the first Setup call registers the
        // factory and later calls add nothing.
        if (!_instance.IsValueCreated) {
            ModuleFactory.Add(Instance);
        }
    }
    private CmdIfFactory() {
    }
    public async Task<IModuleHandle> CreateAsync(ucCtrlProtocol oProtocol, VersionExt moduleVersion) {
        CmdIfModule configIf = null;
        if (oProtocol is ucCtrlProtocolV2) {
            if (CmdIfProtocolV2.IsValid(moduleVersion))
                configIf = new CmdIfModule(new CmdIfProtocolV2(oProtocol, moduleVersion));
        } else if (await CmdIfProtocolV1.IsValidAsync(oProtocol))
            configIf = new CmdIfModule(new CmdIfProtocolV1(oProtocol, CmdIfProtocolV1.Proto_Version));
        return configIf;
    }
}
}
