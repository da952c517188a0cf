/*
 * Lists the one-byte view-type codes, each tagged with a MapToEnum attribute that names the
 * matching eViewType member.
 */
using System;
using SEE.Extensions;
using ucCtrl.ConfigIf.Data;

namespace ucCtrl.ConfigIf.Protocol
{
    /// <summary>
    /// Backed by byte, so every code must fit in 0 to 255.
    /// </summary>
    internal enum ViewType : byte
    {
        [MapToEnum(eViewType.Binary)]
        BINARY      = 0,
        [MapToEnum(eViewType.Octal)]
        OCTAL       = 1,
        [MapToEnum(eViewType.Decimal)]
        DECIMAL     = 2,
        [MapToEnum(eViewType.Hexadecimal)]
        HEXADECIMAL = 3,
        /// <summary>
        /// ASCII is paired with eViewType.Utf8, so member names do not match one to one across the
        /// two enums.
        /// </summary>
        [MapToEnum(eViewType.Utf8)]
        ASCII       = 4,

        [MapToEnum(eViewType.Time)]
        TIME        = 5,
        [MapToEnum(eViewType.Date)]
        DATE        = 6,
        [MapToEnum(eViewType.Clock)]
        CLOCK       = 7,
        [MapToEnum(eViewType.Version)]
        VERSION     = 8,
        [MapToEnum(eViewType.Float)]
        FLOAT       = 9,

        /// <summary>
        /// Numbering jumps from 9 to 17, so a byte from 10 to 16 casts to an unnamed ViewType
        /// value.
        /// </summary>
        [MapToEnum(eViewType.GpsDmsX)]
        GPSDMSX     = 17,
        [MapToEnum(eViewType.GpsDmsY)]
        GPSDMSY     = 18,
        [MapToEnum(eViewType.GpsDmmX)]
        GPSDMMX     = 19,
        [MapToEnum(eViewType.GpsDmmY)]
        GPSDMMY     = 20,
        [MapToEnum(eViewType.GpsDddX)]
        GPSDDDX     = 21,
        [MapToEnum(eViewType.GpsDddY)]
        GPSDDDY     = 22
    }
}
