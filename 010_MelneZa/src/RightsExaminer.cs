/*
 * Wraps an IDongle and turns numeric IDs into Permission objects for the dongle to fill in. The
 * synchronous reads return the dongle's results, while the Async variants start a background task
 * and drop its return value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelneZa
{
    public class RightsExaminer
    {
        public IDongle Dongle { get; private set; }

        public RightsExaminer( IDongle iDongle )
        {
            // A null dongle is refused here, so every later call can use Dongle without a check.
            if ( iDongle == null )
                throw new NullReferenceException();

            Dongle = iDongle;
        }

        public Permission GetPermission( uint nID )
        {
            return ReadPermission( new Permission( nID, null, null ) );
        }

        public IEnumerable<Permission> GetPermissions( IEnumerable<uint> aIDs )
        {
            List<Permission> aPermissions = new List<Permission>();
            foreach ( uint nID in aIDs )
            {
                // Each ID becomes a blank Permission with its other two values null, kept in the
                // order the IDs are enumerated.
                aPermissions.Add( new Permission( nID, null, null ) );
            }
            return ReadPermission( aPermissions );
        }

        public Permission ReadPermission( Permission oPermission )
        {
            return Dongle.ReadPermission( oPermission );
        }

        public void ReadPermissionAsync( Permission oPermission )
        {
            try
            {
                var iDongle = Dongle;
                // The caller sees a result only through the object it passed in. The empty catch
                // covers starting the task, not exceptions raised by the read inside it.
                new Task( () => iDongle.ReadPermission( oPermission ) ).Start();
            }
            catch
            {
            }
        }

        public IEnumerable<Permission> ReadPermission( IEnumerable<Permission> aPermissions )
        {
            return Dongle.ReadPermission( aPermissions );
        }

        public void ReadPermissionAsync( IEnumerable<Permission> aPermissions )
        {
            try
            {
                var iDongle = Dongle;
                new Task( () => iDongle.ReadPermission( aPermissions ) ).Start();
            }
            catch
            {
            }
        }
    }
}
