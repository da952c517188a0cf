/*
 * Runs the device's requests over the carrier's command and data channels through a transfer
 * handler that the version-specific subclass builds in SetupTransferHandler. Incoming raw messages
 * are decoded into an error, an event or a SysAnswer. Unknown error and event ids are passed down
 * a chain: this version first, then the module handle, then the application handle. StartAsync
 * must finish before any transfer is made, because every Transfer call reads Handler, and Handler
 * throws ucCtrlDeviceDisconnectedException while Started is false. Most public methods only wrap a
 * command in a new ucCtrlRequest, create one transfer, run it once and dispose it.
 */
using SEE;
using SEE.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol.Extensions;

namespace ucCtrl.ucCtrl.Protocol
{
    /// <summary>
    /// Transport protocol of a device session: V1 and V2 supply the wire format, this part runs the
    /// requests over the carrier's command and data channels and turns the raw messages into
    /// answers, errors and events.
    /// </summary>
    public abstract class ucCtrlProtocol : ProtocolBase, IucCtrlProtocolHandle, IucCtrlMessageHandler
    {
        /// <summary>
        /// Receives the ModuleChanged notification that HandleEventAsync sends for a
        /// ChangeModeEvent.
        /// </summary>
        public IucCtrlProtocolEventHandler EvHandler { get; }

        protected ucCtrlProtocol(IucCtrlProtocolEventHandler ev, VersionExt version) : base(version)
        {
            EvHandler = ev;
        }

        public override string Title => "ucCtrl " + Version;

        /// <summary>
        /// Assigned in StartAsync before SetupTransferHandler runs, so the channels are in place
        /// when the subclass builds its handler.
        /// </summary>
        internal ICarrierBulkChannel CmdCh { get; private set; }
        internal ICarrierBulkChannel DataCh { get; private set; }
        /// <summary>
        /// Set true only after the transfer handler has started, and set false first in StopAsync;
        /// Handler checks it on every new transfer.
        /// </summary>
        public bool Started { get; private set; }

        /// <summary>Module and application protocols asked for the errors and events this layer doesn't know.</summary>
        internal IProtocolHandle ModuleHandle { get; set; }
        /// <summary>
        /// Asked only after ModuleHandle has not decoded or handled an error or event. Both handles
        /// stay null until the device sets them.
        /// </summary>
        internal IProtocolHandle ApplicationHandle { get; set; }

        /// <summary>
        /// Created by SetupTransferHandler, so it can be null before the first StartAsync;
        /// StopAsync checks for that.
        /// </summary>
        internal abstract ucCtrlTransferHandler ucCtrlTransferHandler { get; set; }
        protected abstract void SetupTransferHandler();

        /// <summary>Starts the transfers over the carrier's channels.</summary>
        internal async Task StartAsync(Carrier carrier)
        {
            CmdCh = carrier.Cmd;
            DataCh = carrier.Data;
            SetupTransferHandler();
            await ucCtrlTransferHandler.StartAsync();
            // If the handler start throws, Started stays false and later Transfer calls throw
            // ucCtrlDeviceDisconnectedException instead of using a half-started handler.
            Started = true;
        }

        internal async Task StopAsync()
        {
            // Cleared before the handler stops, so any Transfer call made while StopAsync is
            // awaiting already fails.
            Started = false;
            if (ucCtrlTransferHandler != null)
                await ucCtrlTransferHandler.StopAsync();
        }

        public abstract Task ConnectAsync();
        public abstract Task<bool> RebootAsync(uint Mode);
        public abstract Task<bool> SetModeAsync(uint Mode);
        public abstract Task<DateTime> GetTimeAsync();
        public abstract Task SetTimeAsync(DateTime oTime);
        public abstract Task<VersionExt> GetModuleVersionAsync();
        public abstract Task<bool> GetDebugFlagAsync();
        public abstract ucCtrlRequest GetEventRequest(Event e);

        #region modules and features
        public abstract uint ModuleID_UpdateIf { get; }
        public abstract uint ModuleID_ConfigIf { get; }
        public abstract uint ModuleID_CmdIf { get; }

        /// <summary>
        /// Maps a standard module to this version's id. Every value other than ConfigIf and
        /// UpdaterIf, CmdIf included, gives ModuleID_CmdIf.
        /// </summary>
        public uint GetModuleID(ucCtrlDevice.eStdModule eModule)
        {
            switch (eModule)
            {
                case ucCtrlDevice.eStdModule.ConfigIf: return ModuleID_ConfigIf;
                case ucCtrlDevice.eStdModule.UpdaterIf: return ModuleID_UpdateIf;
                default: return ModuleID_CmdIf;
            }
        }

        /// <summary>
        /// Casts each raw feature id from the base class to ucCtrlFeature. An id that has no named
        /// enum member is still cast and listed.
        /// </summary>
        public IEnumerable<ucCtrlFeature> ModuleFeatures => Features.Select(id => (ucCtrlFeature)id);
        public bool HasFeature(ucCtrlFeature feature) => HasFeature((uint)feature);
        #endregion

        #region memory, device errors, tracing
        public abstract Task<ucCtrl_Mem_Info[]> MemGetInfoAsync();
        public abstract Task<bool> MemReadAsync(ucCtrl_Mem_Info Info, Stream stream, uint offset = 0, uint size = 0, IAction action = null);

        public abstract Task<DeviceErrorInfo> GetDeviceErrorInfoAsync();
        public abstract Task<IEnumerable<DeviceError>> GetDeviceErrorsAsync();
        public abstract Task<IEnumerable<DeviceError>> GetAllDeviceErrorsAsync();
        public abstract Task<IEnumerable<DeviceErrorGroupDescription>> GetDeviceErrorGroupDesciptionsAsync();

        /// <summary>
        /// Sends two requests in sequence, first the group descriptions and then the current
        /// errors, and matches the errors against the groups with GetDeviceErrorDescrs.
        /// </summary>
        public async Task<IEnumerable<DeviceErrorDescr>> GetDeviceErrorDescriptionsAsync()
            => (await GetDeviceErrorGroupDesciptionsAsync()).GetDeviceErrorDescrs(await GetDeviceErrorsAsync());

        /// <summary>
        /// As above, but matches the list from GetAllDeviceErrorsAsync instead of the current
        /// errors.
        /// </summary>
        public async Task<IEnumerable<DeviceErrorDescr>> GetAllDeviceErrorDescriptionsAsync()
            => (await GetDeviceErrorGroupDesciptionsAsync()).GetDeviceErrorDescrs(await GetAllDeviceErrorsAsync());

        public abstract Task<bool> TraceGetStatusAsync();
        public abstract Task TraceStartAsync();
        public abstract Task TraceStopAsync();
        #endregion

        #region strings
        /// <summary>A zero-terminated string.</summary>
        public virtual string StringParse(BinaryReader reader) => reader.ReadZeroTermString(null);
        /// <summary>
        /// The version decides how an error string is stored in a message.
        /// </summary>
        public abstract string ErrorStringParse(BinaryReader reader);
        /// <summary>A string after its 16-bit length.</summary>
        public string LenStringParse(BinaryReader reader) => reader.ReadLenString(LenStringConverter.LenUInt16);
        /// <summary>As LenStringParse, but an answer without the string gives an empty one.</summary>
        public string LenStringTryParse(BinaryReader reader) => reader.szData() >= sizeof(ushort) ? LenStringParse(reader) : string.Empty;
        #endregion

        #region messages
        /// <summary>
        /// Reads the command at the start of a message. The same reader is then passed on,
        /// positioned where GetCmd left it, so error, event and answer decoding see only what
        /// follows the command.
        /// </summary>
        protected abstract IucCtrlCmd GetCmd(BinaryReader reader);
        protected abstract Error GetError(IucCtrlCmd cmd, BinaryReader reader);
        /// <summary>
        /// Returns null for ids this version does not know, which lets the public GetError go on to
        /// the module and application.
        /// </summary>
        protected abstract Error _GetError(uint id, BinaryReader reader);
        protected abstract Event GetEvent(IucCtrlCmd cmd, BinaryReader reader);
        protected abstract Event _GetEvent(uint id, BinaryReader reader);

        /// <summary>
        /// The chain ends in UndefError, so an error id that nobody knows still produces an Error
        /// carrying its id and reader, never null.
        /// </summary>
        public Error GetError(uint id, BinaryReader reader)
            => _GetError(id, reader) ?? ModuleHandle?.GetError(id, reader) ?? ApplicationHandle?.GetError(id, reader) ?? new UndefError(id, reader);

        /// <summary>
        /// Unlike GetError there is no fallback, so an event id that nobody knows gives null.
        /// </summary>
        public Event GetEvent(uint id, BinaryReader reader)
            => _GetEvent(id, reader) ?? ModuleHandle?.GetEvent(id, reader) ?? ApplicationHandle?.GetEvent(id, reader);

        /// <summary>A mode change goes to the device; the others are left to the module and application.</summary>
        public async Task<bool> HandleEventAsync(Event ev)
        {
            // A mode change is reported to the device with the event's module and counts as
            // handled; the module and application never see it.
            if (ev is ChangeModeEvent modeEvent)
            {
                await EvHandler.HandleAsync(ucCtrlProtocolEventType.ModuleChanged, modeEvent.Module);
                return true;
            }
            // The module is asked first. The application is asked only when there is no module
            // handle or the module returned false. The result is false when neither takes the
            // event.
            return (ModuleHandle != null && await ModuleHandle.HandleEventAsync(ev))
                || (ApplicationHandle != null && await ApplicationHandle.HandleEventAsync(ev));
        }

        /// <summary>
        /// An answer, an error or an event for the running transfer; an event handled here, or one
        /// nobody knows, gives null.
        /// </summary>
        public async Task<IMessage> HandleMessageAsync(MemoryStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            IucCtrlCmd cmd = GetCmd(reader);
            // Errors are checked before events, so a command that tested as both would be decoded
            // as an error.
            if (cmd.IsError())
                return GetError(cmd, reader);
            if (cmd.IsEvent())
            {
                Event ev = GetEvent(cmd, reader);
                // An unknown event (null) is dropped. A CmdEvent is always returned to the
                // transfer without asking any handler. Any other event is returned only when no
                // handler took it; a ChangeModeEvent, for example, is consumed by HandleEventAsync
                // and gives null.
                if (ev == null || (!(ev is CmdEvent) && await HandleEventAsync(ev)))
                    return null;
                return ev;
            }
            // Everything that is neither an error nor an event becomes an answer built from the
            // command and the rest of the reader.
            return new SysAnswer(cmd, reader);
        }
        #endregion

        #region transfers
        /// <summary>
        /// Evaluated each time a transfer is created. Before StartAsync or after StopAsync it
        /// throws ucCtrlDeviceDisconnectedException, so nothing is sent.
        /// </summary>
        IucCtrlTransferHandler Handler => Started ? ucCtrlTransferHandler : throw new ucCtrlDeviceDisconnectedException();

        /// <summary>
        /// The four overloads differ only in the cancellation token and RetryCount. Without
        /// retryCount, the transfer keeps its own default.
        /// </summary>
        public IucCtrlTransfer Transfer(ucCtrlRequest request) => new ucCtrlTransfer(Handler, request);
        public IucCtrlTransfer Transfer(ucCtrlRequest request, uint retryCount) => new ucCtrlTransfer(Handler, request) { RetryCount = retryCount };
        public IucCtrlTransfer Transfer(ucCtrlRequest request, CancellationToken token) => new ucCtrlTransfer(Handler, request, token);
        public IucCtrlTransfer Transfer(ucCtrlRequest request, CancellationToken token, uint retryCount) => new ucCtrlTransfer(Handler, request, token) { RetryCount = retryCount };

        /// <summary>
        /// Each command overload wraps the command in a new ucCtrlRequest and uses the matching
        /// request overload.
        /// </summary>
        public IucCtrlTransfer Transfer(IucCtrlCmd cmd) => Transfer(new ucCtrlRequest(cmd));
        public IucCtrlTransfer Transfer(IucCtrlCmd cmd, uint retryCount) => Transfer(new ucCtrlRequest(cmd), retryCount);
        public IucCtrlTransfer Transfer(IucCtrlCmd cmd, CancellationToken token) => Transfer(new ucCtrlRequest(cmd), token);
        public IucCtrlTransfer Transfer(IucCtrlCmd cmd, CancellationToken token, uint retryCount) => Transfer(new ucCtrlRequest(cmd), token, retryCount);

        /// <summary>
        /// The version builds the data transfer. receive true fills stream from the device, and
        /// false sends stream to it.
        /// </summary>
        public abstract IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream, bool receive);
        public abstract IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream, bool receive, uint retryCount);
        public abstract IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, CancellationToken token, Stream stream, bool receive);
        public abstract IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, CancellationToken token, Stream stream, bool receive, uint retryCount);
        /// <summary>
        /// Sends streamSend and fills streamReceive within one transfer.
        /// </summary>
        public abstract IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream streamSend, Stream streamReceive);

        /// <summary>Reads data from the board into stream.</summary>
        public IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream) => DataTransfer(request, stream, true);
        /// <summary>
        /// Receive direction, the same as the request overload above.
        /// </summary>
        public IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, Stream stream) => DataTransfer(new ucCtrlRequest(cmd), stream, true);

        /// <summary>
        /// Read is passed through as the receive flag.
        /// </summary>
        public IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, Stream stream, bool Read) => DataTransfer(new ucCtrlRequest(cmd), stream, Read);
        public IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, Stream stream, bool Read, uint retryCount) => DataTransfer(new ucCtrlRequest(cmd), stream, Read, retryCount);
        public IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, CancellationToken token, Stream stream, bool Read) => DataTransfer(new ucCtrlRequest(cmd), token, stream, Read);
        public IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, CancellationToken token, Stream stream, bool Read, uint retryCount) => DataTransfer(new ucCtrlRequest(cmd), token, stream, Read, retryCount);

        /// <summary>
        /// Hooks the optional action onto the transfer before waiting, then disposes the transfer
        /// once the answer arrives or GetAnswerAsync throws.
        /// </summary>
        private static async Task<SysAnswer> RunAsync(IucCtrlDataTransfer transfer, IAction action)
        {
            using (transfer)
            {
                action?.AddToDataTransfer(transfer);
                return await transfer.GetAnswerAsync();
            }
        }

        /// <summary>
        /// Runs the writer into a fresh memory stream and rewinds it. Without the rewind the
        /// position would sit at the end, and a send would read no bytes.
        /// </summary>
        private static MemoryStream Written(Action<BinaryWriter> wrAction)
        {
            MemoryStream stream = new MemoryStream();
            wrAction(new BinaryWriter(stream));
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Same as above, for callers that write to the stream directly.
        /// </summary>
        private static MemoryStream Written(Action<Stream> wrAction)
        {
            MemoryStream stream = new MemoryStream();
            wrAction(stream);
            stream.Position = 0;
            return stream;
        }

        public Task<SysAnswer> DataSendAsync(IucCtrlCmd cmd, Stream stream, IAction action = default) => DataSendAsync(new ucCtrlRequest(cmd), stream, action);
        /// <summary>
        /// Send direction: DataTransfer with receive false.
        /// </summary>
        public Task<SysAnswer> DataSendAsync(ucCtrlRequest request, Stream stream, IAction action = default) => RunAsync(DataTransfer(request, stream, false), action);
        /// <summary>
        /// The writer's bytes are collected in memory first, then sent as one stream.
        /// </summary>
        public Task<SysAnswer> DataSendAsync(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, IAction action = default) => DataSendAsync(new ucCtrlRequest(cmd), Written(wrAction), action);
        public Task<SysAnswer> DataSendAsync(ucCtrlRequest request, Action<BinaryWriter> wrAction, IAction action = default) => DataSendAsync(request, Written(wrAction), action);

        public Task<SysAnswer> DataReceiveAsync(IucCtrlCmd cmd, Stream stream, IAction action = default) => DataReceiveAsync(new ucCtrlRequest(cmd), stream, action);
        /// <summary>
        /// Receive direction: DataTransfer with receive true.
        /// </summary>
        public Task<SysAnswer> DataReceiveAsync(ucCtrlRequest request, Stream stream, IAction action = default) => RunAsync(DataTransfer(request, stream, true), action);

        public Task<T> DataReceiveAsync<T>(IucCtrlCmd cmd, Func<SysAnswer, BinaryReader, T> func, IAction action = default) => DataReceiveAsync(new ucCtrlRequest(cmd), func, action);
        /// <summary>
        /// Collects the received data in memory and passes the answer and a reader over that data
        /// to func.
        /// </summary>
        public async Task<T> DataReceiveAsync<T>(ucCtrlRequest request, Func<SysAnswer, BinaryReader, T> func, IAction action = default)
        {
            MemoryStream received = new MemoryStream();
            SysAnswer answer = await DataReceiveAsync(request, received, action);
            // Rewinds after the transfer has written to the stream; otherwise the reader would
            // start at the end and find no data.
            received.Position = 0;
            return func(answer, new BinaryReader(received));
        }

        public Task<SysAnswer> DataIOAsync(IucCtrlCmd cmd, Stream streamSend, Stream streamReceive, IAction action = default) => DataIOAsync(new ucCtrlRequest(cmd), streamSend, streamReceive, action);
        public Task<SysAnswer> DataIOAsync(ucCtrlRequest request, Stream streamSend, Stream streamReceive, IAction action = default) => RunAsync(DataTransfer(request, streamSend, streamReceive), action);

        /// <summary>
        /// Shared by the writer/reader overloads below: sends the prepared stream, collects the
        /// reply in memory, rewinds it and hands it to func.
        /// </summary>
        private async Task<T> DataIOAsync<T>(ucCtrlRequest request, MemoryStream send, Func<SysAnswer, MemoryStream, T> func, IAction action)
        {
            MemoryStream received = new MemoryStream();
            SysAnswer answer = await DataIOAsync(request, send, received, action);
            received.Position = 0;
            return func(answer, received);
        }

        public Task<T> DataIOAsync<T>(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, Func<SysAnswer, BinaryReader, T> func, IAction action = default) => DataIOAsync(new ucCtrlRequest(cmd), wrAction, func, action);
        public Task<T> DataIOAsync<T>(IucCtrlCmd cmd, Action<Stream> wrAction, Func<SysAnswer, Stream, T> func, IAction action = default) => DataIOAsync<T>(new ucCtrlRequest(cmd), Written(wrAction), func, action);
        public Task<T> DataIOAsync<T>(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, Func<SysAnswer, Stream, T> func, IAction action = default) => DataIOAsync<T>(new ucCtrlRequest(cmd), Written(wrAction), func, action);
        /// <summary>
        /// The two Action overloads adapt to DataIOAsync&lt;bool&gt; by returning a dummy true that
        /// the returned Task discards.
        /// </summary>
        public Task DataIOAsync(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, Action<SysAnswer, Stream> rdAction, IAction action = default) => DataIOAsync<bool>(new ucCtrlRequest(cmd), Written(wrAction), (answer, received) => { rdAction(answer, received); return true; }, action);
        public Task DataIOAsync(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, Action<SysAnswer, BinaryReader> rdAction, IAction action = default) => DataIOAsync<bool>(new ucCtrlRequest(cmd), Written(wrAction), (answer, received) => { rdAction(answer, new BinaryReader(received)); return true; }, action);
        /// <summary>
        /// Wraps the rewound received stream in a BinaryReader for func.
        /// </summary>
        public Task<T> DataIOAsync<T>(ucCtrlRequest request, Action<BinaryWriter> wrAction, Func<SysAnswer, BinaryReader, T> func, IAction action = default) => DataIOAsync<T>(request, Written(wrAction), (answer, received) => func(answer, new BinaryReader(received)), action);

        /// <summary>
        /// Single-shot helper: the transfer is disposed once run completes or throws.
        /// </summary>
        private static async Task<T> OnceAsync<T>(IucCtrlTransfer transfer, Func<IucCtrlTransfer, Task<T>> run)
        {
            using (transfer)
                return await run(transfer);
        }

        /// <summary>
        /// Each call creates its own transfer through Transfer, so it throws the disconnected
        /// exception before sending when the protocol is not started.
        /// </summary>
        public Task<IResponse> GetResponseAsync(ucCtrlRequest request) => OnceAsync(Transfer(request), t => t.GetResponseAsync());
        public Task<IResponse> GetResponseAsync(IucCtrlCmd cmd) => GetResponseAsync(new ucCtrlRequest(cmd));

        /// <summary>
        /// The lambda returns a dummy true because OnceAsync needs a result type.
        /// </summary>
        public Task ExecAsync(ucCtrlRequest request) => OnceAsync(Transfer(request), async t => { await t.ExecAsync(); return true; });
        public Task ExecAsync(IucCtrlCmd cmd) => ExecAsync(new ucCtrlRequest(cmd));

        /// <summary>Sends a request that gets no answer.</summary>
        public Task SendAsync(ucCtrlRequest request) => OnceAsync(Transfer(request), async t => { await t.SendAsync(); return true; });

        /// <summary>
        /// Returns the SysAnswer that the transfer produced.
        /// </summary>
        public Task<SysAnswer> GetAnswerAsync(ucCtrlRequest request) => OnceAsync(Transfer(request), t => t.GetAnswerAsync());
        public Task<SysAnswer> GetAnswerAsync(IucCtrlCmd cmd) => GetAnswerAsync(new ucCtrlRequest(cmd));

        public Task<BinaryReader> GetAnswerDataAsync(ucCtrlRequest request) => OnceAsync(Transfer(request), t => t.GetAnswerDataAsync());
        public Task<BinaryReader> GetAnswerDataAsync(IucCtrlCmd cmd) => GetAnswerDataAsync(new ucCtrlRequest(cmd));

        /// <summary>
        /// func reads the answer data; the transfer is disposed after func has run.
        /// </summary>
        public Task<T> GetAnswerAsync<T>(ucCtrlRequest request, Func<BinaryReader, T> func) => OnceAsync(Transfer(request), t => t.GetAnswerAsync(func));
        public Task<T> GetAnswerAsync<T>(IucCtrlCmd cmd, Func<BinaryReader, T> func) => GetAnswerAsync(new ucCtrlRequest(cmd), func);

        public Task<T> GetAnswerOrDefaultAsync<T>(ucCtrlRequest request, Func<BinaryReader, T> func) => OnceAsync(Transfer(request), t => t.GetAnswerOrDefaultAsync(func));
        public Task<T> GetAnswerOrDefaultAsync<T>(IucCtrlCmd cmd, Func<BinaryReader, T> func) => GetAnswerOrDefaultAsync(new ucCtrlRequest(cmd), func);

        /// <summary>
        /// Returns the Error that the transfer produced for the request.
        /// </summary>
        public Task<Error> GetErrorAsync(ucCtrlRequest request) => OnceAsync(Transfer(request), t => t.GetErrorAsync());
        public Task<Error> GetErrorAsync(IucCtrlCmd cmd) => GetErrorAsync(new ucCtrlRequest(cmd));
        /// <summary>
        /// The action is handed to the transfer's GetErrorAsync together with the request.
        /// </summary>
        public Task<Error> GetErrorAsync(ucCtrlRequest request, Action<BinaryReader> action) => OnceAsync(Transfer(request), t => t.GetErrorAsync(action));
        public Task<Error> GetErrorAsync(IucCtrlCmd cmd, Action<BinaryReader> action) => GetErrorAsync(new ucCtrlRequest(cmd), action);
        #endregion
    }
}
