using System.Diagnostics;
using System.Linq.Expressions;

namespace RalleRex.Data {
    /// <summary>
    /// Objekt enthaltend Einstellungen für ToolTips und Dateinamen
    /// </summary>
    public sealed class SettingInfo {
        /// <summary>
        /// Schaltet die Einstellungsübernahme ein oder aus
        /// </summary>
        /// <remarks>
        /// true erlaubt die Übernahme und false verweigert die Übernahme in TORRERO<br/>
        /// Der Wert hat keinen Einfluss auf die Handles
        /// </remarks>
        public bool IsSettingPersistent { get { return mIsSettingPersistent; } set { mIsSettingPersistent = value; } }
        /// <summary>
        /// Objekt mit Einstellungen
        /// </summary>
        public static SettingInfo Empty { get { return new SettingInfo(); } }
        /// <summary>
        /// Einstellungen für die Handles
        /// </summary>
        public Handles Handles { get { return mHandles; } set { mHandles = value; } }
        /// <summary>
        /// Settings take effect by default; a new instance, including one from Empty, allows the
        /// transfer until this is set to false. Empty builds a new object on every call, so callers
        /// never share state through it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsSettingPersistent = true;
        /// <summary>
        /// Starts non-null so Handles can be read right after construction without a check.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Handles mHandles = new Handles();
        /// <summary>
        /// Legt eine Instanz an
        /// </summary>
        internal SettingInfo() { }
    }
}
