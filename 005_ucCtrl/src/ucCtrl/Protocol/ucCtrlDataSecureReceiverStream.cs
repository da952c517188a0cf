/*
 * Wraps a CryptoStream in the receiver and sender packet streams so that end-of-stream tracking
 * still runs through the base classes. Length and Position come from a separate stream passed as
 * original, because a CryptoStream cannot report them. Flush completes the cipher's final block
 * before flushing further.
 */
using System.IO;
using System.Security.Cryptography;

namespace ucCtrl.ucCtrl.Protocol
{
    /// <summary>
    /// ucCtrlDataReceiverStream flushes final block
    /// no further write is possible afterwards
    /// </summary>
    class ucCtrlDataSecureReceiverStream : ucCtrlDataReceiverStream
    {
        /// <summary>
        /// Stream whose Length and Position are reported in place of the CryptoStream's.
        /// </summary>
        private Stream _original;

        /// <summary>
        /// The cast to uint wraps lengths above uint.MaxValue, and VerifyTargetLength compares
        /// against this value.
        /// </summary>
        protected override uint _length { get { return (uint)_original.Length; } }

        public ucCtrlDataSecureReceiverStream(CryptoStream destination, uint maxPacketLen, Stream original) : base(destination, maxPacketLen)
        {
            _original = original;
        }

        public override long Position
        {
            get
            {
                return _original.Position;
            }
        }
        public override void Flush()
        {
            // _stream is the CryptoStream given to the constructor, so the cast succeeds. The
            // HasFlushedFinalBlock check stops a second Flush from calling FlushFinalBlock again,
            // which CryptoStream rejects; after the final block no more data can pass.
            var cs = _stream as CryptoStream;
            if (!cs.HasFlushedFinalBlock)
                cs.FlushFinalBlock();
            base.Flush();
        }
    }

    /// <summary>
    /// ucCtrlDataSenderStream flushes final block
    /// no further read is possible afterwards
    /// </summary>
    class ucCtrlDataSecureSenderStream : ucCtrlDataSenderStream
    {
        private Stream _original;

        protected override uint _length { get { return (uint)_original.Length; } }

        public ucCtrlDataSecureSenderStream(CryptoStream source, uint maxPacketLen, Stream original) : base(source, maxPacketLen)
        {
            _original = original;
        }
        public override long Position
        {
            get
            {
                return _original.Position;
            }
        }
        public override void Flush()
        {
            // Same guard as the receiver, so a repeated Flush or HandleEOSAsync finishes the
            // cipher only once.
            var cs = _stream as CryptoStream;
            if (!cs.HasFlushedFinalBlock)
                cs.FlushFinalBlock();
            base.Flush();
        }
    }
}
