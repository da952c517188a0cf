/*
 * Flash layout of the device in pages. GetPageCount floors, so 600 bytes / 256 = 2, and a zero
 * pageSize throws on the division.
 */
namespace ucCtrl.UpdateIf.Bolo.Protocol
{
    public class FlashInfo
    {
        public ushort pageSize;
        public ushort pageCount;
        public ushort firstCfgPage;
        public ushort cfgPageCount;
        public ushort firstAppPage;
        public ushort appPageCount;
        public uint flashStartAddr;

        public uint GetPageCount(uint fileSize)
        {
            return fileSize / pageSize;
        }
    }
}
