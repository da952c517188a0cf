using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace SEE.Extensions
{
    /// <summary>Links a member of a wire enum to the member of another enum that it stands for.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MapToEnumAttribute : Attribute
    {
        public object Value { get; }

        public MapToEnumAttribute(object value)
        {
            Value = value;
        }
    }

    /// <summary>How the length in front of a string is stored.</summary>
    public enum LenStringConverter
    {
        LenUInt8,
        LenUInt16,
        LenUInt32,
    }

    /// <summary>A GPS position of 8 bytes: latitude and longitude.</summary>
    public struct Location
    {
        public int Latitude;
        public int Longitude;
    }

    public static class EnumExtensions
    {
        private static MapToEnumAttribute GetMapping(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttributes(typeof(MapToEnumAttribute), false).Cast<MapToEnumAttribute>().FirstOrDefault();
        }

        /// <summary>The member the value is mapped to (MapToEnum), or the default without a mapping.</summary>
        public static T ConvertEnum<T>(this Enum value, T defaultValue) where T : struct
        {
            var mapping = GetMapping(value);
            return mapping?.Value is T target ? target : defaultValue;
        }

        /// <summary>The flags mapped from each flag that the value holds.</summary>
        public static T ConvertEnumFlags<T>(this Enum value) where T : struct
        {
            ulong bits = Convert.ToUInt64(value);
            ulong result = 0;
            foreach (Enum flag in Enum.GetValues(value.GetType()))
            {
                ulong flagBits = Convert.ToUInt64(flag);
                if (flagBits != 0 && (bits & flagBits) == flagBits && GetMapping(flag)?.Value is T target)
                    result |= Convert.ToUInt64(target);
            }
            return (T)Enum.ToObject(typeof(T), result);
        }
    }

    public static class ReaderExtensions
    {
        /// <summary>The bytes left in the stream.</summary>
        public static long szData(this Stream stream) => stream.Length - stream.Position;

        public static long szData(this BinaryReader reader) => reader.BaseStream.szData();

        /// <summary>All bytes left in the stream.</summary>
        public static byte[] ReadBytes(this BinaryReader reader) => reader.ReadBytes((int)reader.szData());

        /// <summary>The next byte, or null at the end of the stream.</summary>
        public static byte? ReadByteMaybe(this BinaryReader reader) => reader.szData() > 0 ? reader.ReadByte() : (byte?)null;

        public static string ReadLenString(this BinaryReader reader, LenStringConverter converter)
        {
            int length;
            switch (converter)
            {
                case LenStringConverter.LenUInt8: length = reader.ReadByte(); break;
                case LenStringConverter.LenUInt16: length = reader.ReadUInt16(); break;
                default: length = (int)reader.ReadUInt32(); break;
            }
            return Encoding.UTF8.GetString(reader.ReadBytes(length)).TrimEnd('\0');
        }

        /// <summary>A string up to its terminating 0 (UTF-8 when no encoding is given).</summary>
        public static string ReadZeroTermString(this BinaryReader reader, Encoding encoding)
        {
            var bytes = new List<byte>();
            byte? next;
            while ((next = reader.ReadByteMaybe()).HasValue && next.Value != 0)
                bytes.Add(next.Value);
            return (encoding ?? Encoding.UTF8).GetString(bytes.ToArray());
        }

        public static Location ReadLocation(this BinaryReader reader) => new Location { Latitude = reader.ReadInt32(), Longitude = reader.ReadInt32() };

        /// <summary>A structure laid out as its bytes, or null when the stream is too short.</summary>
        public static T? ReadStruct<T>(this BinaryReader reader) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] data = reader.ReadBytes(size);
            if (data.Length < size)
                return null;
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
    }

    public static class WriterExtensions
    {
        /// <summary>Seconds since 2000-01-01.</summary>
        public static void Write(this BinaryWriter writer, DateTime time) => writer.Write((uint)(time - Y2KTimeTools.Y2K).TotalSeconds);

        /// <summary>An enum in the size of its underlying type.</summary>
        public static void Write(this BinaryWriter writer, Enum value)
        {
            switch (Type.GetTypeCode(Enum.GetUnderlyingType(value.GetType())))
            {
                case TypeCode.Byte: case TypeCode.SByte: writer.Write(Convert.ToByte(value)); break;
                case TypeCode.Int16: case TypeCode.UInt16: writer.Write(Convert.ToUInt16(value)); break;
                case TypeCode.Int64: case TypeCode.UInt64: writer.Write(Convert.ToUInt64(value)); break;
                default: writer.Write(Convert.ToUInt32(value)); break;
            }
        }
    }

    public static class CollectionExtensions
    {
        public static List<T> CloneDeep<T>(this IEnumerable<T> items) where T : ICloneable<T> => items.Select(item => item.Clone()).ToList();

        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        public static void Times(this byte count, Action action)
        {
            for (int i = 0; i < count; i++)
                action();
        }

        /// <summary>A byte count as text, e.g. "1.5 KB".</summary>
        public static string GetBytesReadable(this long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString(unit == 0 ? "0" : "0.#", System.Globalization.CultureInfo.InvariantCulture) + " " + units[unit];
        }
    }

    public static class StructureHelper
    {
    }
}
