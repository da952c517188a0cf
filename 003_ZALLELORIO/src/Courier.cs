/*
 * Serialises a command Cable, and optionally a data Cable, behind a lock on the command cable
 * object, on top of each cable's own mutex. HandShakeData and TryHandShakeData subscribe to the
 * data cable's raw data, run the command handshake and unsubscribe, in that order. The collected
 * bytes are then passed to VerifyReceiveData before being returned. A data cable can be supplied
 * at construction or later through EnableDataCable. Property changes are raised on
 * NotifyDispatcher's thread when one is set.
 */
namespace ZALLELOR.IO {
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows.Threading;
    using System.ComponentModel;
    using System.Diagnostics;
    using Extensions;
    using Carrier;

    public class Courier: IDisposable, INotifyPropertyChanged {
        public Dispatcher NotifyDispatcher;

//  Properties
//  ----------------------------------------------------------------------------
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Cable mCmdCable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Cable mDataCable;

//  Disposing
//  ----------------------------------------------------------------------------
        public void Dispose() {
            // Clears the verification handlers. CmdCable is always disposed; DataCable only when
            // one was enabled.
            VerifyReceiveData=null;

            CmdCable.Dispose();
            if(DataCable!=null) DataCable.Dispose();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string szPropertyName) {
            if(PropertyChanged==null) return;
            if(NotifyDispatcher!=null && !NotifyDispatcher.CheckAccess()) {
                NotifyDispatcher.Invoke(() => NotifyPropertyChanged(szPropertyName));
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }

        /// <summary>
        /// All names are raised in a single dispatcher hop, one PropertyChanged event per name, in
        /// array order.
        /// </summary>
        public void NotifyPropertyChanged(string[] aPropertyNames) {
            if(PropertyChanged==null) return;
            if(NotifyDispatcher!=null && !NotifyDispatcher.CheckAccess()) {
                NotifyDispatcher.Invoke(() => NotifyPropertyChanged(aPropertyNames));
                return;
            }
            foreach(var szName in aPropertyNames) PropertyChanged(this, new PropertyChangedEventArgs(szName));
        }

        /// <summary>
        /// Same property-name extraction as in Cable, trying a plain member access before
        /// unwrapping a Convert node.
        /// </summary>
        protected void NotifyPropertyChanged(Expression<Func<Object>> oExpression) {
            MemberExpression oMemberExpress=oExpression.Body as MemberExpression;
            if(oMemberExpress==null) {
                UnaryExpression oUnaryExpression=oExpression.Body as UnaryExpression;
                oMemberExpress=oUnaryExpression!=null ? oUnaryExpression.Operand as MemberExpression : null;
            }
            
            if(oMemberExpress!=null) {
                PropertyInfo iPropertyInfo=oMemberExpress.Member as PropertyInfo;
                if(iPropertyInfo!=null) NotifyPropertyChanged(iPropertyInfo.Name);
            }
        }

//  Events
//  ----------------------------------------------------------------------------
        public Cable CmdCable {
            get { return mCmdCable; }
            set {
                mCmdCable=value;
                NotifyPropertyChanged(() => CmdCable);
            }
        }

        public Cable DataCable {
            get { return mDataCable; }
            set {
                mDataCable=value;
                // HasDataCable is derived from DataCable, so both names are announced together.
                NotifyPropertyChanged(new string[] {nameof(DataCable), nameof(HasDataCable)});
            }
        }
        public bool HasDataCable { get { return DataCable!=null; } }

        /// <summary>
        /// Filled only by EnableDataCable(ICarrier, ...). With several handlers, invoking this
        /// multicast bool delegate yields only the last handler's result.
        /// </summary>
        private event VerifyReceiveDataDelegate VerifyReceiveData;
        /// <summary>
        /// No handler means the data counts as valid.
        /// </summary>
        private bool RaiseVerifyReceiveData(byte[] aRequest, byte[] aAnswer, byte[] aRxData) {
            return VerifyReceiveData==null || VerifyReceiveData(aRequest, aAnswer, aRxData);
        }

//  Creator
//  ----------------------------------------------------------------------------
        public Courier(Cable oCmdCable) {
            CmdCable=oCmdCable;
        }

        public Courier(Cable oCmdCable, Cable oDataCable) {
            CmdCable=oCmdCable;
            DataCable=oDataCable;
        }

        public Courier(Carrier.ICarrier iCarrier, Frame.IFrame iFrame, DeclareDataTypeDelegate farDeclareDataType) : this(new Cable(iCarrier, iFrame, farDeclareDataType)) {}

//  Helper
//  ----------------------------------------------------------------------------
        public void EnableDataCable(Cable oDataCable) {
            DataCable=oDataCable;
        }

        // Use if data comes directly from the command cable and not an additional data cable
        public void EnableDataCable(Carrier.ICarrier iCarrier, VerifyReceiveDataDelegate farVerifyReceiveData) {
            VerifyReceiveData+=farVerifyReceiveData;
            EnableDataCable(new Cable(iCarrier, null, null));
        }

        public byte[] HandShake(byte[] aRequest) {
            // The lock on the CmdCable instance serialises Courier callers; inside it, the cable's
            // 100 ms mutex wait still applies.
            lock(CmdCable) return CmdCable.HandShake(aRequest);
        }

        public ShakeResults TryHandShake(byte[] aRequest, out byte[] aAnswer) {
            lock(CmdCable) return CmdCable.HandShake(aRequest, out aAnswer);
        }

        // Use if data comes back per command cable and needs an additional call
        public byte[] HandShakeData(byte[] aRequest) {
            // Collects everything the data cable raises during the handshake. Each chunk is
            // combined into aResult through AddArray. Without a data cable, aResult stays empty
            // and the verifier receives an empty array. The handshake answer itself is only passed
            // to verification, never returned.
            var aResult=new byte[0];

            lock(CmdCable) {
                // if can't listen for incomming data from a data cable then work only on the command cable
                IncomingRawDataDelegate fDataCable=(aData => { aResult=aResult.AddArray(aData); });
                // Enable data cable - listen for incomming data
                if(DataCable!=null) DataCable.IncomingRawData+=fDataCable;
                byte[] aAnswer;
                // The finally removes the handler even when HandShake throws, so later raw data is
                // not added to this call's buffer.
                try { aAnswer=CmdCable.HandShake(aRequest); }
                finally { if(DataCable!=null) DataCable.IncomingRawData-=fDataCable; }

                // Verification runs even when aAnswer is null, for example after a mutex timeout.
                if(!RaiseVerifyReceiveData(aRequest, aAnswer, aResult)) throw new CarrierException("Die Prüfung der empfangenen Daten hat ergeben das die daten nicht gültig und/oder unvollständig sind.");
            }

            return aResult;
        }

        public ShakeResults TryHandShakeData(byte[] aRequest, out byte[] aReceiveData) {
            // Any exception becomes Error. aReceiveData stays empty unless the handshake succeeds
            // and verification passes; a failed verification returns ReceiveError.
            var iResult=ShakeResults.Undefined;
            // The data is gathered in the local aResult and copied out only after successful
            // verification. Other non-Success results, such as MutexTimeOut, are returned
            // unchanged with empty data.
            aReceiveData=new byte[0];

            lock(CmdCable) {
                try {
                    var aResult=new byte[0];
                    // if can't listen for incomming data from a data cable then work only on the command cable
                    IncomingRawDataDelegate fDataCable=(aData => { aResult=aResult.AddArray(aData); });
                    // Enable data cable - listen for incomming data
                    if(DataCable!=null) DataCable.IncomingRawData+=fDataCable;
                    byte[] aAnswer;
                    iResult=CmdCable.HandShake(aRequest, out aAnswer);
                    if(DataCable!=null) DataCable.IncomingRawData-=fDataCable;

                    if(iResult==ShakeResults.Success) {
                        if(RaiseVerifyReceiveData(aRequest, aAnswer, aResult)) aReceiveData=aResult;
                        else iResult=ShakeResults.ReceiveError;
                    }
                } catch { iResult=ShakeResults.Error; }
            }

            return iResult;
        }

        /// <summary>
        /// Writes go only to the command cable and do not touch the data cable.
        /// </summary>
        public bool Write(byte[] aCommand) {
            lock(CmdCable) return CmdCable.Write(aCommand);
        }
    }
}
