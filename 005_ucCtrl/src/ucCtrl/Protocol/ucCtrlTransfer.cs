/*
 * Provides the base request transfer, which completes a TaskCompletionSource with the response or
 * an exception, plus a small memory description value type. GetResponseAsync hands the transfer to
 * the handler through Exec; the handler passes incoming messages to HandleMessageAsync and
 * failures to HandleExceptionAsync, which set the outcome or call Retry to run Exec again while
 * RetryCount allows. Start must run before the transfer waits, because it creates the cancellation
 * sources, sets Token and starts the timeout that ExtendTimeout keeps pushing back. The typed
 * helpers all await the same task and differ only in how they read an answer or an Error.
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
    public struct ucCtrl_Mem_Info
    {
        public uint Size { get; }
        public string Name { get; }
        /// <summary>
        /// Human-readable form of Size, produced by the GetBytesReadable extension.
        /// </summary>
        public string HSize => ((long)Size).GetBytesReadable();
        public uint ID { get; }

        internal ucCtrl_Mem_Info(uint size, string name, uint id)
        {
            this.Size = size;
            this.Name = name;
            this.ID = id;
        }
    }
    public class ucCtrlTransfer : IucCtrlTransferHandle
    {
        protected readonly IucCtrlTransferHandler _handler;
        public ucCtrlRequest Request { get; }
        /// <summary>
        /// Read when a transfer is constructed with uint.MaxValue as timeout, so changing it later
        /// does not affect existing transfers.
        /// </summary>
        public static uint DefaultTimeout { get; set; } = 2000;
        protected CancellationTokenSource timeout_source;
        protected CancellationToken? cancel_token;
        protected readonly uint _timeout_ms;
        private Func<Error, Boolean> _onErrorAction;

        internal Task<IResponse> ReqTask => TCS.Task;
        private TaskCompletionSource<IResponse> TCS { get; }

        protected CancellationTokenSource __cancellationSource { get; private set; }
        public CancellationToken Token { get; private set; }
        private void Abort()
        {
        }


        private static int transCount = 0;
        public int TransNumber { get; }
        /// <summary>
        /// Number of re-executions allowed after a failure; with the default 1, the first failure
        /// runs Exec once more, and the next finds RetryCount 0 and fails.
        /// </summary>
        public uint RetryCount { get; set; } = 1;


        private ucCtrlTransfer(IucCtrlTransferHandler handler, ucCtrlRequest req)
        {
            _handler = handler;
            Request = req;
            TCS = new TaskCompletionSource<IResponse>();
            // Interlocked increment gives each transfer a distinct, increasing number even when
            // transfers are created on several threads.
            TransNumber = Interlocked.Increment(ref transCount);
        }

        public ucCtrlTransfer(IucCtrlTransferHandler handler, ucCtrlRequest req, uint timeout_ms = uint.MaxValue) : this(handler, req)
        {
            if (timeout_ms == uint.MaxValue)
                _timeout_ms = DefaultTimeout;
            else
                _timeout_ms = timeout_ms;
        }
        /// <summary>
        /// With a caller's token _timeout_ms stays 0 and no timeout source is created, so only that
        /// token cancels the transfer.
        /// </summary>
        public ucCtrlTransfer(IucCtrlTransferHandler handler, ucCtrlRequest req, CancellationToken token) : this(handler, req)
        {
            this.cancel_token = token;
        }

        public void SetOnError(Func<Error, Boolean> action)
        {
            _onErrorAction = action;
        }
        public void SetOnErrorRetry()
        {
            // Makes every Error count as retryable, so retries happen while RetryCount is nonzero.
            _onErrorAction = (Error err) => true;
        }
        protected bool OnError(Error error)
        {
            if (_onErrorAction == null) return false;
            return _onErrorAction.Invoke(error);
        }
        protected void ExtendTimeout()
        {
            SetTimeout(_timeout_ms);
        }
        /// <summary>
        /// CancelAfter restarts the timer on each call, so each ExtendTimeout gives a full new
        /// period; it does nothing before Start or when a caller's token is used.
        /// </summary>
        protected void SetTimeout(uint timeout_ms)
        {
            timeout_source?.CancelAfter((int)timeout_ms);
        }

        public virtual void Start()
        {
            if (cancel_token == null)
            {
                this.timeout_source = new CancellationTokenSource();
                // The linked source lets Cancel stop this transfer without cancelling the caller's
                // token.
                __cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(timeout_source.Token);
            }
            else
                __cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(cancel_token.Value);

            Token = __cancellationSource.Token;
            ExtendTimeout();
        }

        protected bool IsRetry => RetryCount != 0;
        protected void Retry()
        {
            if (IsRetry)
            {
                RetryCount--;
                try
                {
                    _handler.Exec(this);
                }
                catch (Exception e)
                {
                    this.SetException(e);
                }
            }
            else
            {
                SetException(new ProtocolTimeoutException());
            }
        }

        /// <summary>
        /// In-progress events answering this request extend the timeout and ask for more messages;
        /// other events fail with UnknownEventException; any non-event completes the transfer with
        /// the message as its response.
        /// </summary>
        public virtual Task<bool> HandleMessageAsync(IMessage msg)
        {
            if (msg is Event)
            {
                if (msg is InProgresEvent)
                {
                    if ((msg as InProgresEvent).Cmd.IsAnswer(Request.Cmd))
                    {
                        ExtendTimeout();
                        return Task.FromResult(true);
                    }
                }
                else
                    SetException(new UnknownEventException(msg as Event));
            }
            else
                SetResult(msg as IResponse);

            return Task.FromResult(false);
        }
        public virtual Task HandleExceptionAsync(Exception e)
        {
            __cancellationSource?.Cancel();
            // Only a ProtocolTimeoutException is retried; every other exception fails the
            // transfer.
            if ((e is ProtocolTimeoutException) && IsRetry)
            {
                Retry();
            }
            else
                this.SetException(e);

            return Task.FromResult(0);
        }
        internal void SetResult(IResponse response)
        {
            // The Try forms keep the first outcome, so a later result or exception, such as one
            // from a retry racing a timeout, is ignored.
            TCS.TrySetResult(response);
        }
        internal void SetException(Exception e)
        {
            TCS.TrySetException(e);
        }


        /// <summary>
        /// Every helper below goes through here, so each invokes _handler.Exec and they all share
        /// the one completion task.
        /// </summary>
        public virtual Task<IResponse> GetResponseAsync()
        {
            _handler.Exec(this);
            return TCS.Task;
        }

        public async Task<SysAnswer> GetAnswerAsync()
        {
            var res = await GetResponseAsync();
            return SysAnswer.Get(res);
        }

        public async Task<BinaryReader> GetAnswerDataAsync()
        {
            var res = await GetResponseAsync();
            return SysAnswer.Get(res);
        }

        public async Task ExecAsync()
        {
            var res = await GetResponseAsync();

            // An Error result is turned into an exception by its Create method and thrown; an
            // answer completes silently.
            Error err = res as Error;
            if (err != null)
                throw err.Create();
        }

        public Task SendAsync()
        {
            return _handler.SendAsync(this);
        }

        public async Task<T> GetAnswerAsync<T>(Func<BinaryReader, T> func)
        {
            var res = await GetResponseAsync();
            return func(SysAnswer.Get(res));
        }
        /// <summary>
        /// Returns default(T) whenever the response is not a SysAnswer, for example an Error.
        /// </summary>
        public async Task<T> GetAnswerOrDefaultAsync<T>(Func<BinaryReader,T> func)
        {
            var res = await GetResponseAsync();
            if (res is SysAnswer ans)
                return func(ans);
            
            return default(T);
        }

        public async Task<Error> GetErrorAsync()
        {
            var res = await GetResponseAsync();

            if (res is Error err)
                return err;
            return null;
        }

        /// <summary>
        /// The action reads the answer data only when no Error came back; with an Error it is
        /// skipped and the Error returned.
        /// </summary>
        public async Task<Error> GetErrorAsync(Action<BinaryReader> action)
        {
            var res = await GetResponseAsync();

            if (res is Error err)
                return err;

            action(SysAnswer.Get(res));
            return null;

        }


        public virtual void Dispose()
        {
        }
    }




}
