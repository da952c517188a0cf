using System.IO;
using UdsSecurity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// With the HASP stand-in no key answers: every licence check must refuse.
    /// (010's Sentinel reports errors in a WPF message box, which doesn't load under Mono.)
    /// </summary>
    public class LicenceTests
    {
        [Fact]
        public void UdsSecurityWithoutKeyRefuses()
        {
            Assert.False(eDongleType.Sentinel.IsAllowed(ePermission.runSetup));
            Assert.False(eDongleType.Sentinel.DongleDetected());
            Assert.Equal(0u, eDongleType.Sentinel.DongleId());
            Assert.Empty(eDongleType.Sentinel.GetAllowedPermissionIDs());
            Assert.Throws<InsuffficentPermissionException>(() => ePermission.firmwareUpdate.Required());
            Assert.Throws<IOException>(() => DongleCrypt.Encrypt(ePermission.configExport, new byte[16]));
            Assert.Throws<IOException>(() => DongleCrypt.Decrypt(ePermission.configExport, new byte[8]));
        }
    }
}
