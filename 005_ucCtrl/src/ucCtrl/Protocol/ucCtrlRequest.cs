/*
 * Builds a request payload in memory: a BinaryWriter bound to its own MemoryStream, with the
 * command written first and then either the fill callback's output or a raw byte array.
 */
using System;
using System.IO;

namespace ucCtrl.ucCtrl.Protocol
{
    public class ucCtrlRequest : BinaryWriter
    {
        internal MemoryStream Stream { get; }
        public IucCtrlCmd Cmd { get; }
        public uint Length => (uint)Stream.Length;

        public ucCtrlRequest(Action<BinaryWriter> fill) : this(null, fill) { }
        public ucCtrlRequest(IucCtrlCmd cmd, Action<BinaryWriter> fill) : this(cmd)
        {
            fill(this);
        }
        public ucCtrlRequest(IucCtrlCmd cmd = null)
        {
            Stream = new MemoryStream();
            Cmd = cmd;
            base.OutStream = Stream;

            // The command goes in before any data, so fill callbacks and the data overload append
            // after it; Length counts all bytes written.
            if (cmd != null)
            {
                cmd.CopyTo(this);
            }
        }

        public ucCtrlRequest(IucCtrlCmd cmd, byte[] data) : this(cmd)
        {
            Write(data);
        }
    }
}
