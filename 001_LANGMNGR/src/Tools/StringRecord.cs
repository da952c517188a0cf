using System.Collections.Generic;

namespace LANGMNGR.Tools {
    /// <summary>
    /// container for storing a know string and a couple of language dependend values
    /// @def srd = stringrecord
    /// </summary>
    public class StringRecord {
        private Dictionary<string, string> _RecordSet = new Dictionary<string, string>();

        public StringRecord() {
        
        }

        /// <summary>
        /// add a record set containing a string value and its language information
        /// </summary>
        /// <param name="languageinfo">language information</param>
        /// <param name="stringvalue">string value</param>
        public void AddPair(string languageinfo, string stringvalue) {
            // Pairs with an empty value are dropped, so GetValue returns empty and the lookup
            // falls back to the placeholder.
            if(!string.IsNullOrEmpty(languageinfo) && !string.IsNullOrEmpty(stringvalue)) {
                // Adding the same language a second time throws ArgumentException.
                this._RecordSet.Add(languageinfo, stringvalue);
            }
        }

        /// <summary>
        /// return string value
        /// </summary>
        /// <param name="key">language info</param>
        /// <returns></returns>
        public string GetValue(string key) {
            string ret = string.Empty;
            // A null key throws ArgumentNullException here; callers pass only non-empty keys.
            if(this._RecordSet.ContainsKey(key)) {
                ret = this._RecordSet[key];
            }
            return ret;
        }
    }
}
