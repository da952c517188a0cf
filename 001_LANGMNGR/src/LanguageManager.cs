/*
 * Loads an XML language file through an XPath parser and serves localized strings from it through
 * one shared instance. LoadLanguageFile must run first: it creates the parser and fills the list
 * of enabled languages from the file's culture entries. A caller then sets CurrentLanguage and
 * calls LoadStrings, which rebuilds the string container with only that culture's values.
 * GetStringById reads from that container, so after CurrentLanguage changes, LoadStrings must run
 * again or lookups fall back to NotDefinedString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Linq;

using XMLTOOLS;
using LANGMNGR.Tools;
using System.IO;


using System.Reflection;

namespace LANGMNGR {
    public class LanguageManager {
        private static readonly string DFLT_NOT_DEFINED = "-???-";

        #region Xpath expressions
        /// <summary>
        /// Resolved once when the type initializes: the folder of the executing assembly plus
        /// appdata\lang\index.xml, joined with a Windows backslash. LoadLanguageFile does not read
        /// it; callers pass it in.
        /// </summary>
        private static readonly string LANGUAGEFILE = string.Format(@"{0}\appdata\lang\index.xml", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

        private static readonly string INVALID_CONFIG = "Invalid language file configuration! Empty attributes are not allowed!";
        private static readonly string AVAILBL_CULTURES = "/Strings/AvailableCultures/Culture/@Value";
        private static readonly string AVAILBL_LANGNAMES = "/Strings/AvailableCultures/Culture/@Name";
        private static readonly string AVAILBL_LANG_STATUS = "/Strings/AvailableCultures/Culture/@Enabled";
        /// <summary>
        /// Format template where {0} is the string id and {1} the culture tag; for id ok and
        /// culture en-US it selects the Value elements with culture en-US under the String whose id
        /// is ok.
        /// </summary>
        private static string STRING_BY_LANGUAGE = "/Strings/Strings/String[@id='{0}']/Value[@culture='{1}']";
        private static readonly string AVL_STRINGS = "/Strings/Strings/String/@id";
        #endregion

        private XpathXmlParser _xpath = null;
        private StringContainer _stringContainer = new StringContainer();
        private Languages _languages = new Languages();

        private static LanguageManager _instance = new LanguageManager();
        /// <summary>
        /// protected constructor for singleton pattern
        /// </summary>
        protected LanguageManager() {
            this.NotDefinedString = LanguageManager.DFLT_NOT_DEFINED;
        }

        /// <summary>
        /// Returns 0 after loading, or -1 for a null or empty filename, which leaves the parser and
        /// the language list unchanged.
        /// </summary>
        public int LoadLanguageFile(string filename) {
            int ret = 0;
            if(!string.IsNullOrEmpty(filename)) {
                this._xpath = new XpathXmlParser(filename);

                this.InitAvailableLanguages();
            } else {
                ret = -1;
            }
            return ret;
        }
        /// <summary>
        /// fills the list containing all available languages
        /// </summary>
        private void InitAvailableLanguages() {
            List<string> culture_ids = this._xpath.GetNodeValuesByPath(LanguageManager.AVAILBL_CULTURES);
            List<string> language_names = this._xpath.GetNodeValuesByPath(LanguageManager.AVAILBL_LANGNAMES);
            List<string> enable_state = this._xpath.GetNodeValuesByPath(LanguageManager.AVAILBL_LANG_STATUS);

            // The three attribute lists are read separately and paired by index, so their lengths
            // must agree; a Culture element lacking one attribute shortens one list and fails this
            // check.
            bool cond1 = culture_ids.Count == language_names.Count && language_names.Count == enable_state.Count;

            var invalid_cultureids = from x in culture_ids
                                     where string.IsNullOrEmpty(x)
                                     select x;
            var inavlid_languagenames = from x in language_names
                                        where string.IsNullOrEmpty(x)
                                        select x;
            var invalid_enablestate = from x in enable_state
                                      where string.IsNullOrEmpty(x)
                                      select x;
            
            if(cond1) {
                // Any empty attribute aborts the whole load after the message, so no language is
                // added.
                if(invalid_cultureids.Count() > 0 || inavlid_languagenames.Count() > 0 || invalid_enablestate.Count() > 0) {
                    MessageBox.Show(LanguageManager.INVALID_CONFIG, "Language file", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                } else {
                    for(int idx = 0; idx < culture_ids.Count(); idx++) {
                        string culture_id = culture_ids[idx];
                        string language_name = language_names[idx];

                        // Convert.ToBoolean accepts true or false in any letter case; disabled
                        // entries are skipped, and any other text throws a FormatException.
                        if(Convert.ToBoolean(enable_state[idx])) {
                            Language lang = new Language(culture_id, language_name);
                            this._languages.Add(lang);
                        }
                    }
                }
            } else {
                MessageBox.Show("Inconsistent language file configuration!","Language file", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void LoadStrings() {
            if(this.CurrentLanguage != null) {
                // Values in the file are matched on the IETF tag, for example en-US, and stored
                // under that same tag, which GetStringById later queries.
                string culture_id = this.CurrentLanguage.CultureInfo.IetfLanguageTag;

                if(!string.IsNullOrEmpty(culture_id)) {
                    List<string> string_ids = this._xpath.GetNodeValuesByPath(LanguageManager.AVL_STRINGS);
                    
                    // Cleared first so strings from an earlier culture do not remain; an id listed
                    // twice in the file would still make the dictionary add throw.
                    this._stringContainer.Clean();

                    foreach(string id in string_ids) {
                        string path = string.Format(LanguageManager.STRING_BY_LANGUAGE, id, culture_id);
                        List<string> result = this._xpath.GetNodeValuesByPath(path);
                        // Ids with no value or more than one value for this culture are skipped
                        // without notice, so lookups for them return NotDefinedString.
                        if(result != null && result.Count() == 1) {
                            StringRecord sr = new StringRecord();
                            if(!string.IsNullOrEmpty(result[0])) {
                                sr.AddPair(culture_id, result[0]);
                                this._stringContainer.AddRecord(id, sr);
                            } else {
                                // An empty value is reported, but the loop goes on with the
                                // remaining ids.
                                MessageBox.Show(LanguageManager.INVALID_CONFIG, "Language file", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Returns an empty string when the id is empty or no culture is selected, and
        /// NotDefinedString when the id has no value for the current culture.
        /// </summary>
        public string GetStringById(string stringid) {
            string value = string.Empty;
            if(!string.IsNullOrEmpty(stringid) && this.CurrentLanguage != null && this.CurrentLanguage.CultureInfo != null) {
                value = this._stringContainer.GetString(stringid, this.CurrentLanguage.CultureInfo.IetfLanguageTag);
                if(string.IsNullOrEmpty(value)) {
                    value = this.NotDefinedString;
                }
            }
            return value;
        }

        public Languages AvailableLanguages {
            get{
                return this._languages;
            }
        }
        public Language CurrentLanguage {
            get;
            set;
        }
        public string NotDefinedString {
            get;
            set;
        }

        #region singleton
        /// <summary>
        /// path to language file
        /// </summary>
        public static string LanguageFile {
            get{
                return LANGUAGEFILE;
            }
        }
        /// <summary>
        /// property for singleton access
        /// </summary>
        public static LanguageManager Instance {
            get{
                return LanguageManager._instance;
            }
        }
        #endregion
    }
}
