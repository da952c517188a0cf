/*
 * Reads one permission grant from the dongle or, when RegistryReader.DongleNeeded is false, from
 * registry values, and reports whether a dongle answers.
 */
using HaspUds;
using System;
using System.Globalization;

namespace UdsSecurity
{
    class DongleSentinel : IDongle
    {
        public void ReadPermission(Permission permission)
        {
            if (RegistryReader.DongleNeeded)
            {
                // Resetting first keeps an earlier grant from surviving a failed dongle query.
                permission.Clear();

                var dongleStatus = new DongleStatus((int)permission.Id & 0X7FFFFFFF);
                if (dongleStatus != null && dongleStatus.Status == HaspUdsStatus.Status_ok)
                {                
                    // Only a positive serial number counts as a grant, and it is stored as the
                    // Permission's DongleId.
                    var serialNo = Convert.ToInt32(dongleStatus.SerialNo, CultureInfo.InvariantCulture);
                    if (serialNo > 0)
                    {
                        permission.Set((uint)serialNo);
                    }
                }
            }
            else
            {
                RegistryReader.SetPermission(permission);
            }
        }

        public bool DongleDetected => RegistryReader.DongleNeeded ? new DongleStatus(3).SerialNo != "-1" : true;
    }
}
