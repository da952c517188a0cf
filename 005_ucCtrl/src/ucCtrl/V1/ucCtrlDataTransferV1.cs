/*
 * V1 data transfer that wraps the caller's stream in a packet-counting sender or receiver stream.
 * It hands that stream out through the start task once the device reports the request as in
 * progress, or at once when SkipStart is set. After end-of-stream on a receive whose last received
 * transfer was empty, it waits for one more packet and requires it to be empty as well.
 * CheckTransferSize compares the length in the answer with the stream's length, except for sends
 * whose answer carries no data.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SEE.Extensions;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.V1
{
    namespace Protocol
    {
        public class ucCtrlDataTransferV1 : ucCtrlDataTransfer
        {
            public ucCtrlDataTransferV1(IucCtrlTransferHandler handler, ucCtrlRequest request, Stream stream, ucCtrl.Carriers.ICarrierBulkChannel dataCh, bool receive)
                : base(handler, request, stream, dataCh, receive)
            { }
            public ucCtrlDataTransferV1(IucCtrlTransferHandler handler, ucCtrlRequest request, CancellationToken token, Stream stream, ucCtrl.Carriers.ICarrierBulkChannel dataCh, bool receive)
                : base(handler, request, stream, dataCh, receive)
            { }

            /// <summary>
            /// When true, Start completes the start task itself instead of waiting for an
            /// InProgresEvent.
            /// </summary>
            public bool SkipStart { get; set; }

            public override void Start()
            {
                base.Start();

                // skip start when SkipStart is set
                if (SkipStart)
                {
                    // CompleteStart checks IsCompleted, so an in-progress event arriving after
                    // this has no further effect.
                    CompleteStart();
                }
            }
            protected override async Task HandleEOSAsync(ucCtrlDataStream stream, bool receive)
            {
                await base.HandleEOSAsync(stream, receive);

                // v1 expecting another packet: ZLP
                if (receive && szLastReceiveTransfer == 0)
                {
                    try
                    {
                        // A cancelled wait for this extra packet is swallowed and not reported as
                        // an error. A packet that has content raises a RequestException.
                        MemoryStream ms = await _dataCh.ReceiveAsync();

                        if (ms.Length != 0)
                        {
                            throw new RequestException("This has to be a second zlp");
                        }
                    }
                    catch (TaskCanceledException) { }
                }
            }
            /// <summary>
            /// A send whose answer has no data passes without a check. Otherwise the answer's first
            /// uint32 is compared with the receiver stream (Item2) when receiving, or the sender
            /// stream (Item1) when sending, matching the tuple slots that GetStream fills.
            /// </summary>
            protected override bool CheckTransferSize(Tuple<ucCtrlDataStream, ucCtrlDataStream> streams, SysAnswer answer)
            {
                if (!_receive && answer.Reader.szData() == 0)
                {
                    return true;
                }

                return (_receive ? streams.Item2 : streams.Item1).VerifyTargetLength(answer.Reader.ReadUInt32());
            }

            /// <summary>
            /// Only one tuple slot is filled: Item1 when sending, Item2 when receiving. The other
            /// slot is null.
            /// </summary>
            private Tuple<ucCtrlDataStream, ucCtrlDataStream> GetStream()
            {
                if (_receive)
                {
                    return Tuple.Create<ucCtrlDataStream, ucCtrlDataStream>(null, new ucCtrlDataReceiverStream(_receiveStream, MaxPacketLen));
                }
                else
                {
                    return Tuple.Create<ucCtrlDataStream, ucCtrlDataStream>(new ucCtrlDataSenderStream(_sendStream, MaxPacketLen), null);
                }
            }
            private void CompleteStart()
            {
                // This guard keeps SetResult from throwing when SkipStart and an event, or two
                // events, both try to complete the start.
                if (!_startTransferTaskCompletionSource.Task.IsCompleted)
                {
                    _startTransferTaskCompletionSource.SetResult(GetStream());
                }
            }

            public override bool HandleEvent(Event ev)
            {
                // Only an InProgresEvent for the same command as this request starts the transfer.
                // Returning true marks the event as handled.
                if (ev is InProgresEvent && (ev as InProgresEvent).Cmd.IsSame(Request.Cmd))
                {
                    CompleteStart();
                    return true;
                }
                return false;
            }
        }
    }
}
