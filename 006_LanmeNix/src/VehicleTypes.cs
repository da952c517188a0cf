/*
 * Lists vehicle categories with German display names and serialisation numbers equal to the
 * declared integers 0 to 3.
 */
using ZALLELOR.Extensions;

namespace LanmeNix {

    /// <summary>
    ///Fahrzeugkategorien.
    /// </summary>
    public enum VehicleTypes : int {
        [EnumDisplayName("---")]
        [EnumDescription("Der Fahrzeugtyp ist unbestimmt.")]
        [EnumSerialisationValue(0)]
        Undefined = 0,

        [EnumDisplayName("Polizei")]
        [EnumDescription("Ein Fahrzeug der Polizei.")]
        [EnumSerialisationValue(1)]
        Police = 1,

        /// <summary>
        /// Firetruck and Ambulance carry no EnumDescription attribute, unlike Undefined and Police.
        /// </summary>
        [EnumDisplayName("Feuerwehr")]
        [EnumSerialisationValue(2)]
        Firetruck = 2,

        [EnumDisplayName("Krankenwagen")]
        [EnumSerialisationValue(3)]
        Ambulance = 3,
    }
}
