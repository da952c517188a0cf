/*
 * Fixed configuration flags, plus a registry fallback that grants a permission when a per-user
 * value named after its id equals 1.
 */
using Microsoft.Win32;
using System;
using System.Globalization;

namespace UdsSecurity
{
    static class RegistryReader
    {
        const string _subKey = @"Software\Melvatix\UDS-Device\Config";
        public static bool IsDeveloper => false;
        public static bool DongleNeeded => true;

        public static void SetPermission(Permission permission)
        {
            var regSubKey = Registry.CurrentUser.CreateSubKey(_subKey);
            // CreateSubKey opens the key or creates it; a missing value reads as the default 0,
            // which means not granted.
            var registryDataValue = (int)regSubKey.GetValue(permission.Id.ToString(CultureInfo.InvariantCulture), 0);
            if (registryDataValue == 1)
            {
                // If no DongleId value exists it falls back to 1, which still counts as allowed.
                var dongleId = Convert.ToInt32(regSubKey.GetValue(@"DongleId", 1), CultureInfo.InvariantCulture);
                permission.Set((uint) dongleId);
            }
        }
    }
}
