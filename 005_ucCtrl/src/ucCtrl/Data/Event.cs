using System;
using System.IO;
using System.Linq;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.Data
{
    public abstract class Event : IMessage
    {
        public Event()
        {
        }

        public virtual string Name => "Event";

        /// <summary>
        /// ToString gives Name, so logs show the event kind. Subclasses that do not override Name
        /// print as "Event".
        /// </summary>
        public override string ToString() => Name;
    }


    public abstract class SysEvent : Event
    {
        private uint ID { get; }
        public BinaryReader Data { get; }
        public SysEvent(uint id, BinaryReader data)
        {
            ID = id;
            Data = data;
        }
        /// <summary>
        /// Eight upper case hex digits with leading zeros, e.g. ID 0x1A2B gives "00001A2B".
        /// </summary>
        public override string Name => string.Format("{0:X8}", ID);
    }

    public class CmdEvent : Event
    {
        public IucCtrlCmd Cmd { get; }
        public CmdEvent(IucCtrlCmd cmd)
        {
            Cmd = cmd;
        }
    }

    public class InProgresEvent : CmdEvent
    {
        public InProgresEvent(IucCtrlCmd cmd) : base(cmd) { }
        public override string Name => "InProgress";
    }

    public class DataStartEvent : CmdEvent
    {
        /// <summary>
        /// True only when a secure object was passed; the single argument constructor always gives
        /// false.
        /// </summary>
        public bool IsSecured => (SecureObject != null);
        public Object SecureObject { get; }
        public DataStartEvent(IucCtrlCmd cmd, object secureObject) : base(cmd)
        {
            SecureObject = secureObject;
        }
        public DataStartEvent(IucCtrlCmd cmd) :
            this(cmd, null)
        { }


        public override string Name => "DataStart";
    }

    /// <summary>
    /// Does not override Name, so it prints as "Event".
    /// </summary>
    public class DataEndEvent : CmdEvent
    {

        public uint TargetLength { get; }
        public DataEndEvent(IucCtrlCmd cmd, uint targetLength)
            : base(cmd)
        {
            TargetLength = targetLength;
        }


    }


    public class ChangeModeEvent : Event
    {

        /// <summary>
        /// Command and Switch take 1 and 2 implicitly, so inserting a member before them shifts
        /// their byte values.
        /// </summary>
        public enum eReason : byte
        {
            /// <summary>
            /// we are the communication endpoint and requested the mode change by us.
            /// </summary>
            CurMode = 0,
            /// <summary>
            /// The command was send from the other comm endpoint
            /// and applying it originates to a normal mode change.
            /// </summary>
            Command,

            /// <summary>
            /// the message origniate from an mode transit command
            /// from the other endpoint . the reason is the predecessor-mode done.
            /// </summary>
            Switch,

        };

        
        public eReason Reason { get; }

        /// <summary>
        /// optional - the specific module originate to changed mode.
        /// no module is specified with 0xff.
        /// </summary>
        public byte Module { get; }

        public ChangeModeEvent( byte module,eReason reason)
        {
            Module = module;
            Reason = reason;
        }
    }

    public class DataTimeoutEvent : Event
    {
        public DataTimeoutEvent() { }
    }
}
