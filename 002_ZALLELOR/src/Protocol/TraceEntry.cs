using ZALLELOR.Extensions;
using ZALLELOR.Ports;
using System;

namespace ZALLELOR.Protocol
{
    /// <summary>
    /// Mit der Enum-Flag-Zentrale kann man festlegen welche Tracetypen 
    /// nicht geloggt werden es werden auch nur die geloggt durhc
    /// die die Flags als gesetzt gelten.
    /// </summary>
    [Flags]
    public enum TraceTypes : uint
    {
        /// <summary>
        /// Leerer Eintrag
        /// </summary>
        [EnumExtendedText("NUL")]
        [EnumDisplayName("empty trace")]
        [EnumDescription("Leerer Traceeintrag")]
        Null = 1,
        /// <summary>
        /// Ein Fehler bei der Ausführung.
        /// Zu ErrorHandled siehe unten.
        /// </summary>
        [EnumExtendedText("EHI")]
        [EnumDisplayName("critical error")]
        [EnumDescription("Meldung über einen schweren Fehler")]
        ErrorCritical = 1 << 1,
        /// <summary>
        /// Ein Fehler der aber behandelt wird und daher nicht sonderlich wichtig ist.
        /// Ein Fehler der sofort jegliche Funktion unterbindet ist Critical
        /// Ein Fehler der aber herausgefiltert wird ist Handled
        /// </summary>
        [EnumExtendedText("ELO")]
        [EnumDisplayName("error handled")]
        [EnumDescription("Ein Fehler der behandelt werden konnte")]
        ErrorHandled = 1 << 2,
        /// <summary>
        /// Weitere Informationen, meist handelt es sich dabei um Statusmeldungen
        /// welche eine Funktion erzeugt. Dazu gehören also Meldungen welche die 
        /// erntscheidung des Programmes begründen.
        /// </summary>
        [EnumExtendedText("INF")]
        [EnumDisplayName("information")]
        [EnumDescription("Informationen zum aktuellen Vorgang")]
        Information = 1 << 3,
        /// <summary>
        /// Eines oder mehrere Objekte benutzerdefiniert und Strukturiert
        /// </summary>
        [EnumExtendedText("OBJ")]
        [EnumDisplayName("customer data")]
        [EnumDescription("Unbekannte Daten")]
        Customer = 1 << 4,
        /// <summary>
        /// Empfangene Daten
        /// </summary>
        [EnumExtendedText("RXD")]
        [EnumDisplayName("received data")]
        [EnumDescription("Empfangene Daten")]
        ReceivedData = 1 << 5,
        /// <summary>
        /// Gesendete Daten
        /// </summary>
        [EnumExtendedText("TXD")]
        [EnumDisplayName("transmitted data")]
        [EnumDescription("Gesendete Daten")]
        TransmitData = 1 << 6,
        /// <summary>
        /// Alle Enträge, also jeder Eintrag.
        /// </summary>
        [EnumExtendedText("TXD")]
        [EnumDisplayName("transmitted data")]
        [EnumDescription("Gesendete Daten")]
        All = Null | ErrorCritical | ErrorHandled | Information | Customer | ReceivedData | TransmitData
    }

    /// <summary>
    /// Stages of traced data, from raw transmitted bytes to interpreted content. Each member is its
    /// own bit so levels combine, e.g. Transmitted | Interpreted is 17. There is no zero member, so
    /// 0 names no level.
    /// </summary>
    [Flags]
    public enum TraceLevels : uint
    {
        /// <summary>
        /// Die Daten in dem Zustand wie sie übertragen wurden.
        /// </summary>
        [EnumDisplayName("Transmitted")]
        [EnumDescription("Die Daten in dem Zustand wie sie übertragen wurden.")]
        Transmitted = 1,
        /// <summary>
        /// Die Daten ohne den Rahmen für die Übertragung.
        /// Zum Beispiel CTR, Die Länge, Adressen sowie andere Kontrollbytes werden entfernt.
        /// </summary>
        [EnumDisplayName("Unframed")]
        [EnumDescription("Die Daten ohne den Rahmen für die Übertragung.")]
        Unframed = 1 << 1,
        /// <summary>
        /// Die Daten unverschlüsselt.
        /// </summary>
        [EnumDisplayName("Uncrypt")]
        [EnumDescription("Die Daten unverschlüsselt.")]
        Uncrypt = 1 << 2,
        /// <summary>
        /// Die Daten ohne Komprimierung.
        /// </summary>
        [EnumDisplayName("Uncompress")]
        [EnumDescription("Die Daten ohne Komprimierung.")]
        Uncompress = 1 << 3,
        /// <summary>
        /// Die interpretierten Daten.
        /// Interpretiert = VIB + vh + tDUF
        /// </summary>
        [EnumDisplayName("Interpreted")]
        [EnumDescription("Die interpretierten Daten.")]
        Interpreted = 1 << 4,
    }

    /// <summary>
    /// Text for customer data. Only this callback receives the requested level, so one handler must
    /// serve every TraceLevels value it is called with.
    /// </summary>
    public delegate string InterpretTraceCustomerDelegate(TraceLine oLine, TraceLevels eLevel);
    /// <summary>
    /// One delegate type per fixed level, with the level implied by the type. The signatures match,
    /// but the types are not interchangeable as parameters.
    /// </summary>
    public delegate string InterpretTraceTransmittedDelegate(TraceLine oLine);
    public delegate string InterpretTraceUnframedDelegate(TraceLine oLine);
    public delegate string InterpretTraceUncryptDelegate(TraceLine oLine);
    public delegate string InterpretTraceUncompressDelegate(TraceLine oLine);
    public delegate string InterpretTraceInterpretedDelegate(TraceLine oLine);
}
