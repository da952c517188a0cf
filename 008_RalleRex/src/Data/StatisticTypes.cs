/*
 * Lists the data types a statistic value can have. Each member carries an extended byte: signed
 * integer types use odd bytes (Int8 1, Int16 3) and unsigned ones even bytes (UInt8 2, UInt16 4).
 */
using ZALLELOR;
using ZALLELOR.Extensions;
using System;
using RalleRex.IO;

namespace RalleRex.Data
{
    [Serializable]
    public enum StatisticTypes : byte
    {
        /// <summary>
        /// Undefined and Default share the numeric value 0, so they are the same enum value at run
        /// time.
        /// </summary>
        [EnumExtendedValue((byte)0)]
        Undefined = 0,
        /// <summary>
        /// None, Array, BitField, Version and Default all carry 255, so the extended byte 255 alone
        /// cannot tell which of them was meant.
        /// </summary>
        [EnumExtendedValue((byte)255)]
        None = 1,
        [EnumExtendedValue((byte)1)]
        Int8 = 2,
        [EnumExtendedValue((byte)3)]
        Int16 = 3,
        [EnumExtendedValue((byte)5)]
        Int32 = 4,
        [EnumExtendedValue((byte)7)]
        Int64 = 5,
        [EnumExtendedValue((byte)2)]
        UInt8 = 6,
        [EnumExtendedValue((byte)4)]
        UInt16 = 7,
        [EnumExtendedValue((byte)6)]
        UInt32 = 8,
        [EnumExtendedValue((byte)8)]
        UInt64 = 9,
        [EnumExtendedValue((byte)255)]
        Array = 10,
        [EnumExtendedValue((byte)255)]
        BitField = 11,
        [EnumExtendedValue((byte)9)]
        Utf8 = 12,
        [EnumExtendedValue((byte)255)]
        Version = 13,
        [EnumExtendedValue((byte)10)]
        TimeStamp = 14,
        [EnumExtendedValue((byte)11)]
        Utf8Fix = 15,
        [EnumExtendedValue((byte)12)]
        GpsPosition = 16, // 0x10
        [EnumExtendedValue((byte)255)]
        Default = 0,
    }
}
