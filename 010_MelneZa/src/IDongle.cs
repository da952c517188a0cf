using System.Collections.Generic;

namespace MelneZa
{
    /// <summary>
    /// Reads fill the passed permission objects in place and return them, so callers can use either
    /// the argument or the result.
    /// </summary>
    public interface IDongle
    {
		/// <summary>
		/// Read dongle certificate
		/// </summary>
		/// <param name="oPermission">Permission with the ID to read</param>
		Permission ReadPermission( Permission oPermission );

		/// <summary>
		/// Read dongles certificates.
		/// Failed certificate read has all properites set to null
		/// </summary>
		/// <param name="aPermissions">Permissions with the IDs to read</param>
		/// <returns>The certificates collection</returns>
		IEnumerable<Permission> ReadPermission( IEnumerable<Permission> aPermissions );
    }
}
