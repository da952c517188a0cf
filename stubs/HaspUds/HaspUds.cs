// Stand-in for the HASP licence key library (HaspUds), a device that can't be had here.
// It always refuses: no key answers ("-1" serial), and every en- or decryption fails.
namespace HaspUds
{
    public enum HaspUdsStatus
    {
        Status_ok = 0,
        Status_HaspNotFound = 7
    }

    public enum EncryptionMethod
    {
        crypt_Web_Crypt,
        crypt_Web_Decrypt
    }

    public class DongleStatus
    {
        public HaspUdsStatus Status { get; } = HaspUdsStatus.Status_HaspNotFound;

        /// <summary>"-1" means no key answered.</summary>
        public string SerialNo { get; } = "-1";

        public DongleStatus(int feature)
        {
        }
    }

    public class DongleEncryption
    {
        public byte[] DecryptedData { get; set; }
        public byte[] EncryptedData { get; set; }
        public EncryptionMethod Method { get; set; }

        public DongleEncryption(int feature)
        {
        }

        public HaspUdsStatus StartEnOrDecrypt() => HaspUdsStatus.Status_HaspNotFound;
    }
}
