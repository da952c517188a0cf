/*
 * A command with a size and raw bytes, parsed from or copied to binary streams, matched against a
 * request and tested for being an error or an event.
 */
using System.IO;

namespace ucCtrl.ucCtrl.Protocol
{
    public interface IucCtrlCmd
    {
        uint Size { get; }
        byte[] Data { get; }

        void ParseFrom(BinaryReader reader);
        void CopyTo(BinaryWriter writer);

        bool IsAnswer(IucCtrlCmd cmd_req);
        bool IsSame(IucCtrlCmd cmd_req);

        bool IsError();
        bool IsEvent();
    }
}
