/*
 * Defines the device-control exception hierarchy. Each concrete exception fixes a severity
 * category: setup problems are Error, connect problems and missing keys are Failed, disconnection
 * is DeviceGone and a wrong mode is Fatal. The base class puts that category into every message,
 * so callers can read the severity from the text or switch on Type.
 */
using System;
using SEE.Cryptography;

namespace ucCtrl.ucCtrl
{
    public abstract class ucCtrlException : SEE.SEException
    {
        public enum eType
        {
            Error,
            Failed,
            DeviceGone,
            Fatal
        }

        /// <summary>
        /// The message is built as "[category] message", followed by the inner exception's message
        /// in parentheses when there is one. For example, Type Failed with message "x" and inner
        /// message "y" gives "[Failed] x(y)".
        /// </summary>
        public override string Message { get { var mess = "["+Enum.GetName(typeof(eType), Type) +"] "+ base.Message; if (InnerException != null) mess += "(" + InnerException?.Message + ")"; return mess; } }

        public eType Type { get; }

        /// <summary>
        /// Every constructor only stores the category and forwards the other arguments to the base
        /// class, so Type is fixed once the exception is created.
        /// </summary>
        public ucCtrlException(eType type) { Type = type; }
        public ucCtrlException(eType type, string Message) : base(Message) { Type = type; }
        public ucCtrlException(eType type, string Message, Exception InnerExcepetion) : base(Message, InnerExcepetion) { Type = type; }
        public ucCtrlException(eType type, Exception InnerExcepetion) : base(InnerExcepetion) { Type = type; }
    }

    public class ucCtrlSetupException : ucCtrlException
    {
        public ucCtrlSetupException() : base(eType.Error) { }
        public ucCtrlSetupException(string Message) : base(eType.Error, Message) { }
        public ucCtrlSetupException(string Message, Exception InnerExcepetion) : base(eType.Error, Message, InnerExcepetion) { }
    }


    public class ucCtrlDeviceSetupException : ucCtrlException
    {

        public ucCtrlDeviceSetupException() : base(eType.Error) { }
        public ucCtrlDeviceSetupException(string Message) : base(eType.Error, Message) { }
        public ucCtrlDeviceSetupException(string Message, Exception InnerExcepetion) : base(eType.Error, Message, InnerExcepetion) { }
    }

    public class ucCtrlDeviceConnectException : ucCtrlException
    {

        public ucCtrlDeviceConnectException() : base(eType.Failed) { }
        public ucCtrlDeviceConnectException(string Message) : base(eType.Failed, Message) { }
        public ucCtrlDeviceConnectException(string Message, Exception InnerExcepetion) : base(eType.Failed, Message, InnerExcepetion) { }
    }

    public class ucCtrlDeviceConnectKeyMissingException : ucCtrlException
    {
        /// <summary>
        /// The message names the key as "Name:Version", and keyID is dereferenced while the
        /// exception is being built.
        /// </summary>
        public ucCtrlDeviceConnectKeyMissingException(IKeyID keyID) : base(eType.Failed, "Key " + keyID.Name + ":" + keyID.Version + " not found in system") { }
    }

    public class ucCtrlDeviceDisconnectedException : ucCtrlException
    {

        /// <summary>
        /// Both constructors use the fixed text "DeviceDisconnected", so Message reads
        /// "[DeviceGone] DeviceDisconnected", plus the inner message when one is given.
        /// </summary>
        public ucCtrlDeviceDisconnectedException() : base(eType.DeviceGone, "DeviceDisconnected") { }
        public ucCtrlDeviceDisconnectedException(Exception InnerExcepetion) : base(eType.DeviceGone, "DeviceDisconnected", InnerExcepetion) { }
    }

    public class WrongModeException : ucCtrlException
    {
        public WrongModeException() : base(eType.Fatal, "Device not in desired Mode") { }
    }
}
