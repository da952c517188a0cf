/*
 * Defines the exception types the protocol layer throws, and the factory that picks a protocol
 * implementation from a carrier's version. Each concrete exception fixes its severity through the
 * ucCtrlException.eType passed to the base: timeouts, unsupported versions, unimplemented or
 * unsupported requests, invalid responses and unknown events are Fatal, while request and element
 * problems are Error. Factory.Create tries three version tests in a fixed order and throws
 * UnknownProtocolException when none matches, so callers get either a usable protocol object or a
 * Fatal exception.
 */
using SEE;
using System;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.V1.Protocol;
using ucCtrl.ucCtrl.V2.Protocol;

namespace ucCtrl.ucCtrl.Protocol
{
    /// <summary>
    /// Common base for protocol failures; derived classes choose the severity and whether a message
    /// or inner exception is carried.
    /// </summary>
    public abstract class ProtocolException : ucCtrlException
    {
        public ProtocolException(ucCtrlException.eType type) : base(type)
        {
        }
        public ProtocolException(ucCtrlException.eType type, string Message) : base(type, Message)
        {
        }
        public ProtocolException(ucCtrlException.eType type, string Message, Exception InnerExcepetion) : base(type, Message, InnerExcepetion)
        {

        }
        public ProtocolException(ucCtrlException.eType type, Exception InnerExcepetion) : base(type, InnerExcepetion)
        {

        }

        /// <summary>
        /// Prepends "ProtocolError : " to whatever message the base class produces, so every
        /// ProtocolException subclass reports with that prefix.
        /// </summary>
        public override string Message => "ProtocolError : " + base.Message;
    }
    /// <summary>
    /// Always Fatal; ucCtrlTransfer.HandleExceptionAsync retries only on this type while retries
    /// remain, and Retry throws a fresh one when none are left.
    /// </summary>
    public class ProtocolTimeoutException : ProtocolException 
    {
        public ProtocolTimeoutException() : base(ucCtrlException.eType.Fatal) { }
        public ProtocolTimeoutException(String Message) : base(ucCtrlException.eType.Fatal, Message) { }
        public ProtocolTimeoutException(String Message, Exception InnerExcepetion) : base(ucCtrlException.eType.Fatal, Message, InnerExcepetion) { }
        public ProtocolTimeoutException(Exception InnerExcepetion) : base(ucCtrlException.eType.Fatal, InnerExcepetion) { }
    }
    /// <summary>
    /// Error severity; ucCtrlDataTransfer raises it with "Invalid Data Transfer Size" when the
    /// sizes in the answer do not match the streams.
    /// </summary>
    public class RequestException : ProtocolException 
    {
        public RequestException() : base(ucCtrlException.eType.Error) { }
        public RequestException(string Message) : base(ucCtrlException.eType.Error, Message) { }
        public RequestException(string Message, Exception InnerExcepetion) : base(ucCtrlException.eType.Error, Message, InnerExcepetion) { }
    }
    public class ElementException : ProtocolException 
    {
        public ElementException() : base(ucCtrlException.eType.Error) { }
        public ElementException(string Message) : base(ucCtrlException.eType.Error, Message) { }
        public ElementException(string Message, Exception InnerExcepetion) : base(ucCtrlException.eType.Error, Message, InnerExcepetion) { }
    }
    public class UnknownProtocolException : ProtocolException
    {
        public UnknownProtocolException() : base(ucCtrlException.eType.Fatal, "Protocol Version not supported") { }
    }

    /// <summary>
    /// Abstract base whose subclasses choose the severity; unlike the fixed-severity types above,
    /// it has no constructor taking only an inner exception.
    /// </summary>
    public abstract class ModuleProtocolException : ProtocolException
    {
        public ModuleProtocolException(ucCtrlException.eType type) : base(type)
        {
        }
        public ModuleProtocolException(ucCtrlException.eType type, string Message) : base(type, Message)
        {
        }
        public ModuleProtocolException(ucCtrlException.eType type, string Message, Exception InnerExcepetion) : base(type, Message, InnerExcepetion)
        {

        }
    }
    /// <summary>
    /// Same shape as ModuleProtocolException, kept as a separate branch so callers can catch
    /// application-level and module-level protocol failures apart.
    /// </summary>
    public abstract class ApplicationProtocolException : ProtocolException
    {
        public ApplicationProtocolException(ucCtrlException.eType type) : base(type)
        {
        }
        public ApplicationProtocolException(ucCtrlException.eType type, string Message) : base(type, Message)
        {
        }
        public ApplicationProtocolException(ucCtrlException.eType type, string Message, Exception InnerExcepetion) : base(type, Message, InnerExcepetion)
        {

        }
    }
    /// <summary>
    /// Derives from ucCtrlException directly rather than ProtocolException, so its message does not
    /// get the "ProtocolError : " prefix and a catch for ProtocolException does not see it.
    /// </summary>
    public class UnexpectedApplicationException : ucCtrlException
    {
        public UnexpectedApplicationException() : base(ucCtrlException.eType.Error, "Unexcpected Application") { }
    }
    public class UnexpectedModuleException : ucCtrlException
    {
        public UnexpectedModuleException() : base(ucCtrlException.eType.Error, "Unexcpected Module") { }
    }

    public class RequestNotImplementedException : ProtocolException
    {
        public RequestNotImplementedException() : base(ucCtrlException.eType.Fatal, "Request not Implemented by Protocol") { }
    }
    public class RequestNotSupportedException : ProtocolException
    {
        public RequestNotSupportedException() : base(ucCtrlException.eType.Fatal, "Request not supported by Protocol") { }
        public RequestNotSupportedException(String msg) : base(ucCtrlException.eType.Fatal, msg) { }
    }

    public class InvalidResponseException : ProtocolException
    {
        public InvalidResponseException() : base(ucCtrlException.eType.Fatal, "Received Invalid Response") { }
        /// <summary>
        /// Embeds the response's string form in the message, so what the text shows depends on the
        /// response's ToString.
        /// </summary>
        public InvalidResponseException(IResponse response) : base(ucCtrlException.eType.Fatal, String.Format("Received Invalid Response {0}", response)) { }
    }

    public class UnknownEventException : ProtocolException
    {
        /// <summary>
        /// Keeps the offending event so a handler catching the exception can inspect what arrived.
        /// </summary>
        public Event Event { get; }

        public UnknownEventException(Event @event) : base(ucCtrlException.eType.Fatal, "Received Unkown Event")
        { Event = @event; }
    }



    public static class Factory
    {
        internal static ucCtrlProtocol Create(IucCtrlProtocolEventHandler ev, Carrier carrier)
        {
            // V2 is chosen when major and minor match its protocol version, so any patch level of
            // that version maps to ucCtrlProtocolV2.
            if (carrier.Version.IsCompatible(ucCtrlProtocolV2.Proto_Version, SEE.VersionExt.CompatibleValueMask.Major | SEE.VersionExt.CompatibleValueMask.Minor))
                return new ucCtrlProtocolV2(ev, carrier.Version);
            else if (ucCtrlProtocolV1Bolo.Bolo_ProtoVersion == carrier.Version)
                return new ucCtrlProtocolV1Bolo(ev, carrier.Version);
            else if (ucCtrlProtocolV1.Proto_Version.CheckCompatibility(carrier.Version, true, true, false))
                return new ucCtrlProtocolV1(ev, carrier.Version);
            else throw new UnknownProtocolException();
        }
    }
}
