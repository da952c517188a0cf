/*
 * Packet-oriented streams that wrap another stream and detect the end of the data from the size of
 * each packet. Any Read or Write whose count differs from the maximum packet length marks the
 * stream finished, and any later call throws. The base class refuses seeking, reading and writing.
 * The receiver subclass enables Write and the sender enables Read, and each passes the data
 * through to the wrapped stream after the packet check. GetLength and VerifyTargetLength expose
 * the uint length so it can be compared with a size reported by the other side.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ucCtrl.ucCtrl.Protocol
{
    public abstract class ucCtrlDataStream : Stream
    {
        protected Stream _stream;
        protected uint _maxPacketLen;

        /// <summary>
        /// Set once a short packet passes through processBlockLen and never reset, so each instance
        /// covers exactly one transfer.
        /// </summary>
        protected bool _EOS;

        public override bool CanRead { get { return false; } }
        public override bool CanWrite { get { return false; } }

        public override bool CanSeek { get { return false; } }

        protected ucCtrlDataStream(Stream stream, uint maxPacketLen)
        {
            _stream = stream;
            _EOS = false;
            _maxPacketLen = maxPacketLen;
        }

        /// <summary>
        /// Position is read from the wrapped stream. Setting it throws because the stream cannot
        /// seek.
        /// </summary>
        public override long Position
        {
            get
            {
                return _stream.Position;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        protected virtual uint _length
        {
            get { return (uint)_stream.Length; }
        }
        public uint GetLength()
        {
            return _length;
        }
        /// <summary>
        /// Example: with _maxPacketLen 64, counts of 64, 64 and 10 all pass, the 10 sets _EOS, and
        /// a fourth call throws. A count of 0 also differs from 64 and ends the stream. For the
        /// sender the count is the requested buffer size, not the number of bytes actually read.
        /// </summary>
        protected virtual void processBlockLen(int count)
        {
            if (_EOS)
            {
                throw new System.Exception("Stream already finished");
            }

            // if the block is not filled up,
            // it is an eos
            if (count != _maxPacketLen)
            {
                _EOS = true;
            }
        }
        public virtual bool VerifyTargetLength(uint targetLength)
        {
            return _length == targetLength;
        }
        public override long Length { get { return _length; } }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
        public override void Flush()
        {
            _stream.Flush();
        }

        /// <summary>
        /// By default the end of the stream is handled by FlushAsync, which runs Flush, so the
        /// secure subclasses' final-block flush also happens here.
        /// </summary>
        public virtual Task HandleEOSAsync()
        {
            return FlushAsync();
        }
    }

    class ucCtrlDataReceiverStream : ucCtrlDataStream
    {
        public override bool CanWrite { get { return true; } }

        public ucCtrlDataReceiverStream(Stream destination, uint maxPacketLen) : base(destination, maxPacketLen) { }

        public override void Write(byte[] buffer, int offset, int count)
        {
            processBlockLen(count);
            _stream.Write(buffer, offset, count);
        }
    }

    class ucCtrlDataSenderStream : ucCtrlDataStream
    {
        public override bool CanRead { get { return true; } }
        public ucCtrlDataSenderStream(Stream source, uint maxPacketLen) : base(source, maxPacketLen) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            processBlockLen(count);
            return _stream.Read(buffer, offset, count);
        }

    }
}
