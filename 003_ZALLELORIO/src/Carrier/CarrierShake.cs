/*
 * Runs a request/response exchange over an ICarrier. Each attempt writes the request, wrapped by
 * the IFrame when one is set, then polls the carrier, gathers the bytes in a fixed 8192-byte
 * buffer and takes messages out through the frame. The DeclareDataType delegate classifies each
 * message: Answer and Error end the exchange, Wait pushes the overall deadline out, and Event,
 * Debug and Control are handed to the matching events while waiting goes on. WaitTime is split
 * evenly over TryCount attempts, and an optional CarrierMutex serializes whole exchanges. Property
 * setters raise PropertyChanged, marshalled to NotifyDispatcher when it is set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

using ZALLELOR.IO.Frame;

using Static=ZALLELOR.Extensions;

namespace ZALLELOR.IO.Carrier
{
   public class CarrierShake
      : INotifyPropertyChanged
   {
      /// <summary>
      /// When set, PropertyChanged is raised on this dispatcher's thread; when null, handlers run
      /// on whichever thread changed the property.
      /// </summary>
      public Dispatcher NotifyDispatcher;

      #region public event PropertyChangedEventHandler PropertyChanged;

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// A call from a thread without dispatcher access re-enters this method through a synchronous
      /// Invoke. The caller blocks until the handlers have run on the dispatcher thread, where
      /// CheckAccess then succeeds and the event fires directly.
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
      /// Resolves the property name from a lambda such as () =&gt; TryCount. A value-type property
      /// boxed to Object shows up as a Convert UnaryExpression whose operand is the member access,
      /// so it is unwrapped first. A member that is a field rather than a property raises nothing.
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
            var propInfo = membExpression.Member as System.Reflection.PropertyInfo;
            if (propInfo != null)
            {
               this.NotifyPropertyChanged(propInfo.Name);
            }
         }
      }
      #endregion

      #region public IFrame Frame { get; }

      private ZALLELOR.IO.Frame.IFrame mFrame;

      public ZALLELOR.IO.Frame.IFrame Frame
      {
         get { return this.mFrame; }
         private set
         {
            this.mFrame = value;
            this.NotifyPropertyChanged(() => this.Frame);
         }
      }
      #endregion

      #region public ICarrier Carrier { get; }

      private ICarrier mCarrier;

      public ICarrier Carrier
      {
         get { return this.mCarrier; }
         private set
         {
            this.mCarrier = value;
            this.NotifyPropertyChanged(() => this.Carrier);
         }
      }
      #endregion

      #region public TimeSpan WaitTime { get; set; }

      /// <summary>
      /// Total time budget for Do and TryDo when no wait time is passed in; the same span is also
      /// the timeout for acquiring CarrierMutex.
      /// </summary>
      private TimeSpan mWaitTime = TimeSpan.FromMilliseconds(1000);

      public TimeSpan WaitTime
      {
         get 
         { 
            return this.mWaitTime; 
         }
         set
         {
            this.mWaitTime = value;
            this.NotifyPropertyChanged(() => WaitTime);
         }
      }
      #endregion

      #region public int TryCount { get; set; }

      /// <summary>
      /// Number of write attempts within the wait time. The wait time is divided by this value to
      /// get each attempt's listening window; for example, 1000 ms over 3 tries gives about 333 ms
      /// per try.
      /// </summary>
      private int mTryCount = 3;

      public int TryCount
      {
         get 
         { 
            return this.mTryCount; 
         }
         set
         {
            this.mTryCount = value;
            this.NotifyPropertyChanged(() => TryCount);
         }
      }
      #endregion

      #region public int BufferCount { get; }

      /// <summary>
      /// Fill level of Buffer: only the first BufferCount bytes hold received data that has not yet
      /// been returned.
      /// </summary>
      private int mBufferCount;

      public int BufferCount
      {
         get
         {
            return this.mBufferCount;
         }
         private set
         {
            this.mBufferCount = value;
            this.NotifyPropertyChanged(() => this.BufferCount);
         }
      }
      #endregion

      #region public Byte[] Buffer { get; }

      /// <summary>
      /// Collects raw carrier bytes across successive Read calls so that data arriving in pieces
      /// can be examined together.
      /// </summary>
      private Byte[] mBuffer = new Byte[8192];

      public Byte[] Buffer
      {
         get 
         { 
            return this.mBuffer; 
         }
         private set
         {
            this.mBuffer = value;
            this.NotifyPropertyChanged(() => this.Buffer );
         }
      }

      #endregion

      #region public Mutex CarrierMutex { get; set; }

      /// <summary>
      /// Optional lock held for a whole exchange in Do and TryDo; when it is null no locking is
      /// done. A Mutex is owned by the thread that acquires it, so it is released in the same call
      /// that took it.
      /// </summary>
      private Mutex mCarrierMutex;

      public Mutex CarrierMutex
      {
         get 
         { 
            return this.mCarrierMutex; 
         }
         set
         {
            this.mCarrierMutex = value;
            this.NotifyPropertyChanged(() => CarrierMutex);
         }
      }
      #endregion

      #region public DeclareDataTypeDelegate DeclareDataType { get; }

      /// <summary>
      /// Called with the request and each received message; its MessageTypes result decides whether
      /// an exchange ends, is extended or keeps waiting. Without it, received data is never
      /// classified and every exchange runs until it times out.
      /// </summary>
      private DeclareDataTypeDelegate mDeclareDataType;

      public DeclareDataTypeDelegate DeclareDataType
      {
         get 
         { 
            return this.mDeclareDataType; 
         }
         private set
         {
            this.mDeclareDataType = value;
         }
      }
      #endregion

      #region public event IncomingEventMessageDelegate IncomingEventMessage;

      public event IncomingEventMessageDelegate IncomingEventMessage;

      /// <summary>
      /// Handler exceptions are swallowed here, so a failing subscriber cannot abort an exchange
      /// that is still waiting for its answer.
      /// </summary>
      private void RaiseEvent(Byte[] aMessage)
      {
         try
         {
            if (this.IncomingEventMessage != null)
            {
               IncomingEventMessage(aMessage);
            }
         }
         catch (Exception iException)
         {
         }
      }
      #endregion

      #region public event IncomingDebugMessageDelegate IncomingDebugMessage;

      public event IncomingDebugMessageDelegate IncomingDebugMessage;

      /// <summary>
      /// Same swallowing rule as RaiseEvent, for messages classified as Debug.
      /// </summary>
      private void RaiseDebug(Byte[] aMessage)
      {
         try
         {
            if (this.IncomingDebugMessage != null)
            {
               IncomingDebugMessage(aMessage);
            }
         }
         catch (Exception iException)
         {
         }
      }
      #endregion

      #region public event IncomingControlMessageDelegate IncomingControlMessage;

      public event IncomingControlMessageDelegate IncomingControlMessage;

      /// <summary>
      /// Same rule again, for messages classified as Control.
      /// </summary>
      private void RaiseControl(Byte[] aMessage)
      {
         try
         {
            if (IncomingControlMessage != null)
            {
               IncomingControlMessage(aMessage);
            }
         }
         catch (Exception iException)
         {
         }
      }
      #endregion

      #region public CarrierShake(ICarrier iCarrier, ZALLELOR.IO.Frame.IFrame iFrame, DeclareDataTypeDelegate farIncomingDataType)

      /// <summary>
      /// The frame may be null, in which case requests go out as they are and received bytes are
      /// returned as they arrive. The carrier is used by every Write and Read and must not be null
      /// for Do or TryDo to work.
      /// </summary>
      public CarrierShake(
       ICarrier iCarrier,
       ZALLELOR.IO.Frame.IFrame iFrame,
       DeclareDataTypeDelegate farIncomingDataType)
      {
         this.Frame = iFrame;
         this.Carrier = iCarrier;
         DeclareDataType = farIncomingDataType;
      }
      #endregion

      /// <summary>
      /// Dieser Private Hilfsroutine baut den gültigen Rahmen um die Daten-Datagram
      /// und schreibt diese dann auf die Leitung.
      /// </summary>
      /// <param name="aRequest"></param>
      private void Write(Byte[] aRequest)
      {
         Byte[] aFrame = aRequest;

         if (this.Frame != null)
         {
            aFrame = this.Frame.MakeFrame(aRequest);
         }
         this.Carrier.Write(aFrame);
      }

      /// <summary>
      /// Dieser Private Hilfsroutine extrahiert gültige Rahmen aus dem empfangenen Datastream,
      /// einfach weil mehrere Rahmen empfangen worden sein können 
      /// oder von vornherein nicht sicher ist, ob alle vollständig empfangen wurden.
      /// </summary>
      /// <returns></returns>
      private Byte[] Read()
      {
         // The carrier's current bytes are appended after the BufferCount bytes already held.
         Byte[] aFrame = this.Carrier.Read();

         if (aFrame.Length != 0)
         {
            // The copy is capped at the space left in Buffer.
            Array.Copy(aFrame, 
                       0, 
                       this.Buffer, 
                       this.BufferCount,
                       Math.Min(aFrame.Length, 
                                this.Buffer.Length - this.BufferCount));

            this.BufferCount += aFrame.Length;

            // Once more than half the buffer (4096 of 8192 bytes) is filled, the held bytes are
            // dropped. For example, 4000 held plus 200 received makes 4200, so the count resets to
            // 0 and this call returns an empty array.
            if (this.BufferCount > this.Buffer.Length / 2)
            {
               this.BufferCount = 0;
            }
         }
         Byte[] aReceive = new Byte[0];

         if (this.BufferCount > 0)
         {
            // ExtractMsg receives the fill level by reference, and whatever count it leaves in
            // nOffset becomes the new BufferCount for the next call.
            if (this.Frame != null)
            {
               Int32 nOffset = this.BufferCount;
               aReceive = this.Frame.ExtractMsg(this.Buffer, ref nOffset, true);
               this.BufferCount = nOffset;
            }
            else
            {
               // Without a frame, every held byte is returned as one message and the buffer is
               // emptied.
               aReceive = Static.ArrayExtension.SubArray(this.Buffer, 0, this.BufferCount);
               this.BufferCount = 0;
            }
         }
         return aReceive;
      }

      #region public Byte[] Do(Byte[] aData)

      /// <summary>
      /// Dieser Routine uebernimmt die Datagram-Daten und baut den gueltigen,
      /// entsprechenden Rahmen drum, schreibt die dann auf die Leitung.
      /// und versucht ma voedfinierte Anzahl bis ein Faehlschlag oder eine gualtige
      /// Antwort (Answer, Error, ...) empfangen wird.
      /// </summary>
      /// <param name="aRequest"></param>
      /// <returns></returns>
      public Byte[] Do(Byte[] aRequest)
      {
         // Uses the WaitTime property as the total budget; the result is null when no Answer or
         // Error arrives in time.
         return this.Do(aRequest, this.WaitTime);
      }

      /// <summary>
      /// Same exchange as Do, but it reports the outcome as a ShakeResults value and hands the
      /// received message back through aAnswer.
      /// </summary>
      public ShakeResults TryDo(Byte[] aRequest, out Byte[] aAnswer)
      {
         return this.TryDo(aRequest, out aAnswer, this.WaitTime);
      }

      public Byte[] Do(Byte[] aRequest, TimeSpan oWaitTime)
      {
         // Absolute deadline for the whole exchange. A Wait message moves it forward, while the
         // number of attempts stays fixed.
         DateTime iWaitUntil = DateTime.Now + oWaitTime;

         // Listening window per attempt; for example, 1000 ms with TryCount 3 gives 333.3 ms.
         TimeSpan iExitTimeSpan = TimeSpan.FromMilliseconds(oWaitTime.TotalMilliseconds / TryCount);

         // If the mutex is not obtained within oWaitTime, nothing is written and the method
         // returns null.
         if (CarrierMutex == null || CarrierMutex.WaitOne(oWaitTime))
         {
            try
            {
               // The pre-decrement loop runs at most TryCount times (3 gives 2, 1, 0) and stops
               // earlier once the deadline has passed.
               Int32 nTryCount = TryCount;

               while (--nTryCount >= 0
               && DateTime.Now < iWaitUntil)
               {
                  // Each attempt starts with an empty buffer, so bytes left over from the previous
                  // attempt are not matched against the resent request.
                  this.BufferCount = 0;

                  this.Write(aRequest);

                  DateTime iExitUntil = DateTime.Now + iExitTimeSpan;

                  // Polls until this attempt's window or the overall deadline runs out. When the
                  // window ends first and tries remain, the outer loop writes the request again.
                  do
                  {
                     Byte[] aReceive = this.Read();

                     if (aReceive.Length != 0
                     && DeclareDataType != null)
                     {
                        // A continue inside this switch belongs to the do-while, so it jumps
                        // straight to the loop condition and skips the 10 ms sleep. After any
                        // classified message, the carrier is therefore read again at once.
                        switch (DeclareDataType(aRequest, aReceive))
                        {
                           //empfangener Rahmen sequentiell nichts vergleichbares
                           case MessageTypes.Undefined: continue;

                           //gültige Antwort auf einen Auftrag, Report oder Error
                           case MessageTypes.Answer:
                           case MessageTypes.Error: return aReceive;
                           // Wait resets the overall deadline but not iExitUntil. The current
                           // attempt still ends at its window, and the next attempt resends the
                           // request.
                           case MessageTypes.Wait: iWaitUntil = DateTime.Now + oWaitTime; continue;
                           case MessageTypes.Event: this.RaiseEvent(aReceive); continue;
                           case MessageTypes.Debug: this.RaiseDebug(aReceive); continue;
                           case MessageTypes.Control: this.RaiseControl(aReceive); continue;
                           default: continue;
                        }
                     }
                     // Reached only when nothing was received or no classifier is set; the short
                     // sleep keeps the poll from spinning.
                     Thread.Sleep(10);

                  } while (DateTime.Now < iExitUntil
                         && DateTime.Now < iWaitUntil);
               }
               //Leitungsfehler oder Wartezeit abgelaufen, Prüfe und speichere den Ausgang.
            }
            finally
            {
               // Released in finally, so an exception from the carrier, frame or classifier still
               // frees the mutex before it propagates to the caller.
               if (CarrierMutex != null)
               {
                  CarrierMutex.ReleaseMutex();
               }
            }
         }
         // Reached on timeout, when the tries are used up, or when the mutex was not obtained.
         return null;
      }

      /// <summary>
      /// Dieser Routine uebernimmt die Datagram-Daten und baut den gueltigen Rahmen drum, 
      /// schreibt die auf die Leitung und optional versucht die Routine
      /// so lange die gueltige Antwort zu erkennen, wie in p2 Millisekunden g7esetzt dauert.
      /// </summary>
      /// <param name="aRequest"></param>
      /// <returns></returns>
      public ShakeResults TryDo(Byte[] aRequest, out Byte[] aAnswer, TimeSpan oWaitTime)
      {
         // aAnswer stays an empty array unless an Answer or Error message arrives.
         aAnswer = new Byte[0];

         DateTime iWaitUntil = DateTime.Now + oWaitTime;

         TimeSpan iExitTimeSpan = TimeSpan.FromMilliseconds(oWaitTime.TotalMilliseconds / TryCount);

         if (CarrierMutex == null || CarrierMutex.WaitOne(oWaitTime))
         {
            try
            {
               Int32 nTryCount = TryCount;

               while (--nTryCount >= 0
               && DateTime.Now < iWaitUntil)
               {
                  this.BufferCount = 0;

                  this.Write(aRequest);

                  DateTime iExitUntil = DateTime.Now + iExitTimeSpan;

                  do
                  {
                     Byte[] aReceive = this.Read();

                     if (aReceive.Length != 0
                     && DeclareDataType != null)
                     {
                        // Unlike Do, Answer and Error are told apart here: Answer yields Success
                        // and Error yields ReceiveError, both with the message in aAnswer.
                        switch (DeclareDataType(aRequest, aReceive))
                        {
                           //empfangener Rahmen sequentiell nichts vergleichbares
                           case MessageTypes.Undefined:
                              continue;
                           //gültige Antwort auf einen Auftrag, Report oder Error
                           case MessageTypes.Answer:
                              aAnswer = aReceive;
                              return ShakeResults.Success;
                           case MessageTypes.Wait:
                              //verlängere den Ablauf
                              iWaitUntil = DateTime.Now + oWaitTime;
                              continue;
                           case MessageTypes.Error:
                              aAnswer = aReceive;
                              return ShakeResults.ReceiveError;
                           case MessageTypes.Event:
                              this.RaiseEvent(aReceive);
                              continue;
                           case MessageTypes.Debug:
                              this.RaiseDebug(aReceive);
                              continue;
                           case MessageTypes.Control:
                              this.RaiseControl(aReceive);
                              continue;
                           default:
                              continue;
                        }
                     }
                     Thread.Sleep(10);

                  } while (DateTime.Now < iExitUntil
                         && DateTime.Now < iWaitUntil);
               }
               //Leitungsfehler oder Wartezeit abgelaufen, Prüfe und speichere den Ausgang.
               return ShakeResults.ReceiveTimeOut;
            }
            catch
            {
            }
            finally
            {
               if (CarrierMutex != null)
               {
                  CarrierMutex.ReleaseMutex();
               }
            }
         }
         // Reached when the mutex was not obtained, and also after any exception inside the
         // exchange has been caught above. Failures of the carrier, frame or classifier therefore
         // show up as Error instead of propagating.
         return ShakeResults.Error;
      }
      #endregion
   }
}
