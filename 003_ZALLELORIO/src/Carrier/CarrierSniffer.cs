using System;
using System.Threading;
using ZALLELOR.IO.Frame;

namespace ZALLELOR.IO.Carrier
{
    /// <summary>
    /// Reads the carrier in the background for traffic that no request waits for: raises the raw
    /// bytes (NewData) and each message the frame takes out of them (NewMessage). It reads only
    /// while IsBreak is false and CarrierMutex (shared with CarrierShake) is free.
    /// </summary>
    public class CarrierSniffer : IDisposable
    {
        private readonly ICarrier mCarrier;
        private readonly IFrame mFrame;
        private readonly Thread mThread;
        private volatile bool mIsDisposed;
        private byte[] mBuffer = new byte[8192];
        private int mBufferCount;

        public bool IsBreak { get; set; } = true;
        public Mutex CarrierMutex { get; set; }

        public event IncomingRawDataDelegate NewData;
        public event IncomingRawDataDelegate NewMessage;

        public CarrierSniffer(ICarrier iCarrier, IFrame iFrame)
        {
            mCarrier = iCarrier;
            mFrame = iFrame;
            mThread = new Thread(Run) { IsBackground = true, Name = "CarrierSniffer" };
            mThread.Start();
        }

        public void Dispose()
        {
            mIsDisposed = true;
            mThread.Join(1000);
        }

        private void Run()
        {
            while (!mIsDisposed)
            {
                Thread.Sleep(10);
                if (IsBreak || !mCarrier.IsOpen)
                    continue;
                Mutex oMutex = CarrierMutex;
                byte[] aData;
                try
                {
                    if (oMutex != null && !oMutex.WaitOne(10))
                        continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    aData = mCarrier.Read();
                }
                finally
                {
                    oMutex?.ReleaseMutex();
                }
                if (aData.Length == 0)
                    continue;
                NewData?.Invoke(aData);
                Receive(aData);
            }
        }

        private void Receive(byte[] aData)
        {
            if (mFrame == null)
            {
                NewMessage?.Invoke(aData);
                return;
            }
            if (mBufferCount + aData.Length > mBuffer.Length)
                mBufferCount = 0;
            Array.Copy(aData, 0, mBuffer, mBufferCount, Math.Min(aData.Length, mBuffer.Length));
            mBufferCount += Math.Min(aData.Length, mBuffer.Length);
            while (mBufferCount > 0)
            {
                int nCount = mBufferCount;
                byte[] aMessage = mFrame.ExtractMsg(mBuffer, ref nCount, true);
                bool bConsumed = nCount != mBufferCount;
                mBufferCount = nCount;
                if (aMessage.Length != 0)
                    NewMessage?.Invoke(aMessage);
                else if (!bConsumed)
                    break;
            }
        }
    }
}
