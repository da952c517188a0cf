/*
 * Names every kind of value a recording can hold, from identifiers and time spans to sensor
 * readings, digital inputs, speeds, positions and debug channels. Each member carries a German
 * display name, a description, an extended text and a serialisation number. For measured
 * quantities the extended text holds the unit. The declared integers simply count 0 to 59, while
 * the serialisation numbers are sparse and grouped, so the two cannot be swapped for one another.
 */
using ZALLELOR.Extensions;

namespace LanmeNix {

    /// <summary>
    ///Arten der aufgezeichneten Messwerte mit ihren Serialisierungswerten.
    /// </summary>
    public enum ValueTypes : int {
        /// <summary>
        /// Undefined is the only member whose declared integer and serialisation number agree, both
        /// 0. It is also the only one with -NA- in all three texts.
        /// </summary>
        [EnumDisplayName("-NA-")]
        [EnumDescription("-NA-")]
        [EnumExtendedText("-NA-")]
        [EnumSerialisationValue(0)]
        Undefined = 0,

        /// <summary>
        /// Entries below 65536 form the first group, numbered in steps of 16 for each kind:
        /// TimeStamp at 16, versions from 32, driver and vehicle identity from 48, time spans from
        /// 64, and source and vehicle type from 80. The low digits count within a kind, so
        /// ProtocolVersion is 32 + 2 = 34.
        /// </summary>
        [EnumDisplayName("Zeitstempel")]
        [EnumDescription("")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(16)]
        TimeStamp = 1,

        [EnumDisplayName("Version")]
        [EnumDescription("")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(32)]
        Version = 2,

        [EnumDisplayName("FirmwareVersion")]
        [EnumDescription("")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(33)]
        FirmwareVersion = 3,

        [EnumDisplayName("ProtocolVersion")]
        [EnumDescription("")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(34)]
        ProtocolVersion = 4,

        /// <summary>
        /// DriverID through VehicleIdentifierNumber run from 48 to 53 without gaps. Any further
        /// member of this kind needs a number not already taken, since two members sharing one
        /// serialisation number could not be told apart by it.
        /// </summary>
        [EnumDisplayName("Fahrer-ID")]
        [EnumDescription("Eindeutige Kennung für den Fahrer.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(48)]
        DriverID = 5,

        [EnumDisplayName("Fahrername")]
        [EnumDescription("Name des Fahrers.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(49)]
        DriverName = 6,

        [EnumDisplayName("Verbindungs-ID")]
        [EnumDescription("ID für die Anmeldung.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(50)]
        ConnectID = 7,

        [EnumDisplayName("Passwort")]
        [EnumDescription("Passwort.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(51)]
        Password = 8,

        [EnumDisplayName("Nummernschild")]
        [EnumDescription("Nummernschild")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(52)]
        LicensePlate = 9,

        [EnumDisplayName("Fahrgestellnummer")]
        [EnumDescription("Fahrgestellnummer")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(53)]
        VehicleIdentifierNumber = 10,

        /// <summary>
        /// The four time-span kinds take 64 to 67 and carry no unit text, unlike the sensor
        /// readings further down.
        /// </summary>
        [EnumDisplayName("Zeitspanne")]
        [EnumDescription("")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(64)]
        TimeSpan = 11,

        [EnumDisplayName("Zykluszeit")]
        [EnumDescription("")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(65)]
        CycleTime = 12,

        [EnumDisplayName("Zeitspanne bis Timeout")]
        [EnumDescription("")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(66)]
        TimeOutSpan = 13,

        [EnumDisplayName("verstrichene Zeitspanne")]
        [EnumDescription("")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(67)]
        ElapseTimeSpan = 14,

        /// <summary>
        /// The member DataSources has the same name as the DataSources enum, so code outside this
        /// enum must write ValueTypes.DataSources to mean this member.
        /// </summary>
        [EnumDisplayName("Datenquelle")]
        [EnumDescription("Gibt den Ursprung an aus dem die Daten erstellt wurden.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(80)]
        DataSources = 15,

        [EnumDisplayName("Fahrzeugtyp")]
        [EnumDescription("Zeigt die Fahrzeugkategorie an.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(81)]
        VehicleType = 16,

        /// <summary>
        /// From here on the numbers lie above 65536, and related kinds share the same multiple of
        /// it. For example, 65552 is 65536 + 16 for the raw acceleration, and 65553 = 65536 + 17 is
        /// its corrected form. The angular velocity and magnetic field pairs follow the same +1
        /// pattern.
        /// </summary>
        [EnumDisplayName("Beschleunigung")]
        [EnumDescription("")]
        [EnumExtendedText("m/s²")]
        [EnumSerialisationValue(65552)]
        SpeedingUpAxial = 17,

        [EnumDisplayName("Beschleunigung korrigiert")]
        [EnumDescription("")]
        [EnumExtendedText("m/s²")]
        [EnumSerialisationValue(65553)]
        SpeedingUpAxialCorrections = 18,

        [EnumDisplayName("Winkelgeschwindigkeit")]
        [EnumDescription("")]
        [EnumExtendedText("rad/s")]
        [EnumSerialisationValue(65568)]
        AngularVelocity = 19,

        [EnumDisplayName("Winkelgeschwindigkeit korrigiert")]
        [EnumDescription("")]
        [EnumExtendedText("rad/s")]
        [EnumSerialisationValue(65569)]
        AngularVelocityCorrections = 20,

        /// <summary>
        /// In all three raw and corrected pairs, both forms share one unit text; here both magnetic
        /// field kinds use mT.
        /// </summary>
        [EnumDisplayName("Magnetfeld")]
        [EnumDescription("")]
        [EnumExtendedText("mT")]
        [EnumSerialisationValue(65584)]
        MagneticField = 21,

        [EnumDisplayName("Magnetfeld korrigiert")]
        [EnumDescription("")]
        [EnumExtendedText("mT")]
        [EnumSerialisationValue(65585)]
        MagneticFieldCorrections = 22,

        /// <summary>
        /// The two ramp kinds follow the magnetic field pair at 65536 + 64 = 65600 and 65601, and
        /// they share one description.
        /// </summary>
        [EnumDisplayName("Rampe 16")]
        [EnumDescription("Ein Kontrollwert welche bei jeder Signalverarbeitung um 1 erhöht wird.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(65600)]
        Ramp16 = 23,

        [EnumDisplayName("Rampe 32")]
        [EnumDescription("Ein Kontrollwert welche bei jeder Signalverarbeitung um 1 erhöht wird.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(65601)]
        Ramp32 = 24,

        /// <summary>
        /// The digital inputs all sit at 2 × 65536 = 131072 plus a multiple of 16. They rise by 16
        /// per input, from the ignition at 131072 + 16 = 131088 up to the siren at 131072 + 224 =
        /// 131296.
        /// </summary>
        [EnumDisplayName("Zündung")]
        [EnumDescription("Zündungssignal am digitalen Eingang.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131088)]
        DInIgnition = 25,

        [EnumDisplayName("Bremse")]
        [EnumDescription("Bremssignal am digitalen Eingang.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131104)]
        DInBrake = 26,

        [EnumDisplayName("Linker Blinker")]
        [EnumDescription("Digitales Eingangssignal für den linken Blinker.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131120)]
        DInLeftBlinker = 27,

        [EnumDisplayName("Rechter Blinker")]
        [EnumDescription("Digitales Eingangssignal für den rechten Blinker.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131136)]
        DInRightBlinker = 28,

        [EnumDisplayName("Abblendlicht")]
        [EnumDescription("Digitales Eingangssignal für das Abblendlicht.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131152)]
        DInLowBeam = 29,

        [EnumDisplayName("Standlicht")]
        [EnumDescription("Digitales Eingangssignal für das Standlicht.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131168)]
        DInSidelights = 30,

        [EnumDisplayName("Aufblendlicht")]
        [EnumDescription("Digitales Eingangssignal für das Aufblendlicht.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131184)]
        DInHighBeam = 31,

        [EnumDisplayName("Hupe")]
        [EnumDescription("Digitales Eingangssignal für die Hupe.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131200)]
        DInHorn = 32,

        [EnumDisplayName("Rückwärtsgang")]
        [EnumDescription("Digitales Eingangssignal für den Rückwärtsgang.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131216)]
        DInReverseGear = 33,

        /// <summary>
        /// The three user-defined inputs sit between reverse gear and the blue light both in number
        /// and in declaration order, at 131232, 131248 and 131264.
        /// </summary>
        [EnumDisplayName("1. Benutzerdefinierter Digitaleingang")]
        [EnumDescription("1. benutzerdefinierter Digitaleingang.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131232)]
        DInUser1 = 34,

        [EnumDisplayName("2. Benutzerdefinierter Digitaleingang")]
        [EnumDescription("2. benutzerdefinierter Digitaleingang.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131248)]
        DInUser2 = 35,

        [EnumDisplayName("3. Benutzerdefinierter Digitaleingang")]
        [EnumDescription("3. benutzerdefinierter Digitaleingang.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131264)]
        DInUser3 = 36,

        [EnumDisplayName("Rundumkennleuchte")]
        [EnumDescription("Digitales Eingangssignal für die Rundumkennleuchte.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131280)]
        DInBlueLight = 37,

        [EnumDisplayName("Sirene")]
        [EnumDescription("Digitales Eingangssignal für die Sirene.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(131296)]
        DInSirene = 38,

        /// <summary>
        /// CanSpeed, CiaSpeed and CalcSpeed share the display name Geschwindigkeit and the unit
        /// km/h, so a display name alone does not identify the kind. Their descriptions differ, and
        /// so do their serialisation numbers, at 3, 4 and 7 times 65536, plus 16.
        /// </summary>
        [EnumDisplayName("Geschwindigkeit")]
        [EnumDescription("Dem CAN-BUS entnommene Geschwindigkeit.")]
        [EnumExtendedText("km/h")]
        [EnumSerialisationValue(196624)]
        CanSpeed = 39,

        [EnumDisplayName("Geschwindigkeit")]
        [EnumDescription("Geschwindigkeit entnommen aus den CIA447-Werten.")]
        [EnumExtendedText("km/h")]
        [EnumSerialisationValue(262160)]
        CiaSpeed = 40,

        /// <summary>
        /// All GPS kinds sit on 5 × 65536 = 327680 and step by 16: speed 327696, position 327712,
        /// direction 327728, time 327744 and height 327760.
        /// </summary>
        [EnumDisplayName("GPS-Geschwindigkeit")]
        [EnumDescription("Geschwindigkeit aus den NMEA-Daten.")]
        [EnumExtendedText("km/h")]
        [EnumSerialisationValue(327696)]
        GpsSpeed = 41,

        /// <summary>
        /// GpsPosition and GpsTimeStamp have empty unit texts, while speed, direction and height
        /// carry km/h, ° and m.
        /// </summary>
        [EnumDisplayName("GPS-Position")]
        [EnumDescription("Positionangabe, entnommen aus den NMEA-Daten.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(327712)]
        GpsPosition = 42,

        [EnumDisplayName("GPS-Richtung")]
        [EnumDescription("Richtungsangabe, entnommen aus den NMEA-Daten.")]
        [EnumExtendedText("°")]
        [EnumSerialisationValue(327728)]
        GpsDirection = 43,

        [EnumDisplayName("GPS-Zeit")]
        [EnumDescription("Zeitstempel, entnommen aus den NMEA-Daten.")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(327744)]
        GpsTimeStamp = 44,

        [EnumDisplayName("GPS-Höhe")]
        [EnumDescription("Höhenangabe, entnommen aus den NMEA-Daten.")]
        [EnumExtendedText("m")]
        [EnumSerialisationValue(327760)]
        GpsHeightAbove0 = 45,

        /// <summary>
        /// The computed kinds use 7 × 65536 = 458752 as their base. Speed sits at +16, the two
        /// distance kinds side by side at +32 and +33, and Trigger at +48.
        /// </summary>
        [EnumDisplayName("Geschwindigkeit")]
        [EnumDescription("Berechnete Geschwindigkeit.")]
        [EnumExtendedText("km/h")]
        [EnumSerialisationValue(458768)]
        CalcSpeed = 46,

        [EnumDisplayName("Tageskilometer")]
        [EnumDescription("Die Entfernung der aktuellen Messung.")]
        [EnumExtendedText("m")]
        [EnumSerialisationValue(458784)]
        DistanceSince = 47,

        /// <summary>
        /// Both distance kinds give their unit text as m.
        /// </summary>
        [EnumDisplayName("Kilometerstand")]
        [EnumDescription("Kilometerstand")]
        [EnumExtendedText("m")]
        [EnumSerialisationValue(458785)]
        DistanceAbsolute = 48,

        [EnumDisplayName("Trigger")]
        [EnumDescription("Trigger")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(458800)]
        Trigger = 49,

        /// <summary>
        /// The ten debug channels occupy 13 × 65536 = 851968 plus 16 to 25, one apart, so Debug01
        /// is 851984 and Debug10 is 851993. Their declared integers, 50 to 59, follow the same
        /// order.
        /// </summary>
        [EnumDisplayName("Debug 01")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851984)]
        Debug01 = 50,

        [EnumDisplayName("Debug 02")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851985)]
        Debug02 = 51,

        [EnumDisplayName("Debug 03")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851986)]
        Debug03 = 52,

        [EnumDisplayName("Debug 04")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851987)]
        Debug04 = 53,

        [EnumDisplayName("Debug 05")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851988)]
        Debug05 = 54,

        [EnumDisplayName("Debug 06")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851989)]
        Debug06 = 55,

        [EnumDisplayName("Debug 07")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851990)]
        Debug07 = 56,

        [EnumDisplayName("Debug 08")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851991)]
        Debug08 = 57,

        [EnumDisplayName("Debug 09")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851992)]
        Debug09 = 58,

        /// <summary>
        /// Debug10 is the last member, so it holds both the highest declared integer, 59, and the
        /// highest serialisation number, 851993.
        /// </summary>
        [EnumDisplayName("Debug 10")]
        [EnumDescription("Debugwert")]
        [EnumExtendedText("")]
        [EnumSerialisationValue(851993)]
        Debug10 = 59,
    }
}
