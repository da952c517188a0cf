/*
 * Shared base for the command-interface protocol versions. Each call wraps a CmdIfCommand into a
 * request through the version-specific CreateRequest and hands it to the connection protocol
 * captured at construction. Calls that expect a checked answer pass it through the
 * version-specific HandleAnswer, which either returns it for reading or throws. The error types
 * defined here produce, through Create, the exceptions thrown for error answers and malformed
 * answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using ucCtrl.ucCtrl;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;
using SEE;

namespace ucCtrl.CmdIf.Protocol {

/// <summary>
/// Subclasses supply ModuleID, ValidateAsync, CreateRequest and HandleAnswer, and the rest only
/// routes requests to mucCtrlProtocol.
/// </summary>
internal abstract class CmdIfProtocol : ProtocolBase, ICmdIfProtocol, IModuleProtocolHandle {
    protected ucCtrlProtocol mucCtrlProtocol;
    public abstract uint ModuleID { get; }
    public abstract Task<Boolean> ValidateAsync(ucCtrlProtocol protocol);

    /// <summary>
    /// Casts the base feature values to CmdIfFeature, and HasFeature casts back to uint for the
    /// base lookup.
    /// </summary>
    public System.Collections.Generic.IEnumerable<CmdIfFeature> ModuleFeatures { get { return Features.Cast<CmdIfFeature>(); } }
    public Boolean HasFeature(CmdIfFeature feature) { return base.HasFeature((uint)feature); }
    public ucCtrlProtocol ucCtrlProtocol { get { return mucCtrlProtocol; } }

    public override string Title { get { return "CmdIf"; } }
    public ucCtrlDevice.eStdModule ModuleType { get { return ucCtrlDevice.eStdModule.CmdIf; } }
    /// <summary>
    /// Sends without waiting for an answer, while ExecuteAsync returns the raw response without
    /// running HandleAnswer on it.
    /// </summary>
    public Task SendAsync(CmdIfCommand cmd) {
        return mucCtrlProtocol.SendAsync(CreateRequest(cmd));
    }
    public Task<IResponse> ExecuteAsync(CmdIfCommand cmd) {
        return mucCtrlProtocol.GetResponseAsync(CreateRequest(cmd));
    }
    public Task<SysAnswer> CallAsync(Byte module, Byte function) {
        return CallAsync(new CmdIfCommand(module, function));
    }
    /// <summary>
    /// Running the answer through HandleAnswer means the version's error checks happen before the
    /// caller reads it.
    /// </summary>
    public async Task<SysAnswer> CallAsync(CmdIfCommand cmd) {
        return HandleAnswer(await mucCtrlProtocol.GetAnswerAsync(CreateRequest(cmd)));
    }
    /// <summary>
    /// The handled answer is passed straight to func, which reads its result from it as a
    /// BinaryReader.
    /// </summary>
    public async Task<T> CallAsync<T>(CmdIfCommand cmd, Func<BinaryReader, T> func) {
        return func(await CallAsync(cmd));
    }
    public async Task<T> CallOrDefaultAsync<T>(CmdIfCommand cmd, Func<BinaryReader, T> func) {
        // Returns default(T) when the response is not a SysAnswer, instead of failing, but a
        // SysAnswer still goes through HandleAnswer and may throw.
        return await mucCtrlProtocol.GetResponseAsync(CreateRequest(cmd)) is SysAnswer answer ? func(HandleAnswer(answer)) : default(T);
    }
   /// <summary>
   /// Returns the transfer object from DataTransfer without awaiting anything, and passes Read and
   /// retryCount, which defaults to 1, straight through.
   /// </summary>
   public IucCtrlDataTransfer RequestDataAsync(CmdIfCommand cmd, Stream stream, bool Read, uint retryCount = 1) {
        return mucCtrlProtocol.DataTransfer(CreateRequest(cmd), stream, Read, retryCount);
    }
    /// <summary>
    /// The read, write and IO helpers from here on return what the connection protocol gives back,
    /// without calling HandleAnswer.
    /// </summary>
    public Task<SysAnswer> RequestReadAsync(CmdIfCommand cmd, Stream stream, IAction action = null) {
        return mucCtrlProtocol.DataReceiveAsync(CreateRequest(cmd), stream, action);
    }
    public Task<T> RequestReadAsync<T>(CmdIfCommand cmd, Func<SysAnswer, BinaryReader, T> func, IAction action = null) {
        return mucCtrlProtocol.DataReceiveAsync<T>(CreateRequest(cmd), func, action);
    }
    public Task<SysAnswer> RequestWriteAsync(CmdIfCommand cmd, Stream stream, IAction action = null) {
        return mucCtrlProtocol.DataSendAsync(CreateRequest(cmd), stream, action);
    }
    public Task<SysAnswer> RequestWriteAsync(CmdIfCommand cmd, Action<BinaryWriter> func, IAction action = null) {
        return mucCtrlProtocol.DataSendAsync(CreateRequest(cmd), func, action);
    }
    public Task<SysAnswer> RequestIOAsync(CmdIfCommand cmd, Stream streamSend, Stream streamReceive) {
        return mucCtrlProtocol.DataIOAsync(CreateRequest(cmd), streamSend, streamReceive, null);
    }
    public abstract ucCtrlRequest CreateRequest(CmdIfCommand cmd);
    public abstract SysAnswer HandleAnswer(SysAnswer Answer);
    public Boolean HandleError(Error error) {
        return false;
    }
    public Error GetError(uint id, BinaryReader reader) {
        return null;
    }
    public Event GetEvent(uint id, BinaryReader reader) {
        return null;
    }
    public Task<bool> HandleEventAsync(Event ev) {
        return Task.FromResult(false);
    }
    internal CmdIfProtocol(ucCtrlProtocol ucCtrlProtocol, VersionExt version) : base(version)  {
        mucCtrlProtocol = ucCtrlProtocol;
    }
}
/// <summary>
/// Module and function bytes of the failing command are appended by ToString, the module as two hex
/// digits and the function in decimal, so module 0x05 with function 200 gives CmdIfErr[05, 200].
/// </summary>
public abstract class CmdIfError : Error
{
    private byte ModuleID { get; }
    private byte FunctionID { get; }
    public CmdIfError(uint id, byte moduleID, byte functionID) : base(id)
    {   
        ModuleID = moduleID;
        FunctionID = functionID;
    }
    public override string ToString() 
    { 
        return base.ToString() + String.Format("CmdIfErr[{0:X2}, {1}]", ModuleID, FunctionID); 
    }
    /// <summary>
    /// Each error class declares its own nested Exception that hides the base one, so its Create
    /// returns an exception typed to that error.
    /// </summary>
    public new class Exception : Error.Exception
    {
        internal Exception(CmdIfError error) : base(error) { }
    }
}
public class CmdIfMessageError : CmdIfError
{
    public override ProtocolException Create() { return new Exception(this); }
    private byte ErrorCode { get; }
    public CmdIfMessageError(uint id, byte moduleID, byte functionID, byte errorCode) : base(id, moduleID, functionID)
    {
        ErrorCode = errorCode;
    }
    private static readonly System.Collections.Generic.Dictionary<byte, string> Messages = new System.Collections.Generic.Dictionary<byte, string>() {
            {127, "Error" },
            {17, "Source Not Supported" },
            {18, "Cmd Not Supported" },
            {19, "Busy Repeat Request" },
            {20, "Conditions not Correct" },
            {21, "Routine not Completet" },
            {22, "Data Not Available" },
            {23, "Failed" },
    };

    /// <summary>
    /// Error code 18 gives the suffix :12'Cmd Not Supported', and a code missing from Messages,
    /// such as 5, gives :05'Unknown'.
    /// </summary>
    public override string ToString() 
    {
        string message;
        if (!Messages.TryGetValue(ErrorCode, out message))
            message = "Unknown";
        return base.ToString() + String.Format(":{0:X2}'{1}'", ErrorCode, message); 
    }
    public new class Exception : CmdIfError.Exception
    {
        internal Exception(CmdIfMessageError error) : base(error) { }
    }
}
internal class CmdIfInvalidResponseError : CmdIfError
{
    public override ProtocolException Create() { return new Exception(this); }
    public String Message { get; }
    /// <summary>
    /// Message defaults to an empty string, in which case ToString ends with Invalid Response and
    /// nothing after it.
    /// </summary>
    public CmdIfInvalidResponseError(uint id, byte moduleID, byte functionID, String message="") : base(id, moduleID, functionID) { Message = message; }
    public override string ToString() { return base.ToString() + ":Invalid Response " + Message; }
    new public class Exception : CmdIfError.Exception
    {
        internal Exception(CmdIfInvalidResponseError error) : base(error) { }
    }
}
/// <summary>
/// Both constructors mark the exception as Failed, and InvalidResponseException fixes the message
/// to Invalid Response.
/// </summary>
public class CmdIfProtocolException : ModuleProtocolException {
    internal CmdIfProtocolException() : base(ucCtrlException.eType.Failed) { }
    internal CmdIfProtocolException(String message) : base(ucCtrlException.eType.Failed, message) { }
}
public class InvalidResponseException : CmdIfProtocolException {
    internal InvalidResponseException() : base("Invalid Response") { }
}
}
