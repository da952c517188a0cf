using Microsoft.Win32;
using ZALLELOR.Extensions;

namespace ZALLELOR.GUI.Control
{
    /// <summary>
    /// Eine Sammlung an Formaten
    /// </summary>
    public enum TimeBoxFormats
    {
        /// <summary>
        /// Die Soll Ausgabe "HH:mm:ss - dd.MM.yyyy"
        /// </summary>
        Full,
        /// <summary>
        /// Die Uhrzeit Ausgabe des regionalen Formats.
        /// </summary>
        Clock,
        /// <summary>
        /// Die "Datum" Ausgabe des regionalen Formats.
        /// </summary>
        Date,
        /// <summary>
        /// Eine Uhrzeit im Format von TimeFormat
        /// </summary>
        Custom
    }
}
