/*
 * A display string tied to a handle, with a translatable flag and a Changed event. Setting Value
 * or calling RaiseChanged raises the event. Clone copies handle, text and flag into a new object,
 * and handlers on Changed are not carried over. IDStringNonTranslatable fixes the handle to
 * UInt32HandleNone and the flag to false.
 */
using System;
using System.Diagnostics;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Data;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Data
{
    /// <summary>
    /// In the debugger, shows the handle ID as eight hex digits followed by the text and the
    /// runtime type.
    /// </summary>
    [DebuggerDisplay("0x{Handle.ID.ToString(\"X8\"),nq} {Value,nq}, Type = {GetType().Name,nq}")]
    public class IDString : HandleObject, IIDString, IString, ICloneable<IDString>
    {
        #region Properties
        private string _value;
        public IDString(UInt32Handle handle, String value, bool isTranslatable) : base(handle)
        {
            _value = value;
            this.IsTranslatable = isTranslatable;
        }

        /// <summary>
        /// Text-only form: the handle is a clone of the invalid handle and IsTranslatable stays
        /// false.
        /// </summary>
        public IDString(String value) : base(UInt32HandleInvalid.Handle.Clone())
        {
            _value = value;
        }

        public String Value
        {
            get => _value;
            // Every assignment raises Changed, even if the text is the same as before.
            set
            {
                _value = value;
                OnChanged();
            }
        }

        public bool IsTranslatable { get; }

        public event ChangedDelegate Changed;
        #endregion

        public override string ToString()
        {
            return this.Value;
        }

        public IDString Clone()
        {
            return new IDString(this.Handle, this.Value, this.IsTranslatable);
        }
        IString ICloneable<IString>.Clone() => Clone();

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed();
            }
        }

        /// <summary>
        /// Lets callers notify listeners without changing Value, for example when a display text
        /// should be refreshed.
        /// </summary>
        public void RaiseChanged()
        {
            OnChanged();
        }
    }

    public class IDStringNonTranslatable : IDString
    {
        /// <summary>
        /// Shared empty, non-translatable name, used by RootFolder.
        /// </summary>
        public static readonly IDString None = new IDStringNonTranslatable("");

        public IDStringNonTranslatable(string value) : base(UInt32HandleNone.Handle, value, false)
        {
        }
    }
}
