using SEE;

using System;
using System.IO;
using System.Threading.Tasks;

using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    /// <summary>
    /// A request/response round trip; dispose it after use.
    /// </summary>
    public interface IucCtrlTransfer : IDisposable
    {
        Task<IResponse> GetResponseAsync();

        Task SendAsync();
        Task ExecAsync();

        Task<SysAnswer> GetAnswerAsync();

        Task<BinaryReader> GetAnswerDataAsync();
        /// <summary>
        /// The OrDefault variant returns default(T) where GetAnswerAsync would fail.
        /// </summary>
        Task<T> GetAnswerAsync<T>(Func<BinaryReader, T> func);
        Task<T> GetAnswerOrDefaultAsync<T>(Func<BinaryReader, T> func);

        /// <exception cref="System.OperationCanceledException">Thrown, when token is invocated.</exception>
        /// <exception cref="System.TimeoutException">Thrown, when task times out.</exception>
        /// <exception cref="ErrorMessage"/>
        Task<Error> GetErrorAsync();

        /// <exception cref="System.OperationCanceledException">Thrown, when token is invocated.</exception>
        /// <exception cref="System.TimeoutException">Thrown, when task times out.</exception>
        /// <exception cref="ErrorMessage"/>
        Task<Error> GetErrorAsync(Action<BinaryReader> action);

        /// <exception cref="ErrorMessage"/>
        void SetOnError(Func<Error, bool> action);
        /// <summary>
        /// Makes an error answer lead to a retry of the request.
        /// </summary>
        void SetOnErrorRetry();
    }
}
