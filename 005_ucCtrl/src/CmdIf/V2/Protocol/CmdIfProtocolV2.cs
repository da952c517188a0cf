/*
 * Implements the second command-interface version on a V2 connection. Module and function travel
 * inside connection command 0x1C itself, so the request body carries only the payload.
 * Compatibility is decided from a module version, and answers pass through HandleAnswer unchanged.
 */
using System;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.V2.Protocol;
using ucCtrl.CmdIf.Protocol;
using SEE;

namespace ucCtrl.CmdIf.V2.Protocol {
internal class CmdIfProtocolV2 : CmdIfProtocol {
    public static readonly VersionExt Proto_Version = new VersionExt("CmdIf", 2, 0, 0 ,"\0\0\0\0");
    private const byte CmdIfCmd = 0x1C;
    public const uint Module = 3;
    internal CmdIfProtocolV2(ucCtrlProtocol ucCtrlProtocol, VersionExt version):base(ucCtrlProtocol, version) {
    }

    public override uint ModuleID { get { return Module; } }
    public override ucCtrlRequest CreateRequest(CmdIfCommand cmd) {
        ucCtrlRequest request = new ucCtrlRequest(new ucCtrlCmdV2(CmdIfCmd, cmd.ModuleID, cmd.FunctionID));
        // The payload is written only when Len is greater than 0.
        if (0 < cmd.Len)   //payload
            request.Write(cmd.Data, cmd.Offset, cmd.Len);
        return request;
    }
    public override ucCtrl.Data.SysAnswer HandleAnswer(ucCtrl.Data.SysAnswer Answer) {
            return Answer;
    }
    public static Boolean IsValid(VersionExt oModuleVersion) {
        // Compares against CmdIf 2.0.0 under the V_0_1_4 mask, and ValidateAsync applies the same
        // test to the version the connection reports.
        return oModuleVersion.CheckCompatibility(Proto_Version, VersionExt.CompatibleValueMask.V_0_1_4);
    }
    public async override Task<bool> ValidateAsync(ucCtrlProtocol protocol) {
        return IsValid(await protocol.GetModuleVersionAsync());
    }
}
}
