/*
 * Adapts an FTDI device to ICarrier, driving it through Internal.FTDI and addressing it by its
 * LocationID. The constructors set timeouts, baud rate and data characteristics on the FTDI
 * object, and Open later attaches it to the device with OpenByLocation. Open, Close, Read and
 * Write run inside InterFaceMutex, which waits up to MutexTimeOut on a private Mutex and gives a
 * false or empty result when the lock is not obtained. Open reports a status other than FT_OK as
 * false, and Read turns one into an IOException.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

using Static = ZALLELOR.Extensions;

namespace ZALLELOR.IO.Carrier
{
   [DebuggerDisplay("FtdiCarrier({Title,nq})", Type = "{GetType().Name,nq}")]
   public class FtdiCarrier
      : IDisposable, INotifyPropertyChanged, ICarrier
   {
      public Dispatcher NotifyDispatcher = null;

      #region public event PropertyChangedEventHandler PropertyChanged;

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Same dispatcher marshalling as ComCarrier: handlers run synchronously on
      /// NotifyDispatcher's thread when one is set and the caller lacks access.
      /// </summary>
      public void NotifyPropertyChanged(string szPropertyName)
      {
         if (PropertyChanged == null)
         {
            return;
         }
         if (NotifyDispatcher != null
         && !NotifyDispatcher.CheckAccess())
         {
            NotifyDispatcher.Invoke((Action)(() =>
            {
               NotifyPropertyChanged(szPropertyName);
               return;
            }));
            return;
         }
         PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
      }

      protected void NotifyPropertyChanged(
         System.Linq.Expressions.Expression<Func<Object>> expression)
      {
         var lambdaExpression = (System.Linq.Expressions.LambdaExpression)expression;

         System.Linq.Expressions.MemberExpression membExpression;

         if (lambdaExpression.Body is System.Linq.Expressions.UnaryExpression)
         {
            membExpression = (((System.Linq.Expressions.UnaryExpression)
             (lambdaExpression.Body)).Operand
             as System.Linq.Expressions.MemberExpression);
         }
         else
         {
            membExpression = ((System.Linq.Expressions.MemberExpression)
             (lambdaExpression.Body));
         }
         if (membExpression != null)
         {
            var propInfo = membExpression.Member as PropertyInfo;
            if (propInfo != null)
            {
               this.NotifyPropertyChanged(propInfo.Name);
            }
         }
      }
      #endregion

      #region public Internal.FTDI Port { get; private set; }

      /// <summary>
      /// Created when the instance is built. The configuration calls in the constructors act on
      /// this object before Open attaches it to a device.
      /// </summary>
      private Internal.FTDI mPort = new Internal.FTDI();

      public Internal.FTDI Port
      {
         get { return this.mPort; }
         private set
         {
            this.mPort = value;
            this.NotifyPropertyChanged("Port");
         }
      }
      #endregion

      #region public UInt32 LocationID { get; set; }

      /// <summary>
      /// Selects the device that Open attaches to; Equally and Title both depend on it.
      /// </summary>
      private UInt32 mLocationID;

      public UInt32 LocationID
      {
         get
         {
            return this.mLocationID;
         }
         set
         {
            this.mLocationID = value;
            this.NotifyPropertyChanged("LocationID");
         }
      }
      #endregion

      /// <summary>
      /// Serializes port access within this instance; the owning thread may re-enter it and must
      /// release it.
      /// </summary>
      private Mutex PortMutex = new Mutex();

      #region public TimeSpan MutexTimeOut { get; set; }

      private TimeSpan mMutexTimeOut = TimeSpan.FromMilliseconds(100);

      public TimeSpan MutexTimeOut
      {
         get
         {
            return this.mMutexTimeOut;
         }
         set
         {
            this.mMutexTimeOut = value;
            this.NotifyPropertyChanged("MutexTimeOut");
         }
      }

      #endregion

      #region public String Title { get; }

      /// <summary>
      /// Formats the location as eight upper-case hex digits; for example, 0x1A gives "FTDI
      /// 0x0000001A".
      /// </summary>
      public String Title
      {
         get
         {
            return string.Format("FTDI 0x{0:X8}", this.LocationID);
         }
      }
      #endregion

      #region public void Dispose()

      /// <summary>
      /// Only closes the device, without taking PortMutex.
      /// </summary>
      public void Dispose()
      {
         this.Port.Close();
      }
      #endregion

      #region public FtdiCarrier(UInt32 uPortID)

      /// <summary>
      /// The location is only stored here; the device is not opened until Open is called.
      /// </summary>
      public FtdiCarrier(UInt32 uLocationID)
      {
         this.LocationID = uLocationID;

         this.Port.SetTimeouts(100, 100);
      }
      #endregion

      #region public FtdiCarrier(UInt32 uPortID, Int32 nBaudRate)
      public FtdiCarrier(UInt32 uLocationID, Int32 nBaudRate)
      : this(uLocationID)
      {
         // Runs after the single-argument constructor has stored the location and set the
         // timeouts.
         this.Port.SetBaudRate((uint)nBaudRate);
      }
      #endregion

      #region public FtdiCarrier(UInt32 uPortID, Int32 nBaudRate, Parity eParity, Int32 nDataBits, StopBits eStopBits)

      public FtdiCarrier(
       UInt32 uLocationID,
       Int32 nBaudRate,
       Parity eParity, 
       Int32 nDataBits, 
       StopBits eStopBits)
      : this(uLocationID, nBaudRate)
      {
         // Only 7 is kept as given; every other count, for example 5, 6 or 9, is sent as 8.
         Byte bBit = (Byte)((nDataBits == 7) ? 7 : 8);
         Byte bStopBit = 0;
         Byte bParity = 0;
         // One is passed as 0 and OnePointFive as 1. StopBits.None keeps 0, as
         // Parity.None does below.
         switch (eStopBits)
         {
            case StopBits.One:
               bStopBit = 0;
               break;
            case StopBits.OnePointFive:
               bStopBit = 1;
               break;
            case StopBits.Two:
               bStopBit = 2;
               break;
         }

         switch (eParity)
         {
            case Parity.Even: bParity = 2; break;
            case Parity.Mark: bParity = 3; break;
            case Parity.Odd: bParity = 1; break;
            case Parity.Space: bParity = 4; break;
         }
         // All three codes go to the device in one call, after the baud rate set by the chained
         // constructor.
         this.Port.SetDataCharacteristics(bBit, bStopBit, bParity);
      }
      #endregion

      /// <summary>
      /// Runs farAction under PortMutex and returns true once it completes, or returns false
      /// without running it when MutexTimeOut passes first. An exception from farAction still
      /// releases the mutex and then propagates.
      /// </summary>
      private bool InterFaceMutex(Action farAction)
      {
         if (this.PortMutex.WaitOne(this.MutexTimeOut))
         {
            try
            {
               farAction();
               return true;
            }
            finally
            {
               this.PortMutex.ReleaseMutex();
            }
         }
         return false;
      }

      #region public bool Equally(ICarrier iCarrier)

      public bool Equally(ICarrier iCarrier)
      {
         if (!(iCarrier is FtdiCarrier))
         {
            return false;
         }
         // Two FTDI carriers are equal when their location IDs match; any other carrier type, or
         // null, gives false.
         return this.LocationID == (iCarrier as FtdiCarrier).LocationID;
      }
      #endregion

      #region public bool IsOpen { get; }

      public bool IsOpen
      {
         get 
         { 
            return this.Port != null && this.Port.IsOpen; 
         }
      }
      #endregion

      #region public bool Open()

      public bool Open()
      {
         bool bResult = false;

         this.InterFaceMutex(() =>
         {
            // Only an FT_OK status counts as success; any other status, or a lock timeout, makes
            // Open return false.
            Boolean bStatus = this.Port.OpenByLocation(this.LocationID)
                           == Internal.FTDI.FT_STATUS.FT_OK;
            bResult = bStatus;
            return;
         });

         return bResult;
      }
      #endregion

      #region public void Close()

      public void Close()
      {
         // As in ComCarrier, a lock timeout here leaves the device open without telling the
         // caller.
         this.InterFaceMutex(() =>
         {
            this.Port.Close();
            return;
         });

         return;
      }
      #endregion

      #region public bool Write(Byte[] aData)

      public bool Write(Byte[] aData)
      {
         bool bResult = false;
         
         this.InterFaceMutex(() =>
         {
            if (this.Port == null)
            {
               throw new IOException("Es besteht keine Verbindung.");
            }

            UInt32 uWritten = 0;
            this.Port.Write(aData, aData.Length, ref uWritten);

            // Success means every byte was accepted; for example, 7 written of 10 gives false. A
            // lock timeout also gives false.
            bResult = aData.Length == uWritten;

            return;
         });
         
         return bResult;
      }
      #endregion

      #region public Byte[] Read()

      public Byte[] Read()
      {
         Byte[] aResult = new Byte[0];

         this.InterFaceMutex(() =>
         {
            if (this.Port == null)
            {
               throw new IOException("Es besteht keine Verbindung.");
            }

            // The available count is queried first, so the read asks only for bytes already
            // received. A failed query or read throws an IOException that leaves InterFaceMutex
            // after the mutex is released: through CarrierShake.Do it reaches Do's caller, while
            // TryDo turns it into Error.
            UInt32 uAvailable = 0;
            if (this.Port.GetRxBytesAvailable(ref uAvailable) != Internal.FTDI.FT_STATUS.FT_OK)
            {
               throw new IOException("Die Anzahl der empfangenen Bytes konnte nicht bestimmt werden.");
            }

            UInt32 nReceived = 0;

            Byte[] aBuffer = new Byte[uAvailable];

            if (this.Port.Read(aBuffer, 
                               (UInt32)aBuffer.Length, 
                               ref nReceived) != Internal.FTDI.FT_STATUS.FT_OK)
            {
               throw new IOException("Die empfangenen Bytes konnte nicht gelesen werden.");
            }
            // Trims the buffer to the count the read actually reported.
            aResult = Static.ArrayExtension.SubArray(aBuffer, 0, (Int32)nReceived);
            return;
         });

         return aResult;
      }
      #endregion

      #region public static FtdiCarrier[] GetCarrier()

      /// <summary>
      /// Cast throws InvalidCastException if CarrierFinder's collection holds anything other than
      /// FtdiCarrier instances.
      /// </summary>
      public static FtdiCarrier[] GetCarrier()
      {
         return
         (
            from c in 
            CarrierFinder.GetFtdiCarrierCollection().Cast<FtdiCarrier>()
            select c
         ).ToArray();
      }
      #endregion

      /// <summary>
      /// Returns each carrier's Title, for example "FTDI 0x0000001A", in GetCarrier's order.
      /// </summary>
      public static String[] GetCarrierNames(
       UInt16?       oVID = null,
       UInt16?       oPID = null)
      {
         FtdiCarrier[] aCarrier = GetCarrier();
         String[] aNames = new String[aCarrier.Length];
         for (int i = 0; i < aCarrier.Length; i++)
         {
            aNames[i] = aCarrier[i].Title;
         }
         return aNames;
      }
   }
}
