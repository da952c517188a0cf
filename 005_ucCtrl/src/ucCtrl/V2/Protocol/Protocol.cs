/*
 * Defines a four-byte V2 command word with its conversions and matching rules, a V2 data transfer
 * that reacts to transfer events, and extension methods that build requests from transfer events.
 * A data transfer waits for a DataStartEvent that answers its request's command. It then builds
 * plain or secured sender and receiver streams and completes its start task with them. When its
 * send stream ends it reports a DataEndEvent, and a timeout is reported as a DataTimeoutEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SEE;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.V2.Protocol
{
    /// <summary>
    /// Stores Cmd at index 0, Sub at 1 and two parameter bytes at 2 and 3; Size is fixed at 4.
    /// </summary>
    public class ucCtrlCmdV2 : IucCtrlCmd
    {
        private byte[] data;

        public byte[] Data => data;

        public uint Size => 4;

        public byte Cmd => data[0];

        public byte Sub => data[1];

        /// <summary>
        /// Skip and ToArray build a new array on each call, so changing the result leaves the
        /// command untouched.
        /// </summary>
        public byte[] Params => data.Skip(2).ToArray();

        public static implicit operator ucCtrlCmdV2(uint data)
        {
            return new ucCtrlCmdV2(data);
        }

        public static implicit operator ucCtrlCmdV2(byte[] cmd)
        {
            return new ucCtrlCmdV2(cmd);
        }

        public ucCtrlCmdV2(byte cmd, byte? sub, byte[] @params)
        {
            data = new byte[4];

            data[0] = cmd;
            data[1] = sub ?? 0;
            if (@params == null)
            {
                data[2] = 0;
                data[3] = 0;
            }
            else
            {
                data[2] = @params[0];
                data[3] = @params[1];
            }
        }

        /// <summary>
        /// BitConverter splits the value in platform byte order, and Param() reads it back the same
        /// way, so a value such as 0x1234 round-trips.
        /// </summary>
        public ucCtrlCmdV2(byte cmd, byte sub, ushort data) : this(cmd, sub, BitConverter.GetBytes(data))
        {
        }

        public ucCtrlCmdV2(byte cmd, byte sub) : this(cmd, sub, null)
        {
        }

        public ucCtrlCmdV2(byte cmd) : this(cmd, 0)
        {
        }

        /// <summary>
        /// Arguments are evaluated left to right, so the reader yields cmd, then sub, then two
        /// parameter bytes; if fewer than two parameter bytes remain, indexing in the main
        /// constructor throws.
        /// </summary>
        public ucCtrlCmdV2(BinaryReader reader) : this(reader.ReadByte(), reader.ReadByte(), reader.ReadBytes(2)) { }

        public ucCtrlCmdV2(MemoryStream stream) : this(new BinaryReader(stream)) { }

        /// <summary>
        /// data[0] becomes Sub and the next two bytes become the parameters, so data needs at least
        /// three bytes.
        /// </summary>
        public ucCtrlCmdV2(byte cmd, byte[] data) : this(cmd, data[0], data.Skip(1).ToArray())
        {
        }

        /// <summary>
        /// Needs at least four bytes; any bytes after the fourth are ignored.
        /// </summary>
        public ucCtrlCmdV2(byte[] data) : this(data[0], data[1], data.Skip(2).ToArray())
        {
        }

        /// <summary>
        /// On a little-endian machine, 0x02e0 gives the bytes e0 02 00 00, so Cmd is 0xe0 and Sub
        /// is 0x02.
        /// </summary>
        public ucCtrlCmdV2(uint data) : this(BitConverter.GetBytes(data))
        {
        }

        /// <summary>
        /// Replaces the whole buffer with whatever the reader returns, instead of filling the
        /// existing four bytes.
        /// </summary>
        public void ParseFrom(BinaryReader reader)
        {
            data = reader.ReadBytes(4);
        }

        public void CopyTo(BinaryWriter writer)
        {
            writer.Write(data);
        }

        /// <summary>
        /// Matches on Cmd and Sub only, ignoring the parameter bytes; a command of any other
        /// IucCtrlCmd type never matches.
        /// </summary>
        public bool IsAnswer(IucCtrlCmd req)  
        {
            if (req is ucCtrlCmdV2 rcmd)
            {
                if (Cmd == rcmd.Cmd && Sub == rcmd.Sub)  
                    return true;
            }
           
            return false;
        }

        public bool IsSame(IucCtrlCmd req)  
        {
            return IsAnswer(req);

        }

        /// <summary>
        /// Error and event checks look only at the command byte, so Sub and the parameters don't
        /// affect them.
        /// </summary>
        public bool IsError()
        {
            
            return 0xf0 == Cmd;
        }

        public bool IsEvent()
        {
            return 0xe0 == Cmd;
        }

        public ushort Param()
        {
            return BitConverter.ToUInt16(data, 2);
        }

        /// <summary>
        /// Reassembles all four bytes in platform byte order, the inverse of the uint constructor.
        /// </summary>
        public uint CmdUI32()
        {
            return BitConverter.ToUInt32(data, 0);
        }
    }

  
    internal class ucCtrlDataTransferV2 : ucCtrlDataTransfer
    {

        public ucCtrlDataTransferV2(IucCtrlSecureTransferHandler handler, ucCtrlRequest request, Stream stream, ICarrierBulkChannel dataCh, bool Read) : base(handler, request, stream, dataCh, Read) { }

        public ucCtrlDataTransferV2(IucCtrlSecureTransferHandler handler, ucCtrlRequest request, CancellationToken token, Stream stream, ICarrierBulkChannel dataCh, bool Read) : base(handler, request, token, stream, dataCh, Read) { }

        public ucCtrlDataTransferV2(IucCtrlSecureTransferHandler handler, ucCtrlRequest request, CancellationToken token, Stream streamIn, Stream streamOut, ICarrierBulkChannel dataCh) : base(handler, request, token, streamIn, streamOut, dataCh) { }
        public ucCtrlDataTransferV2(IucCtrlSecureTransferHandler handler, ucCtrlRequest request, Stream streamIn, Stream streamOut, ICarrierBulkChannel dataCh) : base(handler, request, streamIn, streamOut, dataCh) { }

        public override bool HandleEvent(Event ev)
        {
            if (ev is DataStartEvent sev)
            {
                if (sev.Cmd.IsAnswer(Request.Cmd))
                {
                    // Only the first matching start event completes the task; later duplicates
                    // fall through and return false, leaving the event for other handlers.
                    if (!_startTransferTaskCompletionSource.Task.IsCompleted)
                    {
                        ucCtrlDataStream send = null;
                        ucCtrlDataStream recvd = null;
                        // A secured start wraps the raw stream through the handler with the
                        // event's SecureObject, and the raw stream is also kept alongside the
                        // wrapper.
                        if (sev.IsSecured)
                        {
                            var handler = _handler as IucCtrlSecureTransferHandler;
                            if (_send)
                                send = new ucCtrlDataSecureSenderStream(
                                    handler.SecureStream(_sendStream, sev.SecureObject,
                                        SecureTransferMode.Send), MaxPacketLen, _sendStream);

                            if (_receive)
                                recvd = new ucCtrlDataSecureReceiverStream(
                                    handler.SecureStream(_receiveStream, sev.SecureObject, SecureTransferMode.Receive),
                                    MaxPacketLen, _receiveStream);
                        }
                        else
                        {
                            if (_send)
                                send = new ucCtrlDataSenderStream(_sendStream, MaxPacketLen);

                            if (_receive)
                                recvd = new ucCtrlDataReceiverStream(_receiveStream, MaxPacketLen);
                        }

                        // An unused direction leaves its stream null, so a send-only transfer
                        // completes with (send, null).
                        _startTransferTaskCompletionSource.SetResult(
                            new Tuple<ucCtrlDataStream, ucCtrlDataStream>(send, recvd));
                        return true;
                    }
                }
            }

            return false;
        }

        public override async Task HandleExceptionAsync(Exception e)
        {
           // A timeout is reported to the handler as a DataTimeoutEvent instead of going to base
           // handling; any other exception goes to the base class.
           if(e is TimeoutException)
                await _handler.SendEventAsync(this, new DataTimeoutEvent(),500);
           else
               await base.HandleExceptionAsync(e);
        }

        protected override async Task HandleEOSAsync(ucCtrlDataStream stream, bool receive)
        {
            await base.HandleEOSAsync(stream, receive);
            // Only the sending side reports the end, passing the request's command and the length
            // the stream reports.
            if (!receive)
            {
                await _handler.SendEventAsync(this,
                    new DataEndEvent(Request.Cmd, stream.GetLength()));
            }
        }
    }

    /// <summary>
    /// Each method builds an event request whose command byte is 0xe0 and whose Sub tells the event
    /// kind.
    /// </summary>
    internal static class EventRequestFactory
    {
        public static ucCtrlRequest GetRequest(this InProgresEvent ev)
        {
            var req = new ucCtrlRequest(new ucCtrlCmdV2(0x02e0));
            // The event's own command word follows the request's command, so the receiver can tell
            // which transfer it concerns.
            ev.Cmd.CopyTo(req); 
            return req;
        }

        public static ucCtrlRequest GetRequest(this DataEndEvent ev)
        {
            // 0x05e0 gives Sub 0x05; the payload is the event's command followed by TargetLength.
            var req = new ucCtrlRequest(new ucCtrlCmdV2(0x05e0));
            ev.Cmd.CopyTo(req);
            req.Write(ev.TargetLength);
            return req;
        }

        public static ucCtrlRequest GetRequest(this DataTimeoutEvent ev)
        {
            // 0x0ae0 gives Sub 0x0a, and the request carries no payload beyond its command word.
            var req = new ucCtrlRequest(new ucCtrlCmdV2(0x0ae0));
            return req;
        }
      
    }
}
