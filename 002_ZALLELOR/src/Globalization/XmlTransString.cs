/*
 * Holds one translatable text: its numeric ID, the default text, the translation chosen for the
 * current culture, and whether it was loaded from a language file.
 */
using System;
using System.Diagnostics;




namespace ZALLELOR.Globalization
{
    /// <summary>
    /// In the debugger, shows the ID as eight hex digits followed by the translation.
    /// </summary>
    [DebuggerDisplay("0x{StringID.ToString(\"X8\"),nq} {Translation}", Type = "{GetType().Name,nq}")]
    public sealed class XmlTransString
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsFromLanguageFile = false;
        /// <summary>
        /// AddFromFile sets this to true for entries it parses and AddNewString sets it to false
        /// for entries created in code.
        /// </summary>
        public bool IsFromLanguageFile
        {
            get { return this.mIsFromLanguageFile; }
            set { this.mIsFromLanguageFile = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mStringID = 0;
        public uint StringID
        {
            get { return this.mStringID; }
            set { this.mStringID = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDefaultText = "";
        public string DefaultText
        {
            get { return this.mDefaultText; }
            set { this.mDefaultText = value; }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mTranslation = "";
        public string Translation
        {
            get { return this.mTranslation; }
            set { this.mTranslation = value; }
        }
    }
}
