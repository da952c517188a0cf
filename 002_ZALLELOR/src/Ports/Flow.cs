using ZALLELOR.Extensions;

namespace ZALLELOR.Ports
{
    /// <summary>
    /// Direction of traced data. Values 0 and 1 are fixed explicitly, so reordering the members
    /// keeps them.
    /// </summary>
    public enum Flow
    {
        /// <summary>
        /// Daten die gesendet wurden
        /// </summary>
        Transmit= 0,

        /// <summary>
        /// Daten die empfangen wurden
        /// </summary>
        Receive= 1
    }
}
