/*
 * Represents a protocol command as a single byte. It can be built from a byte or read from a
 * reader or stream, is written back as that one byte, and is compared with other commands by byte
 * value. Bit 7 and the fixed values 0x8F and 0x8E drive the answer, error and event checks.
 */
using System.IO;
using ucCtrl.ucCtrl.Protocol;


namespace ucCtrl.ucCtrl.V1.Protocol
{
    public class ucCtrlCmdV1 : IucCtrlCmd
    {
        public byte Cmd;

        /// <summary>
        /// A new one-element array is built on each access, so changing it does not alter Cmd.
        /// </summary>
        public byte[] Data => new[] {Cmd};
        public uint Size { get; } = sizeof(byte);


        public ucCtrlCmdV1(byte cmd)
        {
            Cmd = cmd;
        }

        public ucCtrlCmdV1(BinaryReader reader) : this(reader.ReadByte())
        {
        }

        public ucCtrlCmdV1(MemoryStream stream) : this(new BinaryReader(stream))
        {
        }

        public void ParseFrom(BinaryReader reader)
        {
            Cmd = reader.ReadByte();
        }

        public void CopyTo(BinaryWriter writer)
        {
            writer.Write(Cmd);
        }

        public bool IsAnswer(IucCtrlCmd req)
        {
            if (req is ucCtrlCmdV1)
            {
                ucCtrlCmdV1 rCmd = req as ucCtrlCmdV1;

                // Example: with Cmd 0x05 the test is 0x85 == request Cmd, so a request byte of
                // 0x85 matches and a request byte of 0x05 does not.
                if ((Cmd | 0x80) == rCmd.Cmd)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsError()
        {
            return 0x8F == Cmd;
        }

        public bool IsEvent()
        {
            return 0x8E == Cmd;
        }
        public bool IsSame(IucCtrlCmd cmd_req)
        {
            ucCtrlCmdV1 icmd = cmd_req as ucCtrlCmdV1;
            // The as cast yields null for any other command type, so such commands are never the
            // same as this one.
            if(icmd != null && Cmd == icmd.Cmd)
            {
                return true;
            }

            return false;
        }
    }
}
