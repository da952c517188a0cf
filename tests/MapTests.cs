/*
 * Exercises the map code: GeoSquare text formats and byte round trips, a GeoRect growing around
 * points, LayerOrientation at the world's edges and a TileRect's centre. It also checks TileCache
 * lookups of files on disk and LanProducer against a TcpListener that plays the tile server on the
 * loopback address. The LAN tests accept the producer's connection, read its DleStxOpt-framed
 * requests and answer with frames built here. This checks the request layout, the reconnect after
 * a dropped connection, cancelling, and an unreachable server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ZALLELOR.IO.Frame;
using ZALLELOR.Map;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        [Fact]
        public void GeoSquareFormatsEachWayAndRoundTripsItsBytes()
        {
            var oLatitude = new GeoSquare { Value = 48.1234 };
            var oLongitude = new GeoSquare { Value = -11.5 };
            // 0.1234° × 60 = 7.404 minutes, shown with five decimals.
            Assert.Equal("48° 07.40400' N", oLatitude.ToString(GeoSquare.Formats.DMM, GeoSquare.Directions.Latitude));
            Assert.Equal("48.1234", oLatitude.ToString(GeoSquare.Formats.Decimal, GeoSquare.Directions.Latitude));
            Assert.Equal("48.123400", oLatitude.ToString(GeoSquare.Formats.Decimal6, GeoSquare.Directions.Latitude));
            // The 0.404 minutes left over × 60 give 24.24 seconds.
            Assert.Equal("48° 07' 24.24\" N", oLatitude.ToString(GeoSquare.Formats.DegreeMinutesSeconds, GeoSquare.Directions.Latitude));
            Assert.Equal("11.50000° W", oLongitude.ToString(GeoSquare.Formats.Degrees, GeoSquare.Directions.Longitude));
            Assert.Equal("48.12340° N", oLatitude.ToString(GeoSquare.Formats.Degrees, GeoSquare.Directions.Latitude));
            // ggmm,mmmmm: 48° 07.404' is 480740400.
            Assert.Equal("0x1CA78430", oLatitude.ToString(GeoSquare.Formats.Hex, GeoSquare.Directions.Latitude));
            Assert.Equal(48.1234, new GeoSquare(480740400).Value, 9);
            // Exactly 1° 01'.
            Assert.Equal("1° 01' 00.00\" N", new GeoSquare(10100000).ToString(GeoSquare.Formats.DegreeMinutesSeconds, GeoSquare.Directions.Latitude));

            var oPoint = new GeoPoint(oLatitude, oLongitude);
            var oRead = new GeoPoint(oPoint.GetBytes());
            Assert.Equal(48.1234, oRead.Latitude.Value, 9);
            Assert.Equal(-11.5, oRead.Longitude.Value, 9);
            Assert.True(oLongitude < oLatitude);
        }

        [Fact]
        public void GeoRectWarpsUpToTakeInAPoint()
        {
            var oRect = new GeoRect();
            // Each call widens the rectangle. Top ends as the largest latitude (51), bottom as the
            // smallest (48), left as the smallest longitude (7) and right as the largest (10).
            oRect.WarpUp(new GeoPoint(50, 8));
            oRect.WarpUp(new GeoPoint(48, 10));
            oRect.WarpUp(new GeoPoint(51, 7));
            Assert.Equal(51, oRect.Top, 6);
            Assert.Equal(7, oRect.Left, 6);
            Assert.Equal(48, oRect.Bottom, 6);
            Assert.Equal(10, oRect.Right, 6);
        }

        [Fact]
        public void LayerOrientationConvertsAtTheWorldsEdgesAndATileRectCentres()
        {
            var oOrientation = new LayerOrientation { TileLevelMax = 18, Zoom = 2 };
            Assert.False(double.IsInfinity(oOrientation.CalcMinZoomForGuiSize(50)));
            // Position TileCount, the bottom edge, maps to about −85.05°, where the Web Mercator
            // projection ends.
            Assert.Equal(-85.05, oOrientation.GetLatitude(oOrientation.TileCount), 2);
            // A negative position, −0.5, still gives a longitude inside ±180°, here 135°.
            Assert.Equal(135, oOrientation.GetLongitude(-0.5), 6);

            // From the second and third values of the corners, X is (1 + 3) / 2 = 2 and Y is (5 +
            // 7) / 2 = 6.
            var oCenter = new TileRect(new TilePoint(2, 1, 5), new TilePoint(2, 3, 7)).Center;
            Assert.Equal(2, oCenter.X, 6);
            Assert.Equal(6, oCenter.Y, 6);
        }

        [Fact]
        public void TileCacheFindsAStoredTileAndNotAMissingOne()
        {
            // Storing and loading the image itself needs WPF's PNG codec; the file is written here.
            string szPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(szPath);
            // A two-byte file under the name the cache looks up for tile (3, 10, 255) is enough
            // for IsAvailable; tile (3, 10, 256) has no file.
            File.WriteAllBytes(Path.Combine(szPath, "030000A000FF.png"), new byte[] { 0x89, 0x50 });
            // IsClearByClose makes Dispose delete the cache folder, which the last assert checks.
            var oCache = new TileCache(szPath) { IsClearByClose = true };
            Assert.True(oCache.IsAvailable(3, 10, 255));
            Assert.False(oCache.IsAvailable(3, 10, 256));
            oCache.Dispose();
            Assert.False(Directory.Exists(szPath));
        }

        [Fact]
        public void LanProducerRequestsATileAndRebuildsADroppedConnection()
        {
            // The test plays the LAN tile server on this machine.
            var oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            var oProducer = new LanProducer(IPAddress.Loopback, (ushort)((IPEndPoint)oListener.LocalEndpoint).Port);
            try
            {
                using (var oFirst = Accept(oListener))
                {
                    // The request is command byte 0x01, then 16 id bytes (those Answer echoes),
                    // then the first tile argument at byte 17 and the second as an Int32 from byte
                    // 18.
                    oProducer.GetMapTileAsync(5, 17, 11, null);
                    byte[] aRequest = ReadMessage(oFirst);
                    Assert.Equal(0x01, aRequest[0]);
                    Assert.Equal(5, aRequest[17]);
                    Assert.Equal(17, BitConverter.ToInt32(aRequest, 18));
                }
                // The server dropped the connection: the producer connects again and its next
                // request arrives there.
                using (var oSecond = Accept(oListener))
                {
                    oProducer.GetMapTileAsync(6, 1, 2, null);
                    Assert.Equal(6, ReadMessage(oSecond)[17]);
                }
            }
            finally
            {
                oProducer.Dispose();
                oListener.Stop();
            }
        }

        [Fact]
        public void AnAnsweredTileLeavesTheOtherPendingRequestInPlace()
        {
            var oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            var oProducer = new LanProducer(IPAddress.Loopback, (ushort)((IPEndPoint)oListener.LocalEndpoint).Port);
            try
            {
                using (var oServer = Accept(oListener))
                {
                    // A tile that is waited for, then two that are not. When the first of those
                    // comes, its callback cancels all requests, and the waited-for one is taken
                    // out of the list before the answered one is: the last request must stay.
                    var oWaited = System.Threading.Tasks.Task.Run(() => oProducer.GetMapTile(3, 0, 0));
                    // Its request is read off the wire so the next message read belongs to the
                    // second request.
                    ReadMessage(oServer);
                    oProducer.GetMapTileAsync(3, 0, 1, oTile =>
                    {
                        oProducer.CancelAllRequests();
                        // The callback holds on until the waited request has ended, so that
                        // request leaves the list before the answered one does.
                        oWaited.Wait(5000);
                    });
                    byte[] aAnswered = ReadMessage(oServer);
                    var oProduced = new System.Threading.ManualResetEventSlim();
                    oProducer.GetMapTileAsync(3, 0, 2, oTile => oProduced.Set());
                    byte[] aLast = ReadMessage(oServer);
                    // Answering the second request runs its callback, which cancels everything and
                    // lets the waited request end.
                    Answer(oServer, aAnswered);
                    Assert.True(oWaited.Wait(5000));
                    Answer(oServer, aLast);
                    // The last request's answer must still reach its callback, so cancelling left
                    // that request in place.
                    Assert.True(oProduced.Wait(5000), "the last request was dropped");
                }
            }
            finally
            {
                oProducer.Dispose();
                oListener.Stop();
            }
        }

        [Fact]
        public void ATileRequestToAnUnreachableServerEndsAtOnce()
        {
            // A port that nothing listens on any more.
            var oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            ushort wPort = (ushort)((IPEndPoint)oListener.LocalEndpoint).Port;
            // Once the listener stops, the port refuses connections, so the producer finds out at
            // once that no server is there.
            oListener.Stop();
            var oProducer = new LanProducer(IPAddress.Loopback, wPort);
            try
            {
                var oWatch = System.Diagnostics.Stopwatch.StartNew();
                Assert.Null(oProducer.GetMapTile(3, 0, 0));
                Assert.True(oWatch.ElapsedMilliseconds < 5000, "the request waited for its timeout");
                var oProduced = new System.Threading.ManualResetEventSlim();
                // The async form must still call back within 5 s when the server cannot be
                // reached.
                oProducer.GetMapTileAsync(3, 0, 1, oTile => oProduced.Set());
                Assert.True(oProduced.Wait(5000), "the callback never came");
            }
            finally
            {
                oProducer.Dispose();
            }
        }

        /// <summary>The server's answer to a request: its command as an answer and its id, with no image.</summary>
        static void Answer(TcpClient oClient, byte[] aRequest)
        {
            // LanCommands.Answer turns the request's command into its answer command, and bytes 1
            // to 16 of the request are copied as the id.
            byte[] aFrame = new DleStxOpt().MakeFrame(new[] { LanCommands.Answer(aRequest[0]) }.Concat(aRequest.Skip(1).Take(16)).ToArray());
            oClient.GetStream().Write(aFrame, 0, aFrame.Length);
        }

        static TcpClient Accept(TcpListener oListener)
        {
            var oAccept = oListener.AcceptTcpClientAsync();
            Assert.True(oAccept.Wait(5000), "no connection from the producer");
            return oAccept.Result;
        }

        static byte[] ReadMessage(TcpClient oClient)
        {
            var oStream = oClient.GetStream();
            // The read timeout keeps a message that never comes from blocking the test.
            oStream.ReadTimeout = 5000;
            var aBuffer = new byte[256];
            int nCount = 0;
            byte[] aMessage;
            do
            {
                // New bytes go behind those already held, so a frame split over several reads is
                // still found. ExtractMsg gives an empty message until a whole frame is there.
                nCount += oStream.Read(aBuffer, nCount, aBuffer.Length - nCount);
                aMessage = new DleStxOpt().ExtractMsg(aBuffer, ref nCount, true);
            } while (aMessage.Length == 0);
            return aMessage;
        }
    }
}
