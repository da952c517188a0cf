using System;
using System.IO;
using System.Security.Cryptography;

namespace ucCtrl.ucCtrl.Protocol
{
    /// <summary>
    /// Wraps a stream in encryption or decryption according to mode.
    /// </summary>
    public interface IucCtrlSecureTransferHandler : IucCtrlTransferHandler
    {
        /// <exception cref="InvalidCastException">Throws, if secureObject is no SecureData object.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Throws, if mode is not valid.</exception>
        CryptoStream SecureStream(System.IO.Stream baseStream, Object secureObject, SecureTransferMode mode);
    }
}
