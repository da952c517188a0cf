/*
 * Defines sector-level checksum, encryption and compression choices. Each has a German display
 * name for user interfaces. Each member is tied through EnumExtendedValue to the matching
 * ZALLELOR.IO.DataManipulation enum, so a stored sector setting can be turned into the library's
 * own CRC, crypt or zip type. The using alias keeps DataManipulation in the attributes pointing at
 * that library class.
 */
using ZALLELOR.Extensions;
using ZALLELOR.IO;
using DataManipulation = ZALLELOR.IO.DataManipulation;

namespace RalleRex.IO
{
    public enum SectorCrcs : byte
    {
        [EnumDisplayName("Keine Prüfsumme")]
        [EnumExtendedValue((object)DataManipulation.CrcTypes.None)]
        None = 0,

        [EnumDisplayName("1 Byte breite Summe des Speichers")]
        [EnumExtendedValue((object)DataManipulation.CrcTypes.AddByte)]
        AddByte = 1,

        [EnumDisplayName("Parallele Quersumme")]
        [EnumExtendedValue((object)DataManipulation.CrcTypes.SumOfDigits)]
        SumOfDigits = 2,
    }

    public enum SectorCrypts : byte
    {
        [EnumDisplayName("Unverschlüsselt")]
        [EnumExtendedValue((object)DataManipulation.CryptTypes.None)]
        None = 0,

        [EnumDisplayName("Sequentielles XOR")]
        [EnumExtendedValue((object)DataManipulation.CryptTypes.NibbleXOR)]
        NibbleXOR = 1,

        [EnumDisplayName("Invertiert")]
        [EnumExtendedValue((object)DataManipulation.CryptTypes.InvertRotate)]
        InvertRotate = 2,
    }

    /// <summary>
    /// Values are 0, 2 and 4, not contiguous, so a stored byte of 1 or 3 is not a defined member.
    /// </summary>
    public enum SectorZips : byte
    {
        [EnumDisplayName("Keine Optimierung")]
        [EnumExtendedValue((object)DataManipulation.ZipTypes.None)]
        None = 0,

        [EnumDisplayName("GZip-Kodierung")]
        [EnumExtendedValue((object)DataManipulation.ZipTypes.GZip)]
        GZip = 2,

        [EnumDisplayName("Huffman-Kodierung")]
        [EnumExtendedValue((object)DataManipulation.ZipTypes.Huffman)]
        Huffman = 4,
    }
}
