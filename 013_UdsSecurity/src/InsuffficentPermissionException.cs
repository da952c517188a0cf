/*
 * Exception whose message names the permission the dongle did not grant.
 */
using SEE;
using System;

namespace UdsSecurity
{
    public class InsuffficentPermissionException : SEException
    {
        public InsuffficentPermissionException(ePermission permission) : base($"Missing permission {Enum.GetName(typeof(ePermission), permission)}")
        {
        }
    }
}
