using System;
using System.IO;
using System.Linq;
using System.Text;

namespace SEE
{
    /// <summary>A version number: major, minor and release (4 bytes: 1, 1, 2).</summary>
    public class Version
    {
        public uint Major { get; }
        public uint Minor { get; }
        public uint Release { get; }

        public Version(uint major, uint minor, uint release)
        {
            Major = major;
            Minor = minor;
            Release = release;
        }

        public override bool Equals(object obj) => obj is Version v && v.Major == Major && v.Minor == Minor && v.Release == Release;
        public override int GetHashCode() => (int)((Major << 24) ^ (Minor << 16) ^ Release);
        public override string ToString() => Major + "." + Minor + "." + Release;
    }

    /// <summary>
    /// A version record of 16 bytes: a name (8 bytes), major (1), minor (1), release (2, little
    /// endian) and a customer code (4 bytes).
    /// </summary>
    public class VersionExt
    {
        [Flags]
        public enum CompatibleValueMask
        {
            Name = 1,
            Major = 2,
            Minor = 4,
            /// <summary>Same name and major version, minor at least the own one.</summary>
            V_0_1_4 = Name | Major | Minor,
        }

        public const int Size = 16;

        public string Name { get; }
        public Version Version { get; }
        public string Customer { get; }

        public VersionExt(string name, uint major, uint minor, uint release, string customer = "")
            : this(name, new Version(major, minor, release), customer)
        {
        }

        public VersionExt(string name, Version version, string customer)
        {
            // The name is kept as the 16-byte layout holds it (at most 8 characters), so a version
            // built from a name and one read from the wire compare and hash alike.
            name = name ?? "";
            Name = name.Substring(0, Math.Min(8, name.Length)).TrimEnd('\0');
            Version = version;
            Customer = customer ?? "";
        }

        public VersionExt(byte[] data)
        {
            if (data == null || data.Length < Size)
                throw new InvalidDataException("A version record has 16 bytes.");
            Name = Encoding.ASCII.GetString(data, 0, 8).TrimEnd('\0');
            Version = new Version(data[8], data[9], BitConverter.ToUInt16(data, 10));
            Customer = Encoding.ASCII.GetString(data, 12, 4);
        }

        public VersionExt(BinaryReader reader) : this(reader.ReadBytes(Size))
        {
        }

        public VersionExt(Stream stream) : this(new BinaryReader(stream))
        {
        }

        public byte[] GetBytes()
        {
            var data = new byte[Size];
            Encoding.ASCII.GetBytes(Name, 0, Math.Min(8, Name.Length), data, 0);
            data[8] = (byte)Version.Major;
            data[9] = (byte)Version.Minor;
            BitConverter.GetBytes((ushort)Version.Release).CopyTo(data, 10);
            Encoding.ASCII.GetBytes(Customer, 0, Math.Min(4, Customer.Length), data, 12);
            return data;
        }

        /// <summary>
        /// True when the other version fits this one in the chosen parts: the same name, the same
        /// major version, a minor version at least this one's.
        /// </summary>
        public bool CheckCompatibility(VersionExt other, bool name, bool major, bool minor)
        {
            if (other == null)
                return false;
            if (name && Name.TrimEnd('\0', ' ') != other.Name.TrimEnd('\0', ' '))
                return false;
            if (major && Version.Major != other.Version.Major)
                return false;
            return !minor || other.Version.Minor >= Version.Minor;
        }

        public bool CheckCompatibility(VersionExt other, CompatibleValueMask mask)
        {
            return CheckCompatibility(other, mask.HasFlag(CompatibleValueMask.Name), mask.HasFlag(CompatibleValueMask.Major), mask.HasFlag(CompatibleValueMask.Minor));
        }

        public bool IsCompatible(VersionExt other, CompatibleValueMask mask) => CheckCompatibility(other, mask);

        public static bool operator ==(VersionExt a, VersionExt b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        public static bool operator !=(VersionExt a, VersionExt b) => !(a == b);
        public override bool Equals(object obj) => obj is VersionExt v && v.GetBytes().SequenceEqual(GetBytes());
        public override int GetHashCode() => Name.GetHashCode() ^ Version.GetHashCode();
        public override string ToString() => (Name + " " + Version + " " + Customer.TrimEnd('\0')).TrimEnd();
    }

    public static class VersionReader
    {
        public static VersionExt ReadVersionExt(this BinaryReader reader) => new VersionExt(reader);

        /// <summary>Reads a 4-byte version number: major, minor, release.</summary>
        public static Version ReadVersion(this BinaryReader reader) => new Version(reader.ReadByte(), reader.ReadByte(), reader.ReadUInt16());
    }

    /// <summary>A 4-character magic number that starts a file or record.</summary>
    public struct MagicNumber
    {
        public uint Value { get; }

        public MagicNumber(uint value)
        {
            Value = value;
        }

        public static MagicNumber FromString(string text) => new MagicNumber(BitConverter.ToUInt32(Encoding.ASCII.GetBytes(text.PadRight(4).Substring(0, 4)), 0));
        public override string ToString() => Encoding.ASCII.GetString(BitConverter.GetBytes(Value));
    }

    /// <summary>A record header: its magic number and format version (8 bytes).</summary>
    public class Header
    {
        public MagicNumber Magic { get; }
        public Version Version { get; }

        public Header(MagicNumber magic, Version version)
        {
            Magic = magic;
            Version = version;
        }

        public override bool Equals(object obj) => obj is Header h && h.Magic.Value == Magic.Value && h.Version.Equals(Version);
        public override int GetHashCode() => (int)Magic.Value ^ Version.GetHashCode();
    }

    public static class HeaderExtension
    {
        public static Header ReadHeader(BinaryReader reader) => new Header(new MagicNumber(reader.ReadUInt32()), reader.ReadVersion());
    }

    /// <summary>Time stamps counted in seconds from 2000-01-01.</summary>
    public static class Y2KTimeTools
    {
        public static readonly DateTime Y2K = new DateTime(2000, 1, 1);

        public static DateTime FromY2KTimestamp(uint seconds) => Y2K.AddSeconds(seconds);

        public static DateTime? ReadFromY2KTimestamp(BinaryReader reader) => FromY2KTimestamp(reader.ReadUInt32());
    }
}
