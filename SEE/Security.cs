using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using SEE.Extensions;

namespace SEE.Cryptography
{
    /// <summary>Names a key: its name and version.</summary>
    public interface IKeyID
    {
        string Name { get; }
        uint Version { get; }
    }

    /// <summary>A key (AES-128: 16 bytes) and its name.</summary>
    public interface IKey : IKeyID
    {
        byte[] Key { get; }
    }

    /// <summary>
    /// The keys of this system that devices may ask for. It holds no keys of its own: a key is
    /// known only once its owner registers it.
    /// </summary>
    public static class KeyManager
    {
        private static readonly List<IKey> Keys = new List<IKey>();

        public static void Register(IKey key)
        {
            lock (Keys)
                Keys.Add(key);
        }

        public static void Unregister(IKey key)
        {
            lock (Keys)
                Keys.Remove(key);
        }

        /// <summary>The first registered key, or null.</summary>
        public static IKey First()
        {
            lock (Keys)
                return Keys.FirstOrDefault();
        }

        public static IKey GetKeyOrDefault(IKeyID keyID)
        {
            lock (Keys)
                return Keys.FirstOrDefault(k => k.Name == keyID.Name && k.Version == keyID.Version);
        }
    }

    public static class KeyIDReader
    {
        private class KeyID : IKeyID
        {
            public string Name { get; set; }
            public uint Version { get; set; }
        }

        /// <summary>A key id (zero-terminated name, 4-byte version), or null when none follows.</summary>
        public static IKeyID TryReadKeyID(this BinaryReader reader)
        {
            if (reader.szData() == 0)
                return null;
            return new KeyID { Name = reader.ReadZeroTermString(null), Version = reader.ReadUInt32() };
        }
    }

    public static class Crypt
    {
        /// <summary>
        /// Undoes the sequential XOR: each byte was XORed with the previous encrypted byte, its
        /// nibbles swapped (the first with 0).
        /// </summary>
        public static byte[] DecryptNibbleXOR(byte[] data)
        {
            var result = new byte[data.Length];
            byte previous = 0;
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ ((previous << 4) | (previous >> 4)));
                previous = data[i];
            }
            return result;
        }
    }
}

namespace SEE.Compression
{
    public static class CompressionHandler
    {
        public static byte[] DecompressGZip(byte[] data)
        {
            using (var zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var result = new MemoryStream())
            {
                zip.CopyTo(result);
                return result.ToArray();
            }
        }
    }
}

namespace SEE.Tasks
{
    public static class TaskExtensions
    {
        /// <summary>Waits for the result up to the given time; false when it doesn't come.</summary>
        public static bool RunSync(this TaskCompletionSource<bool> source, int timeoutMs)
        {
            return source.Task.Wait(timeoutMs) && source.Task.Result;
        }
    }
}
