/*
 * Defines command bytes. An answer carries its command with the top bit set, so Answer(0x01) gives
 * 0x81 and Command(0x81) gives 0x01.
 */
namespace ZALLELOR.Map
{
    public class LanCommands
    {
        public const byte GetMapTile = 0x01;
        public const byte ClearRequests = 0x0C;

        public const byte AnswerMask = 0x80;

        public static byte Answer(byte byCommand)
        {
            return (byte)(byCommand | AnswerMask);
        }
        public static byte Command(byte byAnswer)
        {
            return (byte)(byAnswer & ~AnswerMask);
        }
    }
}
