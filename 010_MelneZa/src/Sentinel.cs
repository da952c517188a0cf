/*
 * Implements IDongle by querying a Hasp_uds_10.DongleStatus for each requested ID and writing the
 * dongle's serial number into the same Permission, which is then returned.
 */
using System;
using System.Windows;

namespace MelneZa
{
    public class Sentinel : IDongle
    {
        public virtual Permission ReadPermission( Permission oPermission )
        {
            try
            {
                oPermission.Clear();
                // The ID is masked to 31 bits to fit the int argument, so ID 0x80000005 queries 5.
                Hasp_uds_10.DongleStatus oDongleStatus = new Hasp_uds_10.DongleStatus( (int)( oPermission.ID & int.MaxValue ) );
                if ( ( oDongleStatus != null ) && ( oDongleStatus.status == 0 ) )
                {
                    int serialNumber = Convert.ToInt32( oDongleStatus.SerialNo );
                    // Only a zero status and a positive serial set the permission; otherwise it
                    // stays as Clear left it.
                    if ( serialNumber > 0 )
                        oPermission.Set( (uint)( serialNumber & int.MaxValue ), DateTime.MinValue, DateTime.MaxValue );
                }
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message );
            }
            return oPermission;
        }

        public virtual System.Collections.Generic.IEnumerable<Permission> ReadPermission( System.Collections.Generic.IEnumerable<Permission> aPermissions )
        {
            foreach ( Permission oPermission in aPermissions )
            {
                ReadPermission( oPermission );
            }
            // The same sequence is returned, so results show only through the objects changed
            // above.
            return aPermissions;
        }
    }

    public class SentinelHlMax : Sentinel
    {
    }
}
