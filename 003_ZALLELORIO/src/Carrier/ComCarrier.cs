/*
 * Adapts a System.IO.Ports.SerialPort to ICarrier. The constructors build and configure the port;
 * Open, Close, Read and Write each run their port call inside InterfaceMutex, which waits up to
 * MutexTimeOut on a private Mutex. When the lock is not obtained, the operation is skipped and the
 * result is false, zero or an empty array. Exceptions from the port call reach the caller after
 * the mutex is released. Static helpers list the carriers returned by CarrierFinder.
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
   /// <summary>
   /// This class im implementing an communication wit ha Windows serial port
   /// </summary>
   [DebuggerDisplay("ComCarrier({Title,nq})", Type = "{GetType().Name,nq}")]
   public class ComCarrier
      : IDisposable, INotifyPropertyChanged, ICarrier
   {
      /// <summary>
      /// When set, PropertyChanged is marshalled to this dispatcher's thread; when null, handlers
      /// run on the calling thread.
      /// </summary>
      public Dispatcher NotifyDispatcher = null;

      #region public event PropertyChangedEventHandler PropertyChanged;

      public event PropertyChangedEventHandler PropertyChanged;
      
      /// <summary>
      /// When called from a thread without dispatcher access, this raises PropertyChanged
      /// synchronously on the dispatcher thread and blocks the caller until the handlers finish.
      /// </summary>
      public void NotifyPropertyChanged(String szPropertyName)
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

      /// <summary>
      /// The unary branch unwraps the Convert node that boxing a value-type property to Object
      /// produces; field members raise nothing.
      /// </summary>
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

      #region public void Dispose()

      /// <summary>
      /// Closes and disposes the port without taking PortMutex, so it does not wait for an
      /// operation running on another thread.
      /// </summary>
      public void Dispose()
      {
         this.Port.Close();
         this.Port.Dispose();
      }
      #endregion

      #region public SerialPort Port { get; private set; }

      private SerialPort mPort;

      public SerialPort Port
      {
         get { return this.mPort; }
         private set
         {
            this.mPort = value;
            this.NotifyPropertyChanged("Port");
         }
      }
      #endregion

      #region public String Name { get; }

      /// <summary>
      /// These getters read straight from the SerialPort instead of caching values.
      /// </summary>
      public String Name
      {
         get { return this.Port.PortName; }
      }
      #endregion

      #region public Int32 BaudRate { get; }

      public Int32 BaudRate
      {
         get { return this.Port.BaudRate; }
      }
      #endregion

      #region public Parity Parity { get; }

      public Parity Parity
      {
         get { return this.Port.Parity; }
      }
      #endregion

      #region public Int32 DataBits { get; }

      public Int32 DataBits
      {
         get { return this.Port.DataBits; }
      }
      #endregion

      #region public StopBits StopBits { get; }

      public StopBits StopBits
      {
         get { return this.Port.StopBits; }
      }
      #endregion

      #region public Int32 BytesToRead { get; }

      /// <summary>
      /// Bytes the driver has received and not yet read; Read allocates exactly this many bytes.
      /// </summary>
      public Int32 BytesToRead
      {
         get
         {
            return this.Port.BytesToRead;
         }
      }
      #endregion

      /// <summary>
      /// Serializes all port access within this instance. Being a Mutex, it can be re-entered by
      /// the owning thread and must be released by that thread.
      /// </summary>
      private Mutex PortMutex = new Mutex();

      #region public TimeSpan MutexTimeOut { get; set; }

      /// <summary>
      /// How long each operation waits for PortMutex before giving up, 100 ms by default.
      /// </summary>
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
      /// The port name, also shown by the debugger display and returned by GetCarrierNames.
      /// </summary>
      public String Title
      {
         get
         {
            return this.Port.PortName;
         } 
      }
      #endregion

      #region public ComCarrier(String szPortName)

      /// <summary>
      /// Defaults are 115200 baud, no parity, 8 data bits and one stop bit; the shorter
      /// constructors fill in these same values.
      /// </summary>
      public ComCarrier(String szPortName)
         : this(szPortName, 115200, Parity.None, 8, StopBits.One)
      {
      }
      #endregion

      #region public ComCarrier(String szPortName, Int32 nBaudRate)

      public ComCarrier(String szPortName, Int32 nBaudRate)
      : this(szPortName, nBaudRate, Parity.None, 8, StopBits.One)
      {
      }
      #endregion

      #region public ComCarrier(String szPortName, Int32 nBaudRate, Parity eParity)

      public ComCarrier(String szPortName, Int32 nBaudRate, Parity eParity)
      : this(szPortName, nBaudRate, eParity, 8, StopBits.One)
      {
      }
      #endregion

      #region public ComCarrier(String szPortName, Int32 nBaudRate, Parity eParity, Int32 nDataBits)

      public ComCarrier(String szPortName, Int32 nBaudRate, Parity eParity, Int32 nDataBits)
      : this(szPortName, nBaudRate, eParity, nDataBits, StopBits.One)
      {
      }
      #endregion

      #region public ComCarrier(String szPortName, Int32 nBaudRate, Parity eParity, Int32 nDataBits, StopBits eStopBits)

      public ComCarrier(String szPortName, 
                        Int32 nBaudRate,
                        Parity eParity,
                        Int32 nDataBits,
                        StopBits eStopBits)
      {
         this.Port = new SerialPort(szPortName, nBaudRate, eParity, nDataBits, eStopBits);
         // Reads and writes time out after 100 ms, and no flow control is used.
         Port.WriteTimeout = 100; Port.ReadTimeout = 100;
         Port.Handshake = Handshake.None;
      }
      #endregion

      #region private bool InterfaceMutex(Action farAction)

      /// <summary>
      /// Runs farAction while holding PortMutex and returns true once it completes, or returns
      /// false without running it when the mutex is not obtained within MutexTimeOut. An exception
      /// from farAction leaves through the finally, so the mutex is released and the exception
      /// reaches the caller in place of a false result.
      /// </summary>
      private bool InterfaceMutex(Action farAction)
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
      #endregion

      #region public bool Equally(ICarrier iCarrier)

      public bool Equally(ICarrier iCarrier)
      {
         if (!(iCarrier is ComCarrier))
         {
            return false;
         }
         // Any argument that is not a ComCarrier, null included, yields false; otherwise the two
         // port names are compared with stricmp.
         return CompareResult.Equally == Static.StringExtensions.stricmp(this.Name, (iCarrier as ComCarrier).Name);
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
         
         // bResult is set only after Port.Open returns, so false means the lock timed out; a
         // failure to open throws instead.
         this.InterfaceMutex(() => 
         { 
            this.Port.Open(); bResult = true; return; 
         });
         
         return bResult;
      }
      #endregion

      #region public void Close()

      public void Close()
      {
         // The lock result is ignored: if PortMutex is not obtained, the port stays open and the
         // caller is not told.
         this.InterfaceMutex(() => 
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
         // Returns the mutex outcome: true means the lock was taken and Port.Write finished. A
         // write timeout throws instead of returning false.
         return
         this.InterfaceMutex(() => 
         {
            if (this.Port == null)
            {
               throw new IOException("Es besteht keine Verbindung.");
            }
            this.Port.Write(aData, 0, aData.Length);
            return; 
         });
      }
      #endregion

      #region public Byte[] Read()

      public Byte[] Read()
      {
         Byte[] aResult = new Byte[0];

         InterfaceMutex(() =>
         {
            if (this.Port == null)
            {
               throw new IOException("Es besteht keine Verbindung.");
            }
            // Sizing the buffer from BytesToRead requests only bytes already received; SubArray
            // then trims the array to the count Port.Read actually delivered.
            Byte[] aBuffer = new Byte[Port.BytesToRead];
            Int32 nBuffer = Port.Read(aBuffer, 0, aBuffer.Length);
            aResult = Static.ArrayExtension.SubArray(aBuffer, 0, nBuffer);
            return; 
         });

         return aResult;
      }
      #endregion

      #region public static ComCarrier[] GetCarrier()

      /// <summary>
      /// Cast throws InvalidCastException if CarrierFinder's collection holds anything but
      /// ComCarrier instances.
      /// </summary>
      public static ComCarrier[] GetCarrier()
      {
         return 
         (
            from c in 
            CarrierFinder.GetComCarrierCollection().Cast<ComCarrier>() 
            select c
         ).ToArray();
      }
      #endregion

      /// <summary>
      /// Returns each found carrier's Title, which is its port name, in the order GetCarrier yields
      /// them.
      /// </summary>
      public static String[] GetCarrierNames(
       UInt16?       oVID = null,
       UInt16?       oPID = null)
      {
         ComCarrier[] aCarrier = GetCarrier();
         String[] aNames = new String[aCarrier.Length];
         for (int i = 0; i < aCarrier.Length; i++)
         {
            aNames[i] = aCarrier[i].Title;
         }
         return aNames;
      }

      /// <summary>
      /// Sends nCount bytes of aData starting at nOffset; returns true only when the lock was taken
      /// and the write completed.
      /// </summary>
      public bool Write(byte[] aData, int nOffset, int nCount)
      {
         bool bResult = false;

         this.InterfaceMutex(() =>
         {
            if (this.Port == null)
            {
               throw new IOException("Es besteht keine Verbindung.");
            }
            this.Port.Write(aData, nOffset, nCount);
            bResult = true; return;
         });

         return bResult;
      }

      /// <summary>
      /// Reads up to nCount bytes into aData at nOffset and returns how many arrived; 0 also means
      /// the lock was not obtained. If nothing arrives within ReadTimeout, Port.Read throws a
      /// TimeoutException, which propagates.
      /// </summary>
      public int Read(byte[] aData, int nOffset, int nCount)
      {
         int nResult = 0;

         this.InterfaceMutex(() =>
         {
            if (this.Port == null)
            {
               throw new IOException("Es besteht keine Verbindung.");
            }
            nResult = Port.Read(aData, nOffset, nCount);
            return;
         });

         return nResult;
      }
   }
}
