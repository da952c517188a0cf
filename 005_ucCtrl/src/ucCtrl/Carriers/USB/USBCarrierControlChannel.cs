using System.IO;
using System.Threading;
using System.Threading.Tasks;
using USBIO;
using ucCtrl.ucCtrl.Protocol;
namespace ucCtrl.ucCtrl.Carriers.USB
{
    partial class USBCarrierControlChannel : ICarrierControlChannel
    {
        /// <summary>Control Pipe used to receive the Request, and to send additional data</summary>
        protected readonly ControlPipe _pipe;


        /// <summary>
        /// Constructor, use an pipe to receive the Bulk Request, and, 
        /// use the second pipe to send additional data
        /// </summary>
        public USBCarrierControlChannel(ControlPipe pipe)
        {
            this._pipe = pipe;
        }

        #region ICarrierChannelBase Properties

        /// <summary>
        /// Reads and sets the single control pipe; unlike the bulk channel there is no second pipe
        /// to keep in step.
        /// </summary>
        public uint Timeout { get { return _pipe.Timeout; } set { _pipe.Timeout = value; } }

        /// <summary>
        /// maximum packet size read out of the 
        /// </summary>
        public uint MaxPacketLen => _pipe.MaximumPacketSize;

        /// <summary>
        /// Packet size of the chanel 1 and chanel 2
        /// </summary>
        public uint PacketLen => _pipe.MaximumPacketSize;

        /// <summary>
        /// Open as long as the control pipe is open.
        /// </summary>
        public bool IsOpen => _pipe.IsOpen;

        #endregion

        #region ICarrierControlChannel Intefance Functions

        /// <summary>
        /// Read request
        /// </summary>
        public Task<MemoryStream> RequestRead(IucCtrlCmd cmd, int sizeRead)
        {
            // Uses the first two entries of cmd.Data, so Data must hold at least two. The third
            // argument is always 0. sizeRead is cast to 16 bits, so values above 65535 wrap
            // around.
            return _pipe.InterfaceRequestInAsync(cmd.Data[0], (ushort)cmd.Data[1], 0, (ushort)sizeRead);
        }
        /// <summary>
        /// Same as RequestRead above, but the request can be cancelled through the token.
        /// </summary>
        public Task<MemoryStream> RequestRead(IucCtrlCmd cmd, int sizeRead, CancellationToken token)
        {
            return _pipe.InterfaceRequestInAsync(cmd.Data[0], (ushort)cmd.Data[1], 0, (ushort)sizeRead, token);
        }

        /// <summary>
        /// Write request
        /// </summary>
        public Task<MemoryStream> Request(IucCtrlCmd cmd)
        {
            // Same mapping of cmd.Data as RequestRead, with 0 for both trailing arguments.
            return _pipe.InterfaceRequestOutAsync(cmd.Data[0], (ushort)cmd.Data[1], 0, 0);

        }
        /// <summary>
        /// Same as Request above, but the request can be cancelled through the token.
        /// </summary>
        public Task<MemoryStream> Request(IucCtrlCmd cmd, CancellationToken token)
        {
            return _pipe.InterfaceRequestOutAsync(cmd.Data[0], (ushort)cmd.Data[1], 0, 0, token);

        }


        #endregion

    }
}
