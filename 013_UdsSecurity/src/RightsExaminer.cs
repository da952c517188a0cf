/*
 * Defines the permission enum and the public entry points that map permissions to dongle feature
 * ids and ask which permissions a dongle grants. Each query builds an IDongle from an eDongleType
 * through GetDongle, wraps the ePermission in a new Permission, lets ReadPermission fill in its
 * DongleId, and then reads IsAllowed. DongleDetected, IsAllowed and DongleId catch every
 * exception, write its message to the console and return false or 0, so a caller cannot tell a
 * missing dongle from a denied permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace UdsSecurity
{
    public enum eDongleType
    {
        Sentinel = 0
    }

    public enum ePermission
    {
        configExport = 0,
        deleteStatistics = 1,
        viewStatisticDetails = 2,
        runSetup = 3,
        firmwareUpdate = 4,
        deleteStatisticsSwizz = 5,
        swizzSpecial = 6,
        saveSetup = 7
    }

    public static class RightsExaminer
    {
        public static bool IsDeveloper => RegistryReader.IsDeveloper;

        /// <summary>
        /// Only Sentinel maps to an implementation; any other value returns null, which the callers
        /// treat as no dongle.
        /// </summary>
        private static IDongle GetDongle(this eDongleType dongleType)
        {
            switch (dongleType)
            {
                case eDongleType.Sentinel:
                    {
                        return new DongleSentinel();
                    }
            }
            return null;
        }

        public static bool DongleDetected(this eDongleType dongleType)
        {
            try
            {
                var dongle = GetDongle(dongleType);
                if (dongle == null)
                    return false;

                return dongle.DongleDetected;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Several permissions share one id: deleteStatistics, viewStatisticDetails, runSetup and
        /// firmwareUpdate all map to 8003, so a dongle granting 8003 grants all four. A value
        /// outside the enum returns 0.
        /// </summary>
        public static uint GetId(this ePermission permission)
        {
            switch (permission)
            {
                case ePermission.configExport:
                    return 8001;
                case ePermission.saveSetup:
                    return 8032;
                case ePermission.deleteStatistics:
                case ePermission.viewStatisticDetails:
                case ePermission.runSetup:
                case ePermission.firmwareUpdate:
                    return 8003;
                case ePermission.deleteStatisticsSwizz:
                    return 8030;
                case ePermission.swizzSpecial:
                    return 8031;
                default:
                    return 0;
            }
        }

        private static IEnumerable<ePermission> GetAllowedPermissions(this IDongle dongle)
        {
            foreach (var permission in GetPermissions())
                if (dongle.IsAllowed(permission))
                    yield return permission;
        }

        /// <summary>
        /// A new Permission on each call means no grant carries over between queries.
        /// </summary>
        private static bool IsAllowed(this IDongle dongle, ePermission permissionVal)
        {
            var perm = new Permission(permissionVal);
            dongle.ReadPermission(perm);
            return perm.IsAllowed;
        }

        public static bool IsAllowed(this eDongleType dongleType, ePermission ePermission)
        {
            try
            {
                var dongle = GetDongle(dongleType);
                if (dongle == null)
                    return false;

                return IsAllowed(dongle, ePermission);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the dongle id from the first granted permission, checked in the order
        /// swizzSpecial (8031), deleteStatisticsSwizz (8030), deleteStatistics (8003); returns 0 if
        /// none of them is granted.
        /// </summary>
        public static uint DongleId(this eDongleType dongleType)
        {
            try
            {
                var dongle = GetDongle(dongleType);
                if (dongle == null)
                    return 0;

                uint dongleId = 0;
                if (!ReadDongleId(dongle, ePermission.swizzSpecial, ref dongleId))
                {
                    if (!ReadDongleId(dongle, ePermission.deleteStatisticsSwizz, ref dongleId))
                    {
                        if (!ReadDongleId(dongle, ePermission.deleteStatistics, ref dongleId))
                        {
                            return 0;
                        }
                    }
                }
                return dongleId;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Enum.GetValues returns the values in ascending order, so enumeration runs from
        /// configExport to saveSetup.
        /// </summary>
        public static IEnumerable<ePermission> GetPermissions() => (ePermission[])Enum.GetValues(typeof(ePermission));
        /// <summary>
        /// As an iterator, this creates and queries the dongle lazily on each enumeration, and
        /// exceptions thrown here are not caught.
        /// </summary>
        public static IEnumerable<ePermission> GetAllowedPermissions(this eDongleType dongleType)
        {
            var dongle = GetDongle(dongleType);
            if(dongle != null)
                foreach (var permission in GetPermissions())
                    if(dongle.IsAllowed(permission))
                        yield return permission;
        }
        public static ushort[] GetAllowedPermissionIDs(this eDongleType dongleType)
        {
            var dongle = GetDongle(dongleType);
            if (dongle == null)
                return Array.Empty<ushort>();

         // Ids are narrowed to ushort and not deduplicated: with 8003 granted, the array holds
         // four entries of 8003.
         return GetAllowedPermissions(dongle).Select(perm => (ushort)perm.GetId()).ToArray();
        }

        /// <summary>
        /// dongleId is written only on success; otherwise the caller's value stays as it was.
        /// </summary>
        private static bool ReadDongleId(IDongle dongle, ePermission ePermission, ref uint dongleId)
        {
            var perm = new Permission(ePermission);
            dongle.ReadPermission(perm);
            if (perm.IsAllowed)
            {
                dongleId = perm.DongleId;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Implementations report a grant through Permission.Set; RightsExaminer reads only IsAllowed
    /// and DongleId afterwards.
    /// </summary>
    interface IDongle
    {
        void ReadPermission(Permission permission);

        bool DongleDetected { get; }
    }
}
