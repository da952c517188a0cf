/*
 * Holds one permission's numeric id and the dongle id that granted it; a DongleId of 0 means not
 * granted, so Set(0) also denies.
 */
namespace UdsSecurity
{
    class Permission
    {
        public uint Id { get; private set; }
        public uint DongleId { get; private set; }
        public bool IsAllowed => DongleId != 0;

        internal Permission(ePermission permission)
        {
            Id =  permission.GetId();
            DongleId = 0;
        }

        public void Clear()
        {
            DongleId = 0;
        }

        internal void Set(uint dongleId)
        {
            DongleId = dongleId;
        }
    }
}
