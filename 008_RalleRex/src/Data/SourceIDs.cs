/*
 * Gives each signal source a small ordinal (Undefined is 0, then 1 to 13) and a second byte
 * through EnumExtendedValue. Serialization uses the ordinal. The extended bytes are not
 * contiguous, so code that converts between the two has to go through the attribute. Simple
 * arithmetic on the ordinal will not produce the extended byte.
 */
using ZALLELOR.Extensions;

namespace RalleRex.Data
{
    [System.Serializable]
    public enum SourceIDs : byte
    {
        [EnumExtendedValue((byte)0)]
        Undefined = 0,
        [EnumExtendedValue((byte)129)]
        Ramp = 1,
        [EnumExtendedValue((byte)130)]
        AccLow = 2,
        [EnumExtendedValue((byte)131)]
        AccHigh = 3,
        [EnumExtendedValue((byte)132)]
        AccAnalog = 4,
        [EnumExtendedValue((byte)133)]
        Gyro = 5,
        [EnumExtendedValue((byte)134)]
        Mag = 6,
        [EnumExtendedValue((byte)146)]
        DigitalIn = 7,
        [EnumExtendedValue((byte)148)]
        CAN = 8,
        [EnumExtendedValue((byte)150)]
        CIA447 = 9,
        [EnumExtendedValue((byte)152)]
        GpsIntern = 10,
        [EnumExtendedValue((byte)153)]
        GpsExtern = 11,
        [EnumExtendedValue((byte)160)]
        Trigger = 12,
        [EnumExtendedValue((byte)162)]
        Distance = 13,
    }
}
