/*
 * Asks the dongle directly whether a permission is granted, and offers Required as a guard that
 * throws when the check fails.
 */
using HaspUds;
using System;
using System.Globalization;

namespace UdsSecurity
{
    public static class PermissionExtension
    {
        public static bool DongleCheckPermission(this ePermission permission)
        {
            // The mask clears the top bit of the id before the int cast; ids such as 8003 pass
            // through unchanged.
            var dongleStatus = new DongleStatus((int)permission.GetId() & 0X7FFFFFFF);
            if (dongleStatus != null && dongleStatus.Status == HaspUdsStatus.Status_ok)
            {
                var serialNo = Convert.ToInt32(dongleStatus.SerialNo, CultureInfo.InvariantCulture);
                if (serialNo > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public static void Required(this ePermission permission)
        {
            if(!permission.DongleCheckPermission())
                throw new InsuffficentPermissionException(permission);
        }
    }

}
