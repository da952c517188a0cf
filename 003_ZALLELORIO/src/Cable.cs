/*
 * Connects one carrier and frame to two helpers that share a single mutex: a CarrierShake for
 * request and answer exchanges and a CarrierSniffer that reports incoming bytes. The sniffer's raw
 * bytes go straight to IncomingRawData. Its whole messages are sorted into error, event, debug or
 * control by the caller's classifier delegate and raised on the matching event. Handshakes and
 * direct writes must first take the mutex within 100 ms, so they take turns on the carrier.
 */
namespace ZALLELOR.IO {
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Threading;
    using System.ComponentModel;
    using System.Diagnostics;
    using Carrier;
    using Frame;

    public class Cable: IDisposable, INotifyPropertyChanged {
        /// <summary>
        /// When set, property notifications raised from a thread without access to this dispatcher
        /// are run synchronously on it; when null they are raised on the calling thread.
        /// </summary>
        public Dispatcher NotifyDispatcher;

//  Properties
//  ----------------------------------------------------------------------------
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private IFrame mFrame;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private ICarrier mCarrier;

        private CarrierShake Shake;
        private CarrierSniffer Sniffer;
        private DeclareDataTypeDelegate DeclareDataType;

//  Disposing
//  ----------------------------------------------------------------------------
        public void Dispose() {
            // Subscribers are dropped first, so messages that arrive during teardown reach no
            // handlers.
            IncomingRawData=null;
            IncomingError=null;
            IncomingEvent=null;
            IncomingDebug=null;
            IncomingControl=null;

            // The sniffer stops before the mutex that it may hold is closed.
            Sniffer.Dispose();
            Mutex.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string szPropertyName) {
            if(PropertyChanged==null) return;
            if(NotifyDispatcher!=null && !NotifyDispatcher.CheckAccess()) {
                // Invoke blocks until the nested call has run on the dispatcher thread, where
                // CheckAccess passes and the event is raised directly.
                NotifyDispatcher.Invoke(() => NotifyPropertyChanged(szPropertyName));
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }

        /// <summary>
        /// For () =&gt; Frame the body is a member access, so "Frame" is raised. A value-type
        /// property arrives wrapped in a Convert node, which is unwrapped first. A body that is not
        /// a property access raises nothing.
        /// </summary>
        protected void NotifyPropertyChanged(Expression<Func<object>> expression) {
            LambdaExpression oExpress=expression;
            MemberExpression oMemberExpress;

            if(oExpress.Body is UnaryExpression) {
                UnaryExpression ue=(UnaryExpression)(oExpress.Body);
                oMemberExpress=ue.Operand as MemberExpression;
            } else oMemberExpress=oExpress.Body as MemberExpression;

            if(oMemberExpress!=null) {
                PropertyInfo iPropertyInfo=oMemberExpress.Member as PropertyInfo;
                if(iPropertyInfo!=null) NotifyPropertyChanged(iPropertyInfo.Name);
            }
        }

//  Events
//  ----------------------------------------------------------------------------
        public IFrame Frame {
            get { return mFrame; }
            private set {
                mFrame=value;
                // The setter is only reached from the constructor, where PropertyChanged has no
                // subscribers yet, so this notification returns early.
                NotifyPropertyChanged(() => Frame);
            }
        }

        public ICarrier Carrier {
            get { return mCarrier; }
            private set {
                mCarrier=value;
                NotifyPropertyChanged(() => Carrier);
            }
        }

        public event IncomingRawDataDelegate IncomingRawData;
        private void RaiseRawData(byte[] aMessage) {
            if(IncomingRawData!=null) IncomingRawData(aMessage);
        }

        public event IncomingErrorMessageDelegate IncomingError;
        private void RaiseErrorMessage(byte[] aMessage) {
            if(IncomingError!=null) IncomingError(aMessage);
        }

        public event IncomingEventMessageDelegate IncomingEvent;
        private void RaiseEventMessage(byte[] aMessage) {
            if(IncomingEvent!=null) IncomingEvent(aMessage);
        }

        public event IncomingDebugMessageDelegate IncomingDebug;
        private void RaiseDebugMessage(byte[] aMessage) {
            if(IncomingDebug!=null) IncomingDebug(aMessage);
        }

        public event IncomingControlMessageDelegate IncomingControl;
        private void RaiseControlMessage(byte[] aMessage) {
            if(IncomingControl!=null) IncomingControl(aMessage);
        }

        /// <summary>
        /// Created with the object, so it exists before the constructor hands it to both helpers.
        /// </summary>
        private Mutex Mutex=new Mutex();

//  Creator
//  ----------------------------------------------------------------------------
        public Cable(ICarrier iCarrier, IFrame iFrame, DeclareDataTypeDelegate farDeclareDataType) {
            this.Frame=iFrame;
            this.Carrier=iCarrier;

            Shake=new CarrierShake(iCarrier, iFrame, farDeclareDataType);
            Sniffer=new CarrierSniffer(iCarrier, iFrame) { IsBreak=false };

            DeclareDataType=farDeclareDataType;

            // Shake, sniffer, HandShake and Write all lock this one instance.
            Sniffer.CarrierMutex=Shake.CarrierMutex=Mutex;

            // Messages the handshake itself receives come out through the same events as the
            // sniffer's classified messages. No error subscription is made here, so IncomingError
            // is raised only from the sniffer path.
            Shake.IncomingEventMessage+=RaiseEventMessage;
            Shake.IncomingDebugMessage+=RaiseDebugMessage;
            Shake.IncomingControlMessage+=RaiseControlMessage;

            Sniffer.NewData+=RaiseRawData;
            Sniffer.NewMessage+=SnifferNewMessage;
        }

        /// <summary>
        /// The classifier is called with null as its first argument. A message whose type is none
        /// of the four cases is dropped, and with no classifier every message is dropped.
        /// </summary>
        private void SnifferNewMessage(byte[] aMessage) {
            if(DeclareDataType==null) return;
            var oResult=DeclareDataType(null, aMessage);

            switch(oResult) {
                case MessageTypes.Error:    RaiseErrorMessage(aMessage); break;
                case MessageTypes.Event:    RaiseEventMessage(aMessage); break;
                case MessageTypes.Debug:    RaiseDebugMessage(aMessage); break;
                case MessageTypes.Control:  RaiseControlMessage(aMessage); break;
            }
        }

//  Helper
//  ----------------------------------------------------------------------------
        public byte[] HandShake(byte[] aRequest) {
            byte[] aAnswer;
            // On a 100 ms timeout it returns null without calling the handshake. The finally block
            // releases the mutex even if Do throws, on the same thread that acquired it, as a
            // Mutex requires.
            if(Mutex==null || Mutex.WaitOne(100)) try {
                aAnswer=Shake.Do(aRequest);
            } finally { if(Mutex!=null) Mutex.ReleaseMutex(); } else return null;

            return aAnswer;
        }

        public ShakeResults HandShake(byte[] aRequest, out byte[] aAnswer) {
            // On timeout the answer stays null and the result is MutexTimeOut, so callers can tell
            // a lock timeout apart from a handshake result.
            aAnswer=null;
            ShakeResults iResult;

            if(Mutex==null || Mutex.WaitOne(100)) try {
                iResult=Shake.TryDo(aRequest, out aAnswer);
            } finally { if(Mutex!=null) Mutex.ReleaseMutex(); } else return ShakeResults.MutexTimeOut;

            return iResult;
        }

        /// <summary>
        /// Returns false both when the mutex is not acquired within 100 ms and when the carrier
        /// write reports failure.
        /// </summary>
        public bool Write(byte[] aData) {
            bool bResult;

            if(Mutex==null || Mutex.WaitOne(100)) try {
                bResult=Carrier.Write(aData);
            } finally { if(Mutex!=null) Mutex.ReleaseMutex(); } else return false;

            return bResult;
        }
    }
}
