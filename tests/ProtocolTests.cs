/*
 * Checks a FileCarrier device built from DeviceTests' config against ProtocolVer01: framed
 * requests get answers that the protocol parses, traces and turns into error texts. It also checks
 * that a LanCarrier opens against a bare listener.
 */
using RalleRex.Carrier;
using RalleRex.Protocol.Versions;
using ZALLELOR.IO.DataManipulation;
using ZALLELOR.IO.Frame;
using Xunit;

namespace Tests
{
    public class ProtocolTests
    {
        /// <summary>One request framed as the Courier frames it, and the message the carrier answers.</summary>
        static byte[] Exchange(FileCarrier oCarrier, byte[] aRequest)
        {
            // The request is framed without RLE or encryption and with a CCITT CRC, and the
            // answer's frame is unpacked the same way.
            Assert.True(oCarrier.WriteCommand(DleStxOpt.MakeFrame(aRequest, RleTypes.None, CryptTypes.None, CrcTypes.CCITT)));
            return DleStxOpt.ExtractMsg(oCarrier.ReadCommand(), CrcTypes.CCITT);
        }

        [Fact]
        public void AFileDeviceAnswersARequestAndReportsAnErrorAsItsText()
        {
            var oCarrier = new FileCarrier(DeviceTests.WriteConfig(DeviceTests.MakeConfig()));
            var oProtocol = new ProtocolVer01(null);

            byte[] aAnswer = Exchange(oCarrier, oProtocol.RequestCFGGetProperty(2, 1));
            Assert.True(oProtocol.IsAnswer(oProtocol.RequestCFGGetProperty(2, 1), aAnswer));
            Assert.Equal("Kennzeichen", oProtocol.AnswerCFGGetProperty(aAnswer).Title);
            // The trace interprets a value answer as the value's bytes.
            Assert.EndsWith("\"67 12 00 00\".", oProtocol.TraceInterpretData(Exchange(oCarrier, oProtocol.RequestCFGGetValue(0x100))));

            // Folder 0x99 gets an error answer instead of a property.
            byte[] aError = Exchange(oCarrier, oProtocol.RequestCFGGetProperty(0x99, 0));
            Assert.True(oProtocol.IsError(aError));
            Assert.EndsWith("The folder handle is invalid.", oProtocol.GetDeviceError(aError).Message);
        }

        [Fact]
        public void ALanCarrierWithOnlyACommandLinkOpens()
        {
            var oListener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            oListener.Start();
            // The listener never accepts, yet connecting succeeds, since the system completes the
            // TCP handshake for a listening socket before Accept.
            var oCarrier = new LanCarrier((System.Net.IPEndPoint)oListener.LocalEndpoint);
            Assert.True(oCarrier.Open());
            Assert.True(oCarrier.IsOpen);
            oCarrier.Close();
            Assert.False(oCarrier.IsOpen);
            oListener.Stop();
        }
    }
}
