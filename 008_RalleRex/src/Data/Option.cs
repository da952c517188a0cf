/*
 * An empty serializable data object whose only behavior is raising PropertyChanged on request; the
 * event's backing field is marked NonSerialized so that subscribers are not serialized along with
 * the object.
 */
namespace RalleRex.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;

    [Serializable()]
    [DebuggerDisplay("Option", Type = "{GetType().Name,nq}")]
    public sealed class Option : INotifyPropertyChanged
    {
        /// <summary>Event für Änderung von Daten.</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Löst das PropertyChangedEvent aus.
        /// </summary>
        /// <param name="szPropertyName">Feld das geändert wurde.</param>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            // Reading the event into a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler onPropertyChanged = PropertyChanged;
            if (onPropertyChanged != null)
            {
                onPropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }
    }
}
