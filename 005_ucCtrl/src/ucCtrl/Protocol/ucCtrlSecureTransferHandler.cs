using System;
using System.IO;
using System.Security.Cryptography;
using ucCtrl.ucCtrl.Carriers;

namespace ucCtrl.ucCtrl.Protocol
{
    /// <summary>
    /// Wraps transfer streams in AES-CFB using the session key that has been set. Until a key is
    /// set, SecureStream throws.
    /// </summary>
    class ucCtrlSecureTransferHandler : ucCtrlTransferHandler, IucCtrlSecureTransferHandler
    {
        byte[] _session_key;
        public byte[] SessionKey
        {
            get
            {
                return _session_key;
            }

            set
            {
                _session_key = value;
            }
        }

        public ucCtrlSecureTransferHandler(ucCtrlProtocol proto) : base(proto)
        {
            _session_key = null;
        }

        // our own random number generator
        internal static RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();

        /// <summary>
        /// AES in CFB mode with 128-bit blocks and 128-bit feedback. The key size follows the key,
        /// so a 16-byte key gives 128 bits, and the IV must be exactly 16 bytes.
        /// </summary>
        internal RijndaelManaged GetRijndael(byte[] key, byte[] iv = null, PaddingMode paddingMode = PaddingMode.PKCS7)
        {
            // using AES algo with 128 bit blocksize and 128 bit feedback size
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.BlockSize = 128;
            rijndael.KeySize = key.Length * 8;
            rijndael.Key = key;
            rijndael.Mode = CipherMode.CFB;
            rijndael.FeedbackSize = 128;
            rijndael.Padding = paddingMode;

            // IV
            //	we can use the transfers iv 
            //	all we transfer are already "encrypted" (but not verified)
            //	but that's fine - only the intented reader will be able to decrypt it
            if (iv == null)
            {
                // if no iv is provided: generate on
                rijndael.GenerateIV();
            }
            else
            {
                // else: use the provided for this transfer
                if (iv.Length != 16)
                    throw new Exception("Invalid IV length");
                rijndael.IV = iv;
            }

            return rijndael;
        }

        internal CryptoStream EncryptStream(Stream baseStream, CryptoStreamMode mode, byte[] key, byte[] iv = null)
        {
            return EncryptStream(baseStream, mode, GetRijndael(key, iv));
        }

        internal CryptoStream EncryptStream(Stream baseStream, CryptoStreamMode mode, RijndaelManaged rijndael)
        {
            // create CryptoStream Transform
            ICryptoTransform cryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);
            return new CryptoStream(baseStream, cryptor, mode);
        }

        internal CryptoStream DecryptStream(Stream baseStream, CryptoStreamMode mode, byte[] key, byte[] iv = null)
        {
            return DecryptStream(baseStream, mode, GetRijndael(key, iv));
        }

        internal CryptoStream DecryptStream(Stream baseStream, CryptoStreamMode mode, RijndaelManaged rijndael)
        {
            // create CryptoStream Transform
            ICryptoTransform cryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);
            return new CryptoStream(baseStream, cryptor, mode);
        }

        /// <summary>
        /// Decryption wraps a writable destination, because received ciphertext is written through
        /// it. Encryption wraps a readable source, because plaintext is read out as ciphertext. The
        /// IV must be passed as a byte array.
        /// </summary>
        public CryptoStream SecureStream(Stream baseStream, object secureObject, SecureTransferMode mode)
        {
            if (_session_key == null) throw new Exception("no valid session key");

            if (secureObject is byte[])
            {
                byte[] iv = secureObject as byte[];
                if (mode == SecureTransferMode.Receive)
                {
                    // create CryptoStream Transform
                    return DecryptStream(baseStream, CryptoStreamMode.Write, _session_key, iv);
                }
                else
                {
                    // create CryptoStream Transform
                    return EncryptStream(baseStream, CryptoStreamMode.Read, _session_key, iv);
                }
            }

            throw new Exception("invalid secure object");
        }
    }
}
