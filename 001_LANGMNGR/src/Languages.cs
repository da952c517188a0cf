/*
 * Describes a selectable language as a culture plus a display name, with a list type to hold
 * several of them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

using System.Windows;


namespace LANGMNGR {
    public class Language {
        private string _CultureInfoName = string.Empty;

        public Language(){
        }
        /// <summary>
        /// An invalid culture id is reported and swallowed, leaving CultureInfo null while the
        /// object is still built.
        /// </summary>
        public Language(string CultureInfoId, string name) {
            if(!string.IsNullOrEmpty(CultureInfoId)) {
                try {
                    this.CultureInfo = new CultureInfo(CultureInfoId);
                } catch(ArgumentException argex) {
                    MessageBox.Show(argex.Message, "Culture info", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            if(!string.IsNullOrEmpty(name)) {
                this.Name = name;
            }
        }

        /// <summary>
        /// Excluded from XML serialization; CultureInfoName carries the culture instead.
        /// </summary>
        [XmlIgnore]
        public System.Globalization.CultureInfo CultureInfo {
            get;
            set;
        }

        /// <summary>
        /// added for persistency
        /// </summary>
        public string CultureInfoName {
            // Refreshes the stored name from CultureInfo when one is set, so the two stay in step.
            get {
                if(this.CultureInfo != null) {
                    this._CultureInfoName = this.CultureInfo.Name;
                }
                return this._CultureInfoName;
            }
            // Rebuilds CultureInfo from the stored name; unlike the constructor, an invalid name
            // throws here.
            set {
                this._CultureInfoName = value;
                this.CultureInfo = new CultureInfo(this._CultureInfoName);
            }
        }

        public string Name {
            get;
            set;
        }
    }

    public class Languages : List<Language>{
    
    }
}
