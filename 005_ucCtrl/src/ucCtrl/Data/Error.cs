/*
 * Base class for protocol error responses that carry a numeric ID. Each subclass maps itself to a
 * ProtocolException through Create, and Raise or RaiseIfError throw that exception.
 */
using System;

using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.Data
{
    public abstract class Error : IResponse
    {
        public uint ID { get; }
        public Error( uint id )
        {
            ID = id;
        }

        public abstract Protocol.ProtocolException Create();
        public override string ToString()
        {
            // The ID is shown as eight uppercase hex digits in brackets, for example 31 becomes
            // "[0000001F]".
            return string.Format("[{0:X8}]", ID);
        }

        public void Raise()
        {
            throw Create();
        }

        public static void RaiseIfError( IResponse response )
        {
            // Responses that are not an Error, null included, return without throwing.
            if (response is Error) throw (response as Error).Create();
        }


        /// <summary>
        /// The exception message is the error's bracketed ID. The type defaults to Failed.
        /// </summary>
        public abstract class Exception: Protocol.ProtocolException
        {
            public Exception( Error error ) : base( ucCtrlException.eType.Failed, error.ToString() )
            {
            }

            public Exception( Error error, ucCtrlException.eType type ) : base( type, error.ToString() )
            {
            }
        }
    }
}
