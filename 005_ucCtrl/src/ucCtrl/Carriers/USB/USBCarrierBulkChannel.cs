using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using USBIO;
namespace ucCtrl.ucCtrl.Carriers.USB
{
    class USBCarrierBulkChannel : ICarrierBulkChannel
    {
        /// <summary>Base writing and reading pipes</summary>
        protected readonly USBIO.Pipe _PipeWrite;
        protected readonly USBIO.Pipe _PipeRead;
        private readonly uint _MaxPacketLen;

        /// <summary>
        /// Constructor, use an pipe to receive the Bulk Request, and,
        /// use the second pipe to send additional data
        /// </summary>
        public USBCarrierBulkChannel(USBIO.Pipe oPipeWrite, USBIO.Pipe oPipeRead, uint MaxPacketLen = 0)
        {
            this._PipeWrite = oPipeWrite;
            this._PipeRead = oPipeRead;
            // Zero means one pipe packet. Any other value must be a whole multiple of the write
            // pipe packet size, e.g. 512 with 64 byte packets passes, 96 with 64 byte packets
            // throws.
            if (MaxPacketLen == 0)
                _MaxPacketLen = _PipeWrite.MaximumPacketSize;
            else
            {
                _MaxPacketLen = MaxPacketLen;
                if (_MaxPacketLen % _PipeWrite.MaximumPacketSize != 0)
                    throw new CarrierSetupException("Max Packet size has to be a multiple of the package length of a pipe");
            }
        }

        #region ICarrierChannelBase Properties

        public uint Timeout
        {
            // The getter reads only the read pipe; the setter keeps both pipes in step.
            get => _PipeRead.Timeout;
            set { _PipeRead.Timeout = value; _PipeWrite.Timeout = value; }
        }

        /// <summary>
        /// Size of each receive buffer, so one read can take several pipe packets.
        /// </summary>
        public uint MaxPacketLen => _MaxPacketLen;

        /// <summary>
        /// Packet size of the chanel 1 and chanel 2
        /// </summary>
        public uint PacketLen => _PipeWrite.MaximumPacketSize;

        /// <summary>
        /// The channel counts as open only while both pipes are open.
        /// </summary>
        public bool IsOpen => (_PipeRead.IsOpen && _PipeWrite.IsOpen);

        #endregion

        #region ICarrierBulkChannel Intefance Functions

        /// <summary>
        /// Receive a message from the remote slave
        /// </summary>
        /// <returns>Memory stream, the stream should be disposed, after the data was interpreted</returns>
        /// <exception cref="OperationCanceledException">Operation was canceled, due to IO disconnect</exception>
        public virtual async Task<MemoryStream> ReceiveAsync()
        {
            // A fresh buffer on every call, so returned streams never share memory.
            byte[] oBuffer = new byte[MaxPacketLen];
            uint ulTransfert = await _PipeRead.ReadAsync(oBuffer, 0, (uint)oBuffer.Length);

            // The stream covers only the bytes actually transferred and is read-only;
            // publiclyVisible lets readers call GetBuffer on it.
            return new MemoryStream(oBuffer, 0, (int)ulTransfert, writable: false, publiclyVisible: true);
        }


        /// <summary>
        /// Receive a message from the remote slave, use cancellation Token
        /// </summary>
        /// <param name="Token">Cancellation Token</param>
        /// <returns>Memory stream, the stream should be disposed, after the data was interpreted</returns>
        /// <exception cref="OperationCanceledException">Operation was canceled, due to IO disconnect</exception>
        public virtual async Task<MemoryStream> ReceiveAsync(CancellationToken Token)
        {
            byte[] oBuffer = new byte[MaxPacketLen];
            uint transfer = await _PipeRead.ReadAsync(oBuffer, 0, (uint)oBuffer.Length, Token);

            return new MemoryStream(oBuffer, 0, (int)transfer, writable: false, publiclyVisible: true);
        }

        /// <summary>
        /// Send a message to the remote slave
        /// </summary>
        /// <param name="stream">Data to send, if null the call will result in sending a zero length packet </param>
        /// <exception cref="OperationCanceledException">Operation was canceled, due to IO disconnect</exception>
        public virtual Task SendAsync(MemoryStream stream)
        {
            // GetBuffer returns the whole underlying array, which can be longer than the content,
            // so Length bounds what is sent. The stream must expose its buffer, otherwise
            // GetBuffer throws UnauthorizedAccessException.
            return _PipeWrite.WriteAsync(stream?.GetBuffer() ?? new byte[0], 0, (uint)(stream?.Length ?? 0));
        }


        /// <summary>
        /// Send a message to the remote slave, use cancellation Token
        /// </summary>
        /// <param name="stream">Data to send, if null the call will result in sending a zero length packet </param>
        /// <param name="Token">Cancellation token</param>
        /// <exception cref="OperationCanceledException">Operation was canceled, due to IO disconnect</exception>
        public virtual Task SendAsync(MemoryStream stream, CancellationToken Token)
        {
            // Same as SendAsync above, but the write can be cancelled through the token.
            return _PipeWrite.WriteAsync(stream?.GetBuffer() ?? new byte[0], 0, (uint)(stream?.Length ?? 0), Token);
        }


        #endregion

    }
}
