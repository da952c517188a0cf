/*
 * Implements the first command-interface version on a V1 connection. Each command is sent as
 * connection command 12, with a four-byte header of type, length, module and function, followed by
 * the payload. A connection qualifies only when its version is compatible with the expected one
 * and a version query answers with exactly Proto_Version. Answers are sorted by their function
 * byte into errors, which are thrown, normal answers, which are returned, and anything else, which
 * is thrown as invalid.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.V1.Protocol;
using ucCtrl.CmdIf.Protocol;
using SEE;

namespace ucCtrl.CmdIf.V1.Protocol {
internal class CmdIfProtocolV1 : CmdIfProtocol {
    public static readonly VersionExt Proto_Version = new VersionExt("uC-CTRL ", 0, 0, 0, "\0\0\0\0");
    public const uint Module = 4;
    private const byte AnswerOffset = 0x40;
    private const byte ErrorOffset  = 0x80;
    private const byte CmdOffset    = 9;
    private const byte CmdIfCmd     = 12;

    public override uint ModuleID { get { return Module; } }
    private enum CmdType : byte {
        IfVer = 0,
        Default = 1
    };
    private enum DataType : byte {
        IfVer = 0,
        Hex,
        Ascii
    }
    private static byte CmdID(Byte Cmd) { return (byte)(Cmd + CmdOffset); }
    /// <summary>
    /// Puts the command type in the low nibble and the data type in the high nibble, so Default
    /// with Hex gives 1 | 1 &lt;&lt; 4 = 0x11, and IfVer with IfVer gives 0x00.
    /// </summary>
    private static byte CmdDataType(CmdType cmd = CmdType.Default, DataType data = DataType.Hex) { return (byte)((byte)cmd | (byte)data << 4); }

    private static ucCtrlRequest CreateCmdRequest(CmdIfCommand cmd, CmdType type, DataType data) {
        ucCtrlRequest request = new ucCtrlRequest(new ucCtrlCmdV1(CmdIfCmd)); 
        // The header mirrors the answer's: type, length, module and function.
        int DataLen = cmd.Len;
        request.Write(CmdDataType(type, data));
        // The length counts the four header bytes plus the payload, so a 3-byte payload gives 7,
        // and lengths above 251 wrap around when cast to byte.
        request.Write((byte)(4 + DataLen));
        request.Write(cmd.ModuleID);
        request.Write(cmd.FunctionID);
        // A null or empty Data array writes no payload bytes.
        if (0 < (cmd.Data?.Length ?? 0)) {     //payload
            request.Write(cmd.Data, cmd.Offset, cmd.Len);
        }
        return request;
    }
    internal CmdIfProtocolV1(ucCtrlProtocol ucCtrlProtocol, VersionExt version):base(ucCtrlProtocol, version) {
    }

    public static async Task<Boolean> IsValidAsync(ucCtrlProtocol protocol) {
        if (protocol is ucCtrlProtocolV1 && new VersionExt("PSTUDSAT", 0, 0, 0, "Ctrl").CheckCompatibility(protocol.Version, true, false, true)) {
            if (await GetVersionAsync(protocol) == Proto_Version)
                return true;
        }
        return false;
    }
    public override Task<bool> ValidateAsync(ucCtrlProtocol protocol) {
        return IsValidAsync(protocol);
    }
    public override ucCtrlRequest CreateRequest(CmdIfCommand cmd) {
        return CreateCmdRequest(cmd, CmdType.Default, DataType.Hex);
    }
    public override ucCtrl.Data.SysAnswer HandleAnswer(ucCtrl.Data.SysAnswer Answer) {
        BinaryReader reader = Answer.Reader;
        // Splits the first byte the same way CmdDataType builds it: type in the low nibble, data
        // type in the high nibble.
        byte DataType = reader.ReadByte();
        byte Type = (byte)((byte)DataType & 0x0F);
        byte Sub = (byte)((byte)(DataType >> 4) & 0x0F);
        byte Length = reader.ReadByte();    //length not supported
        byte Module = reader.ReadByte();    //Module
        byte Function = reader.ReadByte();  //Function
        // The error test must come first because every code of 0x80 or more is also at least 0x40,
        // so 0x85 throws a message error using the next byte as its code, 0x45 returns the answer,
        // and 0x10 is rejected as invalid.
        if (Function >= ErrorOffset)
            throw new CmdIfMessageError(0, Module, Function, reader.ReadByte()).Create();
        else if (Function >= AnswerOffset)
            return Answer;
        throw new CmdIfInvalidResponseError(0, Module, Function).Create();
    }
    public static Task<VersionExt> GetVersionAsync(ucCtrlProtocol ouCCtrlProtocol) {
        // Asks for the interface version with module 0, function 0 and header byte 0x00, and reads
        // the reply directly as a VersionExt without HandleAnswer.
        return ouCCtrlProtocol.GetAnswerAsync<VersionExt>(CreateCmdRequest(new CmdIfCommand(0, 0), CmdType.IfVer, DataType.IfVer), (BinaryReader reader) => new VersionExt(reader));
    }
}
}
