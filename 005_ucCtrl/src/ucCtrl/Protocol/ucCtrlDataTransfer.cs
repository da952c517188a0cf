/*
 * Runs a request whose payload moves as a stream over a bulk channel while the request and its
 * final answer travel over the message path. Start rewinds the streams to the position and length
 * recorded at construction and creates a TaskCompletionSource; TransferAsync waits on it, and once
 * it holds the pair of data streams it runs sending and receiving concurrently, each moving blocks
 * of up to MaxPacketLen bytes until a shorter block marks the end. HandleMessageAsync ties the two
 * paths together: a SysAnswer waits for the data task and checks the byte counts the answer
 * reports, an Error cancels the token and unblocks the data task before retrying or completing.
 * The completion source is protected, so derived classes can complete it with the streams, and
 * completing it with null stops the transfer without moving data.
 */
using SEE.Extensions;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    public abstract class ucCtrlDataTransfer : ucCtrlTransfer, IucCtrlDataTransfer
    {
        /// <summary>
        /// Bulk channel carrying the payload; its MaxPacketLen seeds the block size and its
        /// PacketLen decides when an end marker send is needed.
        /// </summary>
        protected readonly ICarrierBulkChannel _dataCh;

        /// <summary>
        /// Completed with the (send source, receive destination) pair to begin moving data, or with
        /// null to abort; TransferAsync waits on it.
        /// </summary>
        protected TaskCompletionSource<Tuple<ucCtrlDataStream, ucCtrlDataStream>> _startTransferTaskCompletionSource;


        protected readonly Stream _sendStream;
        protected readonly Stream _receiveStream;
        /// <summary>
        /// Position and length captured at construction so every Start can restore the streams,
        /// which lets a retried attempt resend the same bytes and overwrite rather than append
        /// received ones.
        /// </summary>
        protected readonly long _start_sendStreamPosition;
        protected readonly long _start_sendStreamLength;

        protected readonly long _start_receiveStreamPosition;
        protected readonly long _start_receiveStreamLength;


        protected readonly bool _receive;
        protected readonly bool _send;

        /// <summary>
        /// Byte count of the most recent block in each direction; a block shorter than MaxPacketLen
        /// ends the loop, and HandleEOSAsync uses the send value to decide on the extra end send.
        /// </summary>
        protected uint szLastSendTransfer;
        protected uint szLastReceiveTransfer;

        public uint MaxPacketLen { get; set; }
        internal bool StartEmptyPipe { private get; set; }

        public abstract bool HandleEvent(Event ev);

        /// <summary>
        /// Single-direction transfer: receive selects which of the two stream slots gets the
        /// stream, and the other slot stays null with zero position and length. Passing
        /// uint.MaxValue as timeout makes the base use DefaultTimeout.
        /// </summary>
        public ucCtrlDataTransfer(IucCtrlTransferHandler handler, ucCtrlRequest request, Stream stream, ICarrierBulkChannel dataCh, bool receive) : base(handler, request, uint.MaxValue)
        {
            _dataCh = dataCh;
            MaxPacketLen = _dataCh.MaxPacketLen;
            _receive = receive;
            _send = !receive;

            if (receive)
            {
                _receiveStream = stream;
                _start_receiveStreamPosition = stream.Position;
                _start_receiveStreamLength = stream.Length;

                _sendStream = null;
                _start_sendStreamPosition = 0;
                _start_sendStreamLength = 0;
            }
            else
            {
                _receiveStream = null;
                _start_receiveStreamPosition = 0;
                _start_receiveStreamLength = 0;

                _sendStream = stream;
                _start_sendStreamPosition = stream.Position;
                _start_sendStreamLength = stream.Length;
            }

        }
        /// <summary>
        /// Same as the constructor above but cancelled by the caller's token; the base then creates
        /// no timeout source, so ExtendTimeout and SetTimeout have no effect for this transfer.
        /// </summary>
        public ucCtrlDataTransfer(IucCtrlTransferHandler handler, ucCtrlRequest request, CancellationToken token, Stream stream, ICarrierBulkChannel dataCh, bool receive) : base(handler, request, token)
        {
            _dataCh = dataCh;
            MaxPacketLen = _dataCh.MaxPacketLen;
            _receive = receive;
            _send = !receive;

            if (receive)
            {
                _receiveStream = stream;
                _start_receiveStreamPosition = stream.Position;
                _start_receiveStreamLength = stream.Length;

                _sendStream = null;
                _start_sendStreamPosition = 0;
                _start_sendStreamLength = 0;
            }
            else
            {
                _receiveStream = null;
                _start_receiveStreamPosition = 0;
                _start_receiveStreamLength = 0;

                _sendStream = stream;
                _start_sendStreamPosition = stream.Position;
                _start_sendStreamLength = stream.Length;
            }
        }
        /// <summary>
        /// Two-way transfer: streamIn is the data sent out and streamOut receives the reply, so
        /// both directions run when the streams arrive.
        /// </summary>
        public ucCtrlDataTransfer(IucCtrlSecureTransferHandler handler, ucCtrlRequest request, Stream streamIn, Stream streamOut, ICarrierBulkChannel dataCh) : base(handler, request, uint.MaxValue)
        {
            _dataCh = dataCh;
            MaxPacketLen = _dataCh.MaxPacketLen;
            _receive = true;
            _send = true;

            _receiveStream = streamOut;
            _sendStream = streamIn;

            _start_sendStreamPosition = streamIn.Position;
            _start_sendStreamLength = streamIn.Length;

            _start_receiveStreamPosition = streamOut.Position;
            _start_receiveStreamLength = streamOut.Length;
        }
        /// <summary>
        /// Two-way variant cancelled by the caller's token instead of a timeout.
        /// </summary>
        public ucCtrlDataTransfer(IucCtrlSecureTransferHandler handler, ucCtrlRequest request, CancellationToken token, Stream streamIn, Stream streamOut, ICarrierBulkChannel dataCh) : base(handler, request, token)
        {
            _dataCh = dataCh;
            MaxPacketLen = _dataCh.MaxPacketLen;
            _receive = true;
            _send = true;

            _receiveStream = streamOut;
            _sendStream = streamIn;

            _start_sendStreamPosition = streamIn.Position;
            _start_sendStreamLength = streamIn.Length;

            _start_receiveStreamPosition = streamOut.Position;
            _start_receiveStreamLength = streamOut.Length;
        }

        public override void Start()
        {
            szLastReceiveTransfer = 0;
            szLastSendTransfer = 0;
            _startTransferTaskCompletionSource = new TaskCompletionSource<Tuple<ucCtrlDataStream, ucCtrlDataStream>>();

            // Restores the recorded position and truncates or extends back to the recorded length;
            // for example a receive stream that started empty at 0 and got 3000 bytes from a
            // failed attempt is set back to length 0.
            if (_sendStream != null)
            {
                if (_start_sendStreamPosition != _sendStream?.Position)
                    _sendStream.Position = this._start_sendStreamPosition;

                if (_start_sendStreamLength != _sendStream.Length)
                    _sendStream.SetLength(this._start_sendStreamLength);
            }
            if (_receiveStream != null)
            {
                if (_start_receiveStreamPosition != _receiveStream?.Position)
                    _receiveStream.Position = _start_receiveStreamPosition;

                if (_start_receiveStreamLength != _receiveStream.Length)
                    _receiveStream.SetLength(_start_receiveStreamLength);
            }

            // TransferAsync suspends at once on the fresh, incomplete completion source, so
            // base.Start still sets Token and the timeout before any block is sent or received.
            _dataTransferTask = TransferAsync();
            base.Start();
        }

        Task<Tuple<ucCtrlDataStream, ucCtrlDataStream>> _dataTransferTask;
        /// <summary>
        /// Both directions are started before either is awaited so they run at the same time; Item1
        /// is the send source and Item2 the receive destination. Timeout and cancellation turn into
        /// a null result, and any other exception reaches whoever awaits _dataTransferTask.
        /// </summary>
        async Task<Tuple<ucCtrlDataStream, ucCtrlDataStream>> TransferAsync()
        {
            try
            {
                var streams = await this._startTransferTaskCompletionSource.Task;

                if (streams != null)
                {
                    Task receive = null, transmit = null;
                    if (_send)
                        transmit = this.TransmitAsync(streams.Item1);
                    if (_receive)
                        receive = this.ReceiveAsync(streams.Item2);

                    if (_send)
                        await transmit;

                    if (_receive)
                        await receive;
                }
                return streams;
            }
            catch (TimeoutException)
            {
                return null;
            }
            catch (TaskCanceledException)
            {
                return null;
            }


        }


        protected SEE.IAction Action { get; set; }
        /// <summary>
        /// With an action group a child progress action with this total is created and reported to;
        /// otherwise the given action is used directly, with its total set when it is a progress
        /// action.
        /// </summary>
        public void AddAction(SEE.IAction action, string name, uint total, string unit = null)
        {
            if (action is SEE.IActionGroup)
            {
                this.Action = (action as SEE.IActionGroup).AddProgressAction(name, unit, total);
            }
            else
            {
                if (action is SEE.IProgressAction)
                    (action as SEE.IProgressAction).SetTotal(total);

                this.Action = action;
            }
        }
        /// <summary>
        /// Count-only variant: a group gets a child count action, and any other action is used as
        /// given without a total.
        /// </summary>
        public void AddAction(SEE.IAction action, string name, string unit = null)
        {
            if (action is SEE.IActionGroup)
            {
                this.Action = (action as SEE.IActionGroup).AddCountAction(name, unit);
            }
            else
            {
                this.Action = action;
            }
        }
        public void AddAction(SEE.IAction action) => AddAction(action, "DataTransfer");


        public void Close()
        {

        }
        public override void Dispose()
        {
            this.Action?.Dispose();
            Close();
        }

        /// <summary>
        /// Reads one UInt32 from the answer for each active direction, send first, and the receive
        /// value only when the send check passed. For a two-way transfer whose answer holds 512
        /// then 1024, the send stream is checked against 512 and the receive stream against 1024.
        /// </summary>
        protected virtual bool CheckTransferSize(Tuple<ucCtrlDataStream, ucCtrlDataStream> data_streams, SysAnswer answer)
        {
            var status = true;
            if (_send)
                status &= data_streams.Item1.VerifyTargetLength(answer.Reader.ReadUInt32());
            if (status && _receive)
                status &= data_streams.Item2.VerifyTargetLength(answer.Reader.ReadUInt32());

            return status;
        }

        protected virtual async Task HandleEOSAsync(ucCtrlDataStream stream, bool receive)
        {
            // Shortens the remaining wait to 2000 ms for the end-of-stream handshake.
            SetTimeout(2000);
            await stream.HandleEOSAsync();

            if (!receive)
            {
                // When the last block filled whole packets (a multiple of PacketLen, including 0)
                // an extra send with no data follows; with PacketLen 64, a last block of 512 bytes
                // triggers it and one of 500 does not. Cancellation and FileNotFoundException from
                // that send are ignored; anything else propagates.
                if (szLastSendTransfer % _dataCh.PacketLen == 0)
                {
                    try
                    {
                        await _dataCh.SendAsync(null, Token);
                    }
                    catch (TaskCanceledException) { }
                    catch (FileNotFoundException) { }
                    catch 
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the message handler should keep delivering messages to this transfer:
        /// true for events HandleEvent keeps and for in-progress events answering this request.
        /// </summary>
        public override async Task<bool> HandleMessageAsync(IMessage msg)
        {
            var bContinue = false;

            if (msg is Event)
            {
                bContinue = HandleEvent(msg as Event);

                if (msg is InProgresEvent && (msg as InProgresEvent).Cmd.IsAnswer(Request.Cmd))
                {
                    ExtendTimeout();
                    bContinue = true;
                }
            }
            else if (msg is SysAnswer)
            {
                var answer = msg as SysAnswer;

                // An answer for some other request completes the start source with null, so the
                // data task ends without moving data instead of waiting forever.
                if (!answer.IsAnswer(Request))
                    if (!_startTransferTaskCompletionSource.Task.IsCompleted)
                        _startTransferTaskCompletionSource.SetResult(null);

                ExtendTimeout();
                try
                {
                    // Waits for the data to finish moving before judging the answer, so the size
                    // check sees complete streams.
                    var data_streams = await _dataTransferTask;

                    if (data_streams != null)
                    {
                        if (!CheckTransferSize(data_streams, answer))
                        {
                            if (IsRetry)
                                Retry();
                            else
                                this.SetException(new RequestException("Invalid Data Transfer Size"));

                        }
                        else
                            this.SetResult(answer);
                    }
                }
                catch (Exception e)
                {
                    if (IsRetry)
                        Retry();
                    else
                        this.SetException(e);
                }
            }
            else if (msg is Error err)
            {
                // Cancelling first stops running sends and receives so the await below can finish;
                // a TimeoutException from the data task is ignored, other exceptions leave this
                // method.
                this.__cancellationSource.Cancel();

                if (!(_startTransferTaskCompletionSource.Task.IsCompleted))
                    _startTransferTaskCompletionSource.SetResult(null);
                try
                {
                    await _dataTransferTask;
                }
                catch (TimeoutException)
                {
                }


                // The error callback decides whether to retry; otherwise the Error is stored as
                // the normal result, not as an exception, so callers receive it from
                // GetResponseAsync.
                if (OnError(err) && IsRetry)
                {
                    Retry();
                }
                else
                {
                    this.Action?.SetError(err.ToString());
                    this.SetResult(err);
                }
            }
            else
                System.Diagnostics.Debugger.Break();

            return bContinue;
        }

        /// <summary>
        /// Unblocks the data task if it has not started and waits for it to end, ignoring every
        /// failure, so the exception path can continue whatever state the transfer was in.
        /// </summary>
        protected async Task AbortTransferTaskAsync()
        {
            if (!(_startTransferTaskCompletionSource.Task.IsCompleted))
                _startTransferTaskCompletionSource.SetResult(null);
            try
            {
                await _dataTransferTask;
            }
            catch (TaskCanceledException)
            {
            }
            catch (USBIO.API.USBIOApi.USBIOException usbIoEx) when (usbIoEx.ui32_ErrorCode == 0xE0000011)
            {
            }
            catch (TimeoutException)
            {
            }
            catch
            {
            }
        }

        /// <summary>
        /// The data task is stopped before the base cancels and decides between retry and failure.
        /// </summary>
        public override async Task HandleExceptionAsync(Exception e)
        {
            await AbortTransferTaskAsync();
            await base.HandleExceptionAsync(e);
        }

        /// <summary>
        /// Each received chunk is copied to the destination in order; a chunk shorter than
        /// MaxPacketLen ends the loop. With MaxPacketLen 512, chunks of 512, 512 and 100 bytes give
        /// 1124 bytes and stop after the third; a full-sized last chunk keeps the loop waiting for
        /// a shorter one, such as an empty chunk.
        /// </summary>
        async Task ReceiveAsync(ucCtrlDataStream destination)
        {
            if (!_receive)
                throw new RequestException("Invalid Direction this is a receiving transfer");

            while (true)
            {
                var recv_task = this._dataCh.ReceiveAsync();
                ExtendTimeout();

                MemoryStream read;
                try
                {
                    read = await recv_task;
                }
                catch (TaskCanceledException)
                {
                    // Cancellation of the receive ends the loop quietly; the cancelling path has
                    // already decided the outcome.
                    return;
                }

                var copy_task = read.CopyToAsync(destination);
                ExtendTimeout();
                try
                {
                    await copy_task;
                }
                catch (Exception ev)
                {
                    // A timeout while copying is routed to HandleExceptionAsync without awaiting
                    // it, so the retry logic runs; any other failure fails the request directly.
                    if (ev is TimeoutException)
                    {
                        _ = this.HandleExceptionAsync(ev);
                        return;
                    }
                    SetException(ev);
                    return;
                }

                szLastReceiveTransfer = (uint)read.Length;
                Action?.Report((uint)read.Length);

                if (szLastReceiveTransfer < MaxPacketLen)
                {
                    await this.HandleEOSAsync(destination, true);
                    break;
                }

            }
        }

        /// <summary>
        /// Reads up to MaxPacketLen bytes, sends exactly the bytes read as one block and returns
        /// that count; the timeout is extended as each read and send starts.
        /// </summary>
        protected async Task<uint> SendBlock(ucCtrlDataStream source)
        {
            var buffer = new byte[MaxPacketLen];
            var read_task = source.ReadAsync(buffer, 0, (int)MaxPacketLen, Token);
            ExtendTimeout();


            int read = await read_task;
            using (MemoryStream mStream = new MemoryStream(buffer, 0, read, false, true))
            {
                var send_task = this._dataCh.SendAsync(mStream, Token);
                ExtendTimeout();
                await send_task;
                return (uint)read;
            }
        }

        /// <summary>
        /// Sends blocks until the source is exhausted or a short block is sent, then runs the
        /// end-of-stream step. For an empty source the loop never runs, szLastSendTransfer stays 0
        /// from Start, and HandleEOSAsync makes the extra send because 0 is a multiple of
        /// PacketLen.
        /// </summary>
        public async Task TransmitAsync(ucCtrlDataStream source)
        {
            if (!_send)
                throw new RequestException("Invalid Direction this is a transmiting transfer");



            while (source.Position < source.Length)
            {
                try
                {
                    szLastSendTransfer = await SendBlock(source);
                }
                catch (Exception e)
                {
                    if (e is TimeoutException)
                    {
                        _ = this.HandleExceptionAsync(e);
                        return;
                    }
                    SetException(e);
                    return;
                }

                this.Action?.Report(szLastSendTransfer);

                if (szLastSendTransfer < MaxPacketLen)
                    break;
            }

            await this.HandleEOSAsync(source, false);
        }
    }
}
