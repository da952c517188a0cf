/*
 * Holds one setup as six parts: description, options, firmware list, extension list, settings and
 * pages. Each part is a read/write property over a private field. Every field is created when the
 * object is built, so a new instance starts with empty parts rather than nulls until a setter
 * replaces one.
 */
using System.Windows;
using System.Xml.Serialization;
using System.Diagnostics;
using System.ComponentModel;
using System.IO.Compression;


namespace RalleRex.Data.Setup
{
    public class Setup
    {
        public SetupDescription Description
        {
            get
            {
                return mDescription;
            }
            // The setter stores the given value with no check, so a null assigned here is what
            // later reads return; the other setters behave the same.
            set
            {
                mDescription = value;
            }
        }
        public SetupOptions Options
        {
            get
            {
                return mOptions;
            }
            set
            {
                mOptions = value;
            }
        }

        public SetupFWList FWList
        {
            get
            {
                return mFWList;
            }
            set
            {
                mFWList = value;
            }
        }

        public SetupEXList EXList
        {
            get
            {
                return mEXList;
            }
            set
            {
                mEXList = value;
            }
        }

        public SettingList Settings
        {
            get
            {
                return mSettings;
            }
            set
            {
                mSettings = value;
            }
        }

        public SetupPageList Pages
        {
            get
            {
                return mPages;
            }
            set
            {
                mPages = value;
            }
        }


        /// <summary>
        /// Hidden from the debugger so variable views show each part once, through its property,
        /// and not again as this backing field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SetupDescription mDescription = new SetupDescription();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SetupOptions mOptions = new SetupOptions();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SetupFWList mFWList = new SetupFWList();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SetupEXList mEXList = new SetupEXList();

        /// <summary>
        /// Unlike the other parts, the settings list is built with an argument, and that argument
        /// is null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingList mSettings = new SettingList(null);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SetupPageList mPages = new SetupPageList();

    }
  
}
