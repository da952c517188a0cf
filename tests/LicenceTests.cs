/*
 * Confirms that every licence query refuses when no dongle answers. The rights examiner grants no
 * permission and reports no serial number. The UdsSecurity extensions report nothing allowed, no
 * dongle, id 0 and no permission ids. Required and the dongle encryption throw instead of
 * answering.
 */
using System.IO;
using UdsSecurity;
using Xunit;

namespace Tests
{
    /// <summary>With the HASP stand-in no key answers: every licence check must refuse.</summary>
    public class LicenceTests
    {
        [Fact]
        public void SentinelWithoutKeyGrantsNothing()
        {
            var examiner = new MelneZa.RightsExaminer(new MelneZa.Sentinel());
            MelneZa.Permission permission = examiner.GetPermission(8003);
            Assert.False(permission.IsAuthorization);
            Assert.Null(permission.SerialNo);
            // A list of ids is checked one by one, and each permission it returns is refused.
            Assert.All(examiner.GetPermissions(new uint[] { 8030, 8031 }), p => Assert.False(p.IsAuthorization));
        }

        [Fact]
        public void UdsSecurityWithoutKeyRefuses()
        {
            Assert.False(eDongleType.Sentinel.IsAllowed(ePermission.runSetup));
            Assert.False(eDongleType.Sentinel.DongleDetected());
            Assert.Equal(0u, eDongleType.Sentinel.DongleId());
            Assert.Empty(eDongleType.Sentinel.GetAllowedPermissionIDs());
            Assert.Throws<InsuffficentPermissionException>(() => ePermission.firmwareUpdate.Required());
            // Both directions of the dongle crypt throw IOException without a key, whatever the
            // buffer size.
            Assert.Throws<IOException>(() => DongleCrypt.Encrypt(ePermission.configExport, new byte[16]));
            Assert.Throws<IOException>(() => DongleCrypt.Decrypt(ePermission.configExport, new byte[8]));
        }
    }
}
