/*
 * Runs one request/response exchange at a time over the protocol's command channel. Exec queues
 * transfers; the Send loop waits until the channel is idle, dequeues a transfer, makes it current
 * and writes its request, while the Read loop decodes incoming messages and feeds them to the
 * current transfer until it reports it is done. _idleSem acts as the idle token: it is taken
 * before each dequeue and returned when the transfer ends or none was dequeued. _curTransSem
 * guards _curTransfer across both loops and direct callers. StartAsync must precede Exec;
 * StopAsync stops both loops and fails pending transfers as disconnected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using ucCtrl.ucCtrl.Data;
using USBIO.API;

namespace ucCtrl.ucCtrl.Protocol
{
    class ucCtrlTransferHandler : IucCtrlTransferHandler
    {
        protected readonly ucCtrlProtocol _proto;
        /// <summary>
        /// Cancels both loops; a new source is made on each start, so a stopped run's cancellation
        /// does not carry over.
        /// </summary>
        CancellationTokenSource _CancelHandler;
        BufferBlock<ucCtrlTransfer> _transfersIn;
        /// <summary>
        /// One permit, held while a transfer is in flight; released by _CurTransferEnd, by GetNext
        /// when nothing was dequeued, or by StopAsync.
        /// </summary>
        private SemaphoreSlim _idleSem = new SemaphoreSlim(1,1);
        /// <summary>
        /// Serialises access to _curTransfer and all writes between the send loop, the read loop
        /// and SendAsync/SendEventAsync callers.
        /// </summary>
        private SemaphoreSlim _curTransSem = new SemaphoreSlim(1,1);
        private Task _cmdReaderTask;
        private Task _cmdSenderTask;

        public bool Started { get => _started; }
        ucCtrlTransfer _curTransfer;
        bool _started = false;
        /// <summary>
        /// Set by StopAsync before cancelling, so Post rejects new transfers and cancellations are
        /// reported as disconnects rather than timeouts.
        /// </summary>
        bool _end = false;

        public ucCtrlTransferHandler(ucCtrlProtocol proto)
        {
            _proto = proto;
        }

        /// <summary>
        /// A second call while started does nothing. Both loops start running here and are not
        /// awaited; the returned task is already complete.
        /// </summary>
        public Task StartAsync()
        {
            if (!_started)
            {
                _end = false;
                _transfersIn = new BufferBlock<ucCtrlTransfer>();
                _CancelHandler = new CancellationTokenSource();
                _cmdReaderTask = Read();
                _cmdSenderTask = Send();
                _started = true;
            }
            return Task.FromResult(0);
        }

        public async Task StopAsync()
        {
            if (_started)
            {
                // Set before Cancel so failures caused by the cancellation are mapped to a
                // disconnect in _TransferHandleException.
                _end = true;
                _CancelHandler.Cancel();
                // Cancellation, timeout and USB errors ending the loops are expected on shutdown
                // and swallowed; any other exception leaves StopAsync before _started is cleared.
                try
                {
                    await _cmdSenderTask;
                    await _cmdReaderTask;
                }
                catch (Exception e) when (e is OperationCanceledException || e is TaskCanceledException || e is ProtocolTimeoutException || e is USBIOApi.USBIOException)
                {

                }

                // Queued transfers were already started by Post, so each is failed with a
                // disconnect instead of being left pending.
                if (_transfersIn.TryReceiveAll(out IList<ucCtrlTransfer> ActiveTransfers))
                {
                    foreach (var t in ActiveTransfers)
                    {
                        await t.HandleExceptionAsync(new ucCtrlDeviceDisconnectedException());
                    }
                }
                if (_curTransfer != null)
                {
                    await _curTransfer.HandleExceptionAsync(new ucCtrlDeviceDisconnectedException());
                }
                // Returns the permit a transfer held, so a later StartAsync begins idle; checking
                // CurrentCount keeps the count at its maximum of 1, as releasing past it throws.
                if (_idleSem.CurrentCount == 0)
                {
                    _idleSem.Release();
                }

                _transfersIn = null;
                _curTransfer = null;
                _cmdReaderTask = null;
                _cmdSenderTask = null;
                _started = false;
            }
        }

        /// <summary>
        /// Only handles that are ucCtrlTransfer instances can be queued.
        /// </summary>
        public void Exec(IucCtrlTransferHandle trans)
        {
            if (!(trans is ucCtrlTransfer transfer))
            {
                throw new RequestException("Invalid request type");
            }

            Post(transfer);
        }

        /// <summary>
        /// The transfer is started before it is queued; if its token is already cancelled when
        /// GetNext dequeues it, it is failed without being sent.
        /// </summary>
        private void Post(ucCtrlTransfer trans)
        {
            if (_end)
            {
                throw new ucCtrlDeviceDisconnectedException();
            }
            trans.Start();
            DataflowBlock.Post(_transfersIn, trans);
        }

        /// <summary>
        /// Each pass needs the idle permit and then one dequeued transfer. A failed write ends the
        /// transfer at once and returns the permit; a successful write leaves it current until the
        /// read loop or a timeout in WaitForIdle ends it.
        /// </summary>
        private async Task Send()
        {
            while (!_CancelHandler.IsCancellationRequested)
            {
                if (!await WaitForIdle())
                {
                    continue;
                }
                var trans = await GetNext();
                if (trans != null)
                {
                    // Setting the current transfer and writing happen under the lock, so
                    // HandleMessage cannot hand a reply to this transfer before its request is
                    // out.
                    await _curTransSem.WaitAsync();
                    try
                    {
                        _curTransfer = trans;
                        try
                        {
                            await SendRequest(trans.Request);
                        }
                        catch (Exception e)
                        {
                            await _TransferHandleException(_curTransfer, e);
                            _CurTransferEnd();
                        }
                    }
                    finally
                    {
                        _curTransSem.Release();
                    }
                }
            }
        }

        private async Task SendRequest(ucCtrlRequest req, CancellationTokenSource linkedCts)
        {
            await _proto.CmdCh.SendAsync(req.Stream, linkedCts.Token);
        }

        /// <summary>
        /// Links the handler token with the current transfer's token, so shutdown or the transfer's
        /// own cancellation aborts the write; needs _curTransfer set.
        /// </summary>
        private async Task SendRequest(ucCtrlRequest req)
        {
            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_CancelHandler.Token, _curTransfer.Token))
            {
                await SendRequest(req, linkedCts);
            }
        }

        /// <summary>
        /// Used outside the queued flow: links the handler token with a caller-supplied token
        /// instead of the current transfer's.
        /// </summary>
        private async Task SendRequest(ucCtrlRequest req, CancellationToken token)
        {
            using(var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_CancelHandler.Token, token))
            {
                await SendRequest(req, linkedCts);
            }
        }

        /// <summary>
        /// Returns true once the idle permit is held. The wait also watches the current transfer's
        /// token; if that fires while the transfer awaits replies, the transfer is failed as a
        /// timeout and ended, and the freed permit is taken again. Returns false on shutdown or any
        /// other cancellation, and Send then starts a new pass.
        /// </summary>
        private async Task<bool> WaitForIdle()
        {
            CancellationTokenSource linkedCts;
            await _curTransSem.WaitAsync();
            try
            {
                // The linked source is built under the lock, but the wait runs outside it so the
                // read loop can still end the transfer meanwhile.
                if (_curTransfer != null)
                {
                    linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_CancelHandler.Token, _curTransfer.Token);

                }
                else
                {
                    linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_CancelHandler.Token);
                }
            }
            finally
            {
                _curTransSem.Release();            
            }            
            try
            {
                using (linkedCts)
                {
                    await _idleSem.WaitAsync(linkedCts.Token);
                }
            }
            catch (TaskCanceledException)
            {
                // The read loop may have ended the transfer during the wait, so its state is
                // checked again under the lock.
                await _curTransSem.WaitAsync();
                try
                {
                    if (_curTransfer != null && _curTransfer.Token.IsCancellationRequested)
                    {
                        // Ending the transfer releases the permit just waited on; retaking it then
                        // depends only on the handler token.
                        await _curTransfer.HandleExceptionAsync(new ProtocolTimeoutException());
                        _CurTransferEnd();
                        try
                        {
                            await _idleSem.WaitAsync(_CancelHandler.Token);
                        }
                        catch (TaskCanceledException)
                        {
                            return false;
                        }
                        catch (OperationCanceledException)
                        {
                            return false;
                        }
                        return true;
                    }
                    // No timed-out current transfer remains, so report not idle and let the loop
                    // check cancellation again.
                    return false;
                }
                finally
                {
                    _curTransSem.Release();
                }                
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Waits for the next queued transfer and returns it if its token is not cancelled.
        /// </summary>
        private async Task<ucCtrlTransfer> GetNext()
        {
            try
            {
                var curTransfer = await _transfersIn.ReceiveAsync(_CancelHandler.Token);
                if (!curTransfer.Token.IsCancellationRequested)
                {
                    return curTransfer;
                }
                // If the the request timed out prio to sending something, then execute HandleTimedOut and get next transfer.
                await _TransferHandleException(curTransfer, new ProtocolTimeoutException("Request Timed Out prio to sending"));
            }
            catch (TaskCanceledException)
            {
            }
            // Reached when no transfer is returned: either the dequeued one had already timed out
            // and was failed, or the receive was cancelled. The permit Send took is released here,
            // since no transfer will end to release it.
            this._idleSem.Release();
            return null;
        }


        /// <summary>
        /// Reads until shutdown; a null message means the receive failed and GetNextMessage already
        /// handled the error.
        /// </summary>
        private async Task Read()
        {
            while (!_CancelHandler.IsCancellationRequested)
            {
                var m = await GetNextMessage();
                if (m != null)
                {
                    await HandleMessage(m);
                }
            }
        }

        /// <summary>
        /// Marks the handler idle; each call must match one acquisition of _idleSem. Every caller
        /// shown holds _curTransSem while calling it.
        /// </summary>
        public void _CurTransferEnd()
        {
            // set idle state
            _curTransfer = null;
            _idleSem.Release();
        }

        /// <summary>
        /// Chooses what the transfer is failed with: cancellation becomes a disconnect once
        /// StopAsync has begun and a timeout otherwise; a USB error with either of the two listed
        /// codes becomes a disconnect; any other error is passed through.
        /// </summary>
        private Task _TransferHandleException(ucCtrlTransfer trans, Exception e)
        {
            Exception exToPost = null;
            if (e is TaskCanceledException && _end)
            {
                e = new ucCtrlDeviceDisconnectedException(e);
            }
            if (e is TaskCanceledException)
            {
                if (_end)
                {
                    exToPost = new ucCtrlDeviceDisconnectedException(e);
                }
                else
                {
                    exToPost = new ProtocolTimeoutException("Request Timed Out", e);
                }
            }
            else if (e is USBIOApi.USBIOException)
            {
                var usbIOEx = e as USBIOApi.USBIOException;
                if(usbIOEx.ui32_ErrorCode == 0xE0000011 || usbIOEx.ui32_ErrorCode == 0xE0007000)
                {
                    exToPost = new ucCtrlDeviceDisconnectedException(e);
                } else
                {
                    exToPost = usbIOEx;
                }
                
            }
            else
            {
                exToPost = e;
            }
            return trans.HandleExceptionAsync(exToPost);
        }

        /// <summary>
        /// Fails and ends the current transfer after a receive error, but only once the handler's
        /// token is cancelled, which GetNextMessage does after a USB error.
        /// </summary>
        private async Task CurTransferHandleException(Exception e)
        {
            await this._curTransSem.WaitAsync();
            if(this._curTransfer != null && this._CancelHandler.IsCancellationRequested)
            {
                await this._TransferHandleException(this._curTransfer, e);
                this._CurTransferEnd();
            }
            this._curTransSem.Release();
        }

        /// <summary>
        /// A USB error cancels the whole handler, stopping both loops, before the error goes to the
        /// current transfer. Returns null on any failure.
        /// </summary>
        private async Task<MemoryStream> GetNextMessage()
        {
            MemoryStream m=null;
            try
            {
                m = await this._proto.CmdCh.ReceiveAsync(this._CancelHandler.Token);
            }
            catch(Exception e)
            {
                if (e is USBIOApi.USBIOException && !this._CancelHandler.IsCancellationRequested)
                {
                    this._CancelHandler.Cancel();
                }
                await this.CurTransferHandleException(e);
            }
            return m;
        }

        /// <summary>
        /// The protocol decodes the raw message first, and a null result is ignored. The current
        /// transfer then says whether it expects more; false or an exception ends it and frees the
        /// channel. A message arriving with no current transfer is dropped.
        /// </summary>
        private async Task HandleMessage(MemoryStream stream)
        {
            
            var msg = await this._proto.HandleMessageAsync(stream);
            if (msg != null)
            {
                await _curTransSem.WaitAsync();
                try
                {
                    if (_curTransfer != null)
                    {
                        bool result;
                        try
                        {
                            result = await _curTransfer.HandleMessageAsync(msg);
                        }
                        catch (Exception e)
                        {
                            await _TransferHandleException(_curTransfer, e);
                            result = false;
                        }
                        if (!result)
                        {
                            _CurTransferEnd();
                        }
                    }
                }
                finally
                {
                    _curTransSem.Release();
                }
            }
        }

        /// <summary>
        /// Sends a request that gets no reply directly, bypassing the queue and the idle permit. It
        /// is refused with IOException while a queued transfer is current, and a send error is
        /// stored on the transfer instead of being thrown.
        /// </summary>
        public async Task SendAsync(IucCtrlTransferHandle trans)
        {
            ucCtrlTransfer transfer = trans as ucCtrlTransfer;
            await _curTransSem.WaitAsync();
            try
            {
                if (this._curTransfer == null)
                {
                    transfer.Start();
                    try
                    {
                        await SendRequest(transfer.Request, transfer.Token);
                        transfer.SetResult(null);
                    }
                    catch (Exception e)
                    {
                        transfer.SetException(e);
                    }
                }
                else
                {
                    throw new IOException("Unable to send non answered transfer if there is an active request");
                }
            }
            finally
            {
                _curTransSem.Release();
            }
        }

        /// <summary>
        /// Sends the event only while trans is still the current transfer, otherwise it is skipped;
        /// the write is cancelled by shutdown or by that transfer's token.
        /// </summary>
        public async Task SendEventAsync(IucCtrlTransferHandle trans, Event e)
        {
            await this._curTransSem.WaitAsync();
            try
            {
                if (trans == this._curTransfer)
                {
                    var req = this._proto.GetEventRequest(e);
                    await this.SendRequest(req);
                }
            }
            finally
            {
                this._curTransSem.Release();
            }
        }

        /// <summary>
        /// Same check, but the write is cancelled by the caller's token or by shutdown instead of
        /// the transfer's token.
        /// </summary>
        public async Task SendEventAsync(IucCtrlTransferHandle trans, Event e, CancellationToken token)
        {
            await this._curTransSem.WaitAsync();
            try
            {
                if (trans == this._curTransfer)
                {
                    var req = this._proto.GetEventRequest(e);
                    await this.SendRequest(req, token);
                }
            }
            finally
            {
                this._curTransSem.Release();
            }
        }

        /// <summary>
        /// The call starts running before cancellation is scheduled, so the timeout covers waiting
        /// for the lock and the write; e.g. 500 cancels whatever is still pending about 500 ms
        /// after CancelAfter is reached.
        /// </summary>
        public async Task SendEventAsync(IucCtrlTransferHandle trans, Event e, uint timeout_ms)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            var task = this.SendEventAsync(trans, e, cts.Token);
            cts.CancelAfter((int)timeout_ms);
            await task;
        }
    }    
}
