/*
 * Declares the contract for talking to a ucCtrl peer, with most operations offered twice: once for
 * a prepared ucCtrlRequest and once for an IucCtrlCmd. Transfer and DataTransfer return transfer
 * objects, optionally bounded by a CancellationToken and a retry count. The async members instead
 * yield a SysAnswer, a value built by a caller-supplied delegate, an IResponse or an Error. Each
 * optional IAction parameter defaults to null when omitted.
 */
using SEE;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    public interface IucCtrlTransferProvider
    {
        /// <summary>
        /// retryCount is unsigned, so a negative count cannot be passed. Overloads without it or a
        /// token leave those choices to the implementation.
        /// </summary>
        IucCtrlTransfer Transfer(ucCtrlRequest request);
        IucCtrlTransfer Transfer(ucCtrlRequest request, uint retryCount);
        IucCtrlTransfer Transfer(ucCtrlRequest request, CancellationToken token);
        IucCtrlTransfer Transfer(ucCtrlRequest request, CancellationToken token, uint retryCount);

        IucCtrlTransfer Transfer(IucCtrlCmd cmd);
        IucCtrlTransfer Transfer(IucCtrlCmd cmd, uint retryCount);
        IucCtrlTransfer Transfer(IucCtrlCmd cmd, CancellationToken token);
        IucCtrlTransfer Transfer(IucCtrlCmd cmd, CancellationToken token, uint retryCount);

        /// <summary>
        /// The bool selects the direction for the single stream; it is named receive in the request
        /// overloads and Read in the command overloads.
        /// </summary>
        IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream, bool receive);
        IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream stream, bool receive, uint retryCount);
        IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, CancellationToken token, Stream stream, bool receive);
        IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, CancellationToken token, Stream stream, bool receive, uint retryCount);

        IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, Stream stream, bool Read);
        IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, Stream stream, bool Read, uint retryCount);
        IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, CancellationToken token, Stream stream, bool Read);
        IucCtrlDataTransfer DataTransfer(IucCtrlCmd cmd, CancellationToken token, Stream stream, bool Read, uint retryCount);

        /// <summary>
        /// Only this overload takes two streams, streamSend and streamReceive, and it has no
        /// IucCtrlCmd, token or retry variant.
        /// </summary>
        IucCtrlDataTransfer DataTransfer(ucCtrlRequest request, Stream streamSend, Stream streamReceive);

        Task<SysAnswer> DataSendAsync(IucCtrlCmd cmd, Stream stream, IAction action = default);
        Task<SysAnswer> DataSendAsync(ucCtrlRequest request, Stream stream, IAction action = default);

        /// <summary>
        /// Instead of a stream, wrAction writes the payload through a BinaryWriter.
        /// </summary>
        Task<SysAnswer> DataSendAsync(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, IAction action = default);
        Task<SysAnswer> DataSendAsync(ucCtrlRequest request, Action<BinaryWriter> wrAction, IAction action = default);

        Task<SysAnswer> DataReceiveAsync(IucCtrlCmd cmd, Stream stream, IAction action = default);
        Task<SysAnswer> DataReceiveAsync(ucCtrlRequest request, Stream stream, IAction action = default);

        /// <summary>
        /// func receives both the SysAnswer and a BinaryReader, and the task yields whatever func
        /// returns, so the caller parses the reply itself.
        /// </summary>
        Task<T> DataReceiveAsync<T>(IucCtrlCmd cmd, Func<SysAnswer, BinaryReader, T> func, IAction action = default);
        Task<T> DataReceiveAsync<T>(ucCtrlRequest request, Func<SysAnswer, BinaryReader, T> func, IAction action = default);

        Task<SysAnswer> DataIOAsync(IucCtrlCmd cmd, Stream streamSend, Stream streamReceive, IAction action = default);
        Task<SysAnswer> DataIOAsync(ucCtrlRequest request, Stream streamSend, Stream streamReceive, IAction action = default);

        /// <summary>
        /// These overloads pair a BinaryWriter or a raw Stream for the outgoing data with a
        /// BinaryReader or a Stream for the reply, returning either func's value or nothing. The
        /// Action&lt;Stream&gt; form and the Stream-reading forms exist only for IucCtrlCmd.
        /// </summary>
        Task<T> DataIOAsync<T>(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, Func<SysAnswer, BinaryReader, T> func, IAction action = default);
        Task<T> DataIOAsync<T>(IucCtrlCmd cmd, Action<Stream> wrAction, Func<SysAnswer, Stream, T> func, IAction action = default);
        Task<T> DataIOAsync<T>(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, Func<SysAnswer, Stream, T> func, IAction action = default);
        Task DataIOAsync(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, Action<SysAnswer, Stream> rdAction, IAction action = default);
        Task DataIOAsync(IucCtrlCmd cmd, Action<BinaryWriter> wrAction, Action<SysAnswer, BinaryReader> rdAction, IAction action = default);
        Task<T> DataIOAsync<T>(ucCtrlRequest request, Action<BinaryWriter> wrAction, Func<SysAnswer, BinaryReader, T> func, IAction action = default);


        Task<IResponse> GetResponseAsync(ucCtrlRequest request);
        Task<IResponse> GetResponseAsync(IucCtrlCmd cmd);

        /// <summary>
        /// ExecAsync yields no value, only completion or failure of the task.
        /// </summary>
        Task ExecAsync(ucCtrlRequest request);
        Task ExecAsync(IucCtrlCmd cmd);

        Task<SysAnswer> GetAnswerAsync(ucCtrlRequest request);
        Task<SysAnswer> GetAnswerAsync(IucCtrlCmd cmd);

        /// <summary>
        /// The task yields a BinaryReader over the answer rather than a parsed value.
        /// </summary>
        Task<BinaryReader> GetAnswerDataAsync(ucCtrlRequest request);
        Task<BinaryReader> GetAnswerDataAsync(IucCtrlCmd cmd);

        Task<T> GetAnswerAsync<T>(ucCtrlRequest request, Func<BinaryReader, T> func);
        Task<T> GetAnswerAsync<T>(IucCtrlCmd cmd, Func<BinaryReader, T> func);
        /// <summary>
        /// These overloads share the parameter lists of GetAnswerAsync&lt;T&gt;; only the method
        /// name tells them apart.
        /// </summary>
        Task<T> GetAnswerOrDefaultAsync<T>(ucCtrlRequest request, Func<BinaryReader, T> func);
        Task<T> GetAnswerOrDefaultAsync<T>(IucCtrlCmd cmd, Func<BinaryReader, T> func);

        Task<Error> GetErrorAsync(ucCtrlRequest request);
        Task<Error> GetErrorAsync(IucCtrlCmd cmd);
        Task<Error> GetErrorAsync(ucCtrlRequest request, Action<BinaryReader> action);
        Task<Error> GetErrorAsync(IucCtrlCmd cmd, Action<BinaryReader> action);
    }
}
