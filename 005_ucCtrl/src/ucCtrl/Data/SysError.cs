using System;
using System.IO;
using System.Linq;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.Data
{
    /// <summary>
    /// request could not be completed due to some undefined reason.
    /// instead of SysError check for busy and ignore commands
    /// </summary>
    public class UndefError : Error
    {

        // Create
        public override ProtocolException Create() => new Exception(this);
        /// <summary>
        /// The constructor is internal, so outside code gets this exception only through Create.
        /// </summary>
        public class Exception : Error.Exception
        {
            internal Exception(UndefError error) : base(error) { }           
        }


        // Data read from protocol
        public BinaryReader Data { get; }

        // Ctor
        public UndefError(uint ID, BinaryReader data)
            : base(ID)
        {
            // UndefError keeps the raw reader instead of a decoded message string.
            Data = data;
        }
    }


    /// <summary>
    /// Base for error replies with a text message. Each subclass supplies a fixed StdMessage and a
    /// nested Exception type that Create returns, so callers can catch each kind of error
    /// separately.
    /// </summary>
    public abstract class SysError : Error
    {
        /// <summary>
        /// Example: a TimeoutError with message "bus stall" gives "(Timeout): bus stall".
        /// </summary>
        public string MessageValue => "(" + StdMessage + "): " + Message;
        public abstract string StdMessage { get; }
        public string Message { get; }

        public SysError(uint ID, string message)
            :base (ID)
        {
            Message = message;
        }


        /// <summary>
        /// Adds the formatted message after the base text, separated by a colon.
        /// </summary>
        public override string ToString() => base.ToString() + ":" + MessageValue;


        // Exception
        public abstract class Exception : Error.Exception
        {
            /// <summary>
            /// Abstract, so only the specific nested exception of each subclass is ever thrown.
            /// </summary>
            public Exception(SysError error) : base(error) { }
            public Exception(SysError error, ucCtrlException.eType type) : base(error, type) { }
        }


    }

    /// <summary>
    /// the antenna panel does not allow any communication at this moment because some PHY connectivity problems
    /// the cause are connection losses and/or failed connection attempts may vary from interface to interface. or it can
    /// be maintenance activity.
    /// </summary>
    public class ConnectionError : SysError
    {

        // Create
        public override ProtocolException Create() => new Exception(this);
        /// <summary>
        /// Fixed prefix shown in MessageValue for every connection error.
        /// </summary>
        public override string StdMessage => "Connection Handling Error";
        /// <summary>
        /// Catch this type to handle connectivity problems apart from the other system errors.
        /// </summary>
        public class Exception : SysError.Exception
        {
            public Exception(ConnectionError error) : base(error) { }
        }


        // Ctor
        public ConnectionError(uint ID, string message)
            : base(ID, message)
        {
        }

    }



    /// <summary>
    /// addressed module/sub module or any other unit was not found. metod and code should try something with lower levels.
    /// </summary>
    public class IndexOutOfRangeError : SysError
    {

        // Create
        public override ProtocolException Create() => new Exception(this);

        /// <summary>
        /// Fixed prefix shown in MessageValue for every index error.
        /// </summary>
        public override string StdMessage => "Index Out Of Range";

        /// <summary>
        /// Catch this type to fall back to a lower addressing level when a unit is not found.
        /// </summary>
        public class Exception : SysError.Exception
        {
            public Exception(IndexOutOfRangeError error) : base(error) { }
        }


        // Ctor
        public IndexOutOfRangeError(uint ID, string message)
            : base(ID, message)
        {
        }

    }


    /// <summary>
    /// the request protocol payload content is invalid, the payload size is not what expected by the protocol, or some protocol
    /// protocol parameters within the payload or inside the command are invalid.
    ///  it may be addressed to a non-existent map address, or set a non-existent channel id, or start timeout was set
    /// but a missing key value pair was assumed.
    /// </summary>
    public class InvalidRequestedError : SysError
    {

        // Create
        public override ProtocolException Create() => new Exception(this);
        /// <summary>
        /// Fixed prefix shown in MessageValue for every invalid request.
        /// </summary>
        public override string StdMessage => "Invalid Request";
        public class Exception : SysError.Exception
        {
            public Exception(InvalidRequestedError error) : base(error) { }
        }


        // Ctor
        public InvalidRequestedError(uint ID, string message)
            : base(ID, message)
        {
        }

    }


    // request for unimplemented functionality.
    public class NotImplementedError : SysError
    {


        // Create
        public override ProtocolException Create() => new Exception(this);
        /// <summary>
        /// Fixed prefix shown in MessageValue for requests the device does not implement.
        /// </summary>
        public override string StdMessage => "Not Implemented";
        public class Exception : SysError.Exception
        {
            public Exception(NotImplementedError error) : base(error) { }
        }

        // Ctor
        public NotImplementedError(uint ID, string message)
            : base(ID, message)
        {
        }




    }


    /// <summary>
    /// request was failed to get handled. it could be for example trying to reboot to firmware i dual firmware
    /// scenario where the other firmware is corrupt and does not pass the verification. otherwise a fatal error of the
    /// antenna panel.
    /// </summary>
    public class FailedRequestError : SysError
    {

        // Create
        public override ProtocolException Create() => new Exception(this);
        /// <summary>
        /// Fixed prefix shown in MessageValue for failed requests.
        /// </summary>
        public override string StdMessage => "Request Failed";
        public class Exception : SysError.Exception
        {
            public Exception(FailedRequestError error) : base(error) { }
        }

        // Ctor
        public FailedRequestError(uint ID, string message)
            : base(ID, message)
        {
        }
    }


    /// <summary>
    /// request was send with a payload with size not fitting the protocol というか size of the command arguments. 
    /// it could be command stub bigger than a single packet, or it can be 
    /// a data package which wa already closed. or a non-closed data package which size exceeds the buffer size
    /// anyway the device must handle this case.
    /// </summary>
    public class InvalidPayloadSizeError : SysError
    {

        // Create
        public override ProtocolException Create() => new Exception(this);
        /// <summary>
        /// Fixed prefix shown in MessageValue for payload size errors.
        /// </summary>
        public override string StdMessage => "Invalid Payload Size";
        public class Exception : SysError.Exception
        {
            public Exception(InvalidPayloadSizeError error) : base(error) { }
        }



        public InvalidPayloadSizeError(uint ID, string message)
            : base(ID, message)
        {
        }

    }

    /// <summary>
    /// A timeout has occurred during some processing or communication operation. after that the device performed
    /// some recovery operation and continues to work properly.
    /// </summary>
    public class TimeoutError : SysError
    {

        // Create
        public override ProtocolException Create() => new Exception(this);
        /// <summary>
        /// Fixed prefix shown in MessageValue for timeouts reported by the device.
        /// </summary>
        public override string StdMessage => "Timeout";
        public class Exception : SysError.Exception
        {
            public Exception(TimeoutError error) : base(error) { }
        }




        public TimeoutError(uint ID, string message)
            : base(ID, message)
        {
        }

    }


    /// <summary>
    /// A runtime error has occurred within a module or the kernel. after that the device performed some recovery
    /// operation and continues to work properly. an event ID is recommended, and the event may be decoded by the text string.
    /// </summary>
    public class ApplicationError : SysError
    {

        // Create
        public override ProtocolException Create() => new Exception(this);
        /// <summary>
        /// Fixed prefix shown in MessageValue for runtime errors reported by the device.
        /// </summary>
        public override string StdMessage => "Application Error";
        public class Exception : SysError.Exception
        {
            public Exception(ApplicationError error) : base(error) { }
        }


        // Ctor
        public ApplicationError(uint ID, string message)
            : base(ID, message)
        {
        }

    }

}
