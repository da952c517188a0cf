using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using ZALLELOR.Extensions;
using ZALLELOR.IO;

namespace ZALLELOR.Map
{
    //
    // Lan-Server Kommunikation auf Produzentenebene
    //
    // Commands:
    // Produzent fordert auf Anfrage <Map Tile> an. Schickt GUID zur eindeutigen Zuordnung der Antwort
    // Produzent fordert gesammelt alle Abfrage-Contexte auf GUID esempty() zum Abbruch an (keine Antwort von Server)
    //
    // Eine Antwort enthält die Command-Id (unterscheidet PNG-Grafik und ggf. andere Grafiktypen),
    // den enthaltenen Request (GUID) und den eigentlichen Bildinhalt
    //
    public class LanProducer : IDisposable, IProducer
    {
        #region IDisposable Member

        /// <summary>
        /// Pending requests are cancelled first so that waiting callers return before the
        /// connection goes away.
        /// </summary>
        public void Dispose()
        {
            // beenden
            CancelAllRequests();

            // LanReader Thread terminieren
            if (TReadMain != null)
            {
                //
                // TCPClient muss geschlossen werden, damit Read von IOStream auch die Warteposition verlassen kann
                //
                CancelRead = true;
                // The reader gets one second to see CancelRead. A Read that is still blocked keeps
                // it from seeing the flag, so it is aborted after that.
                if (!TReadMain.Join(1000))
                {
                    TReadMain.Abort();
                }
            }

            IOStream?.Close();
            TcpClient?.Close();
        }
        #endregion

        /// <summary>
        /// Reading and writing have separate mutexes so a blocked Read does not stop requests from
        /// being sent.
        /// </summary>
        private readonly Mutex ReadMutex = new Mutex(); 
        readonly Mutex WriteMutex = new Mutex(); 
        readonly Mutex HandleMutex = new Mutex(); 
        private readonly Mutex ConnectMutex = new Mutex(); 

        IPEndPoint EndPoint;

        TcpClient TcpClient;
        Stream IOStream;

        bool CancelRead;
        Thread TReadMain;

        /// <summary>
        /// The reader thread and the callers both use this list. HandleMutex guards adding and
        /// removing, and the reader searches a copy taken under it.
        /// </summary>
        Collection<LanRequest> LanRequests = new Collection<LanRequest>();

        //
        // Konstruktor
        //
        public LanProducer(IPAddress oAddress, ushort wPort)
        { 
            EndPoint = new IPEndPoint(oAddress,wPort);

            // The reader thread starts in the constructor and connects on its own when there is no
            // stream yet.
            TReadMain = new Thread(ReadMain) { Name = "LanProducer::ReadMain"};
            TReadMain.Start();
        }

        //
        // verfügbare Zoomstufen (laut Maps-Gemeinde)
        //
        public bool IsAvailable(int nZoom, int nX, int nY)
        {
            return false;
        }

        //
        // einzelne Kachel
        //    liefert PNG-Grafikbild (byte[]) 
        //
        public TileData GetMapTile(int nZoom, int nX, int nY)
        {
            LanRequest request = Write(nZoom,nX,nY);
            if (request == null) return null;

            // The result is not checked, so after ten seconds with no answer the tile is null.
            request.WaitForAnswer(10000);
            RemoveRequest(request);
            return request.Tile;
        }

        //
        // größerer Blick
        //
        public void GetMapTileAsync(int nZoom, int nX, int nY, MapProducedDelegate farDelegate)
        {
            Write(nZoom, nX, nY, farDelegate);
        }

        //
        // Write Request
        // 
        private LanRequest Write(int nZoom, int nX, int nY, MapProducedDelegate farDelegate = null)
        {
            LanRequest request = null;

            try
            {
                request = new LanRequest(nZoom, nX, nY)
                {
                    Produced = farDelegate
                };
                // The request is registered before it is sent, so an answer that arrives quickly
                // can still be matched.
                AddRequest(request);
                WriteRetry(request.Request);
            }
            catch (Exception)
            {
                if (request != null )
                {
                    // When sending fails, the request is answered with an empty array so a waiter
                    // is released and a callback gets no tile, and null is returned.
                    request.SetAndSignalAnswer(new byte[0]);
                    RemoveRequest(request);
                    request.Produced?.Invoke(request.Tile);
                    request = null;
                }
            }
            return request;
        }
        // 
        // Lese-Thread
        //
        private void ReadMain()
        {
            try
            {
                int nCount = 0;
                byte[] aBuffer = new byte[64 * 1024];
                while (!CancelRead)
                {

                    try
                    {
                        // sperre Stream
                        if (ReadMutex.WaitOne())
                        {
                            try
                            {
                                // bei Problemen
                                if (TcpClient == null || IOStream == null)
                                {
                                    // stelle wieder her
                                    Reconnect();
                                }

                                if (TcpClient != null && IOStream != null)
                                {
                                    // offenen Stream lesen; 0 Byte: der Server hat die Verbindung geschlossen
                                    int nRead = IOStream.Read(aBuffer, nCount, aBuffer.Length - nCount);
                                    if (nRead == 0) Reconnect();
                                    nCount += nRead;
                                }

                            }
                            catch
                            {
                                // A read error drops and rebuilds the connection. Bytes already in
                                // the buffer are kept.
                                Reconnect();
                            }
                            finally
                            {
                                ReadMutex.ReleaseMutex();
                            }
                        }


                        // schlafen, falls kein Byte gelesen wurde
                        if (nCount <= 0)
                        {
                            Thread.Sleep(10);
                        }

                        // extrahiere Messages
                        while (true)
                        {
                            // extrahiere
                            byte[] aData = new IO.Frame.DleStxOpt().ExtractMsg(aBuffer, ref nCount, true);
                            if (aData.Length == 0)
                            {
                                // Buffer läuft voll - Puffer leeren
                                if (nCount > aBuffer.Length / 2 )
                                {
                                    nCount = 0;
                                }
                                // mehrmals 0 Byte -> nichts zum Bearbeiten
                                break; 
                            }

                            // gar nicht erst bearbeiten
                            if (aData.Length < 17 ) continue;

                            // Command und Request extrahieren
                            byte byCommand = LanCommands.Command(aData[0]);
                            Guid oRequestId = new Guid( aData.SubArray(1,16));

                            switch( byCommand)
                            {
                                case LanCommands.GetMapTile:
                                    // suche Request, in einer unter HandleMutex genommenen Kopie der Liste
                                    List<LanRequest> aRequests = new List<LanRequest>();
                                    if (HandleMutex.WaitOne())
                                    {
                                        try
                                        {
                                            aRequests = new List<LanRequest>(LanRequests);
                                        }
                                        finally
                                        {
                                            HandleMutex.ReleaseMutex();
                                        }
                                    }
                                    for (int i = aRequests.Count - 1; i >= 0; i--)
                                    {
                                        LanRequest oLanRequest = aRequests[i];
                                        if (oLanRequest.RequestId == oRequestId)
                                        {
                                            // signalisiere den Wartenden
                                            oLanRequest.SetAndSignalAnswer(aData);
                                            // löse ggf. produzentenspezifische Methode aus.
                                            oLanRequest.Produced?.Invoke(oLanRequest.Tile);
                                            // entferne den Request
                                            RemoveRequest(oLanRequest);
                                        }
                                    }
                                    break;
                                case LanCommands.ClearRequests:
                                    break;
                            }
                        }
                    }
                    catch( ThreadAbortException )
                    {
                        // normale Beendigung
                        return;
                    }
                    catch
                    {
                        // nix tun - ständige Versuche
                    }
                }
            }
            catch
            {
            }
        }

        #region Request-Handling 

        //
        // lösche offene Abfragen bei LAN-Server
        //
        private void SendClearRequests()
        {
            try
            {
                // The GUID sent here is Guid.Empty, which is the "all requests" marker named in
                // the class header.
                var aBuffer = new byte[] { LanCommands.ClearRequests }.AddArray( new Guid().ToByteArray());
                WriteRetry(aBuffer);
            }
            catch
            {
                // Egal
            }
        }

        //
        // Cacnels all requests by request through answering empty arrays
        //
        public void CancelAllRequests()
        {
            ClearRequests();
        }
        //
        // fügt einen Request ein
        //
        private void AddRequest(LanRequest oRequest)
        {
            if (HandleMutex.WaitOne())
            {
                try
                {
                    LanRequests.Add(oRequest);
                }
                finally
                {
                    HandleMutex.ReleaseMutex();
                }
            }
        }
        //
        // entfernt einen Request
        //
        private void RemoveRequest(LanRequest oRequest)
        {
            if (HandleMutex.WaitOne())
            {
                try
                {
                    LanRequests.Remove(oRequest);
                }
                finally
                {
                    HandleMutex.ReleaseMutex();
                }
            }
        }
        //
        // entfernt einen Request
        //
        private void RemoveRequestAt(int nIndex)
        {
            if (HandleMutex.WaitOne())
            {
                try
                {
                    LanRequests.RemoveAt(nIndex);
                }
                finally
                {
                    HandleMutex.ReleaseMutex();
                }
            }
        }
        // 
        // erzwingt Abbruch bei Server
        //
        private void ClearRequests()
        {
            if (HandleMutex.WaitOne())
            {
                try
                {
                    foreach (LanRequest oRequest in LanRequests)
                    {
                        oRequest.SetAndSignalAnswer(new byte[0]);
                    }

                    // This runs while HandleMutex is held, so adding and removing requests waits
                    // until the clear message has been sent.
                    SendClearRequests();
                }
                finally
                {
                    HandleMutex.ReleaseMutex();
                }
            }
        }

        #endregion


        //
        // routiniert aufrufbarer Schreibvorgang
        //
        private void WriteRetry(byte[] aMessage)
        {
            WriteRetry(aMessage, 1);
        }
        //
        // routiniert aufrufbarer Schreibvorgang
        //
        private void WriteRetry(byte[] aMessage,int nRetryCount)
        {
            // Rahmen bauen
            byte[] aFrame = new IO.Frame.DleStxOpt().MakeFrame(aMessage);

            // Schreibzugriffe
            do
            {
                // Writes are serialized so that frames from different threads do not get mixed on
                // the stream.
                if (WriteMutex.WaitOne())
                {
                    try
                    {
                        // bei Problemen oder leerem Stream
                        if (TcpClient == null || IOStream == null)
                        {
                            // stelle wieder her
                            Reconnect();
                        }

                        if (TcpClient != null && IOStream != null)
                        {
                            // Nachricht wegschreiben
                            IOStream.Write(aFrame,0, aFrame.Length);
                            return;
                        }
                    }
                    catch
                    {
                        // Nutze Chance
                        Reconnect();
                    }
                    finally
                    {
                        WriteMutex.ReleaseMutex();
                    }
                }

                // Passing a retry count of 1 gives at most two tries, with a 10 ms pause after
                // each failed one.
                Thread.Sleep(10);
            }
            while (nRetryCount-- > 0);

            // Keiner der Versuche hat die Nachricht geschrieben.
            throw new IOException("Der LAN-Server ist nicht erreichbar.");
        }

        // 
        // Verbindungsaufbau
        //
        private void Reconnect()
        {
            // The 1 ms timeout lets the reader and the writers skip reconnecting while another
            // thread is already doing it.
            if (ConnectMutex.WaitOne(1))
            {
                try
                {
                    IOStream?.Close();
                    IOStream = null;
                    TcpClient?.Close();
                    TcpClient = null;

                    TcpClient = new TcpClient();
                    // A failed Connect leaves a client without a stream, so the next read or write
                    // tries to reconnect again.
                    TcpClient.Connect(EndPoint);
                    IOStream = TcpClient.GetStream();
                }
                catch
                {
                }
                finally
                {
                    ConnectMutex.ReleaseMutex();
                }
            }
        }
    }
}
