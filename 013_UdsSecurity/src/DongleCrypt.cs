/*
 * Encrypts and decrypts byte buffers with the dongle, keyed by the numeric id of an ePermission.
 * Both directions follow the same steps: reject input under 16 bytes, confirm through
 * DongleCheckPermission that the dongle grants the permission, then run a DongleEncryption set up
 * with that id and direction and return the buffer on the other side. Every failure ends as an
 * IOException: short input, a permission that is not granted, or a dongle status other than ok.
 */
using System;
using System.IO;
using HaspUds;

namespace UdsSecurity
{
    public static class DongleCrypt
    {
        public static byte[] Encrypt(ePermission permission, byte[] data)
        {
            if (data.Length < 16)
                throw new IOException("Encryption Error: At least 16 bytes required");

            if (permission.DongleCheckPermission())
            {
                uint dongleID = permission.GetId();
                // The permission id picks the dongle feature used for the operation, for example
                // 8001 for configExport; here it is cast to int without the top-bit mask used in
                // DongleCheckPermission.
                var crypt = new DongleEncryption((int)dongleID)
                {
                    DecryptedData = data,
                    Method = EncryptionMethod.crypt_Web_Crypt
                };
                var status = crypt.StartEnOrDecrypt();
                if(status == HaspUdsStatus.Status_ok)
                    return crypt.EncryptedData;

                // Enum.GetName returns null for a status outside the enum, so only the number in
                // parentheses is then readable.
                throw new IOException($"Failed to encrypt data {Enum.GetName(typeof(HaspUdsStatus), status)}({status})");
            }

            throw new IOException($"Dongle does not support permission {Enum.GetName(typeof(ePermission), permission)}({permission.GetId()})");
        }
        
        public static byte[] Decrypt(ePermission permission, byte[] data)
        {
            if (data.Length < 16)
                throw new IOException("Decryption Error: At least 16 bytes required");

            if (permission.DongleCheckPermission())       
            {
                var dongleID = permission.GetId(); 
                var crypt = new DongleEncryption((int)dongleID)
                {
                    EncryptedData = data,
                    Method = EncryptionMethod.crypt_Web_Decrypt
                };
                var status = crypt.StartEnOrDecrypt();
                if(status == HaspUdsStatus.Status_ok)
                    return crypt.DecryptedData;

                throw new IOException($"Failed to decrypt data {Enum.GetName(typeof(HaspUdsStatus), status)}({status})");
            }

            throw new IOException($"Dongle does not support permission {Enum.GetName(typeof(ePermission), permission)}({permission.GetId()})");
        }
    }
}
