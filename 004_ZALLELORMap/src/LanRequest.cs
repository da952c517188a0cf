/*
 * Holds one pending tile request: its GUID, the encoded request bytes, the answer, the tile
 * decoded from that answer, and a manual-reset event. LanProducer sends Request and later calls
 * SetAndSignalAnswer, either from the reader thread or on cancellation, which lets a caller
 * blocked in WaitForAnswer resume.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Media.Imaging;

using ZALLELOR.Extensions;

namespace ZALLELOR.Map
{
    //
    // Repräsentiert einen Datenabfrage-Request 
    //
    internal class LanRequest
    {
        // die GUID dieses Requests
        public Guid RequestId { get; private set; } = Guid.NewGuid();

        // der eigentliche Request
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte[] Request { get; private set; } = new byte[0];

        // die Antwort 
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte[] Result { get; private set; } = new byte[0];

        // danach gebaut
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TileData mTile;
        public TileData Tile
        {
            get => mTile;
            private set => mTile = value;
        }

        // zeigt die Kachelkoordinaten an.
        int Zoom, X, Y;

        //
        // Synchronisierungseinrichtungen
        //
        readonly EventWaitHandle EventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

        // 
        // Konstruktor - Request wird errechnet.
        //
        public LanRequest(int nZoom, int nX, int nY)
        {
            Zoom = nZoom;
            X = nX;
            Y = nY;
            // Layout: the GetMapTile command byte, the 16 GUID bytes, the zoom cast to a single
            // byte, then the bytes of X and Y.
            Request = new byte[] { LanCommands.GetMapTile}
                .AddArray(RequestId.ToByteArray())
                .Add((byte)nZoom)
                .AddArray(nX.ToByteArray())
                .AddArray(nY.ToByteArray());

        }

        // 
        // Konstruktor - Request wird errechnet. Incl. Produztfunktion.
        //
        public LanRequest(int nZoom, int nX, int nY, MapProducedDelegate farProduced) : this(nZoom, nX, nY)
        {
            Produced = farProduced;
        }

        //
        // lese die Antwort
        //
        public byte[] WaitForAnswer(int nTimeOut)
        {
            // The result of the wait is ignored, so after a timeout the initial empty Result is
            // returned. The event is never reset, so later waits return at once.
            EventHandle.WaitOne(nTimeOut);
            return Result;
        }

        //
        // setze die Antwort und löse den EventHandle aus
        //
        public void SetAndSignalAnswer(byte[] aResult)
        {
            Result = aResult;

            // A tile is built only when at least one byte follows the 17-byte header, so an empty
            // cancel answer leaves Tile null.
            Tile = Result.Length > 17 ? ToTile(Zoom,X,Y, Result.SubArray(17)) : null;
            EventHandle.Set();
        }

        //
        // Aufruf, sobald das Bild geliefert wurde
        //
        public MapProducedDelegate Produced;

        public static TileData ToTile(int nZoom, int nX, int nY, byte[] aData)
        {
            try
            {
                using (System.IO.MemoryStream oStrm = new System.IO.MemoryStream(aData))
                {
                    // OnLoad reads the whole image before the stream is disposed, and Freeze lets
                    // the frame be used from threads other than the one that decoded it. Any
                    // decoding error returns null.
                    var oImageDecoder = new PngBitmapDecoder(oStrm, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    var oBmpFrm = oImageDecoder.Frames[0];
                    oBmpFrm.Freeze();
                    return new TileData(nZoom,nX,nY,oBmpFrm);
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
