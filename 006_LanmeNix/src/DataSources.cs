/*
 * Lists where a set of recorded data came from. Each member carries a German display name, a
 * description and a serialisation number, attached through attributes from ZALLELOR.Extensions.
 */
using ZALLELOR.Extensions;

namespace LanmeNix {

    /// <summary>
    ///Herkunft der Daten.
    /// </summary>
    public enum DataSources : int {
        /// <summary>
        /// Every member here has the same serialisation number as its declared integer, 0 to 3.
        /// </summary>
        [EnumDisplayName("---")]
        [EnumDescription("Die Datenquelle ist unbestimmt.")]
        [EnumSerialisationValue(0)]
        Undefined = 0,

        [EnumDisplayName("Langzeitprotokoll")]
        [EnumDescription("Langzeitprotokoll aus einem UDS-AT.")]
        [EnumSerialisationValue(1)]
        LTLFromDevice = 1,

        [EnumDisplayName("Onlineaufzeichnung")]
        [EnumDescription("Aufzeichnung einer Onlineübertragung an TORRERO-Track.")]
        [EnumSerialisationValue(2)]
        OnlineRecord = 2,

        [EnumDisplayName("LTL-Datei")]
        [EnumDescription("Langzeitprotokoll aus einer Datei.")]
        [EnumSerialisationValue(3)]
        LTLFromFile = 3,
    }
}
