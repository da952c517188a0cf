using System.Collections.Generic;

namespace LANGMNGR.Tools {
    /// <summary>
    /// this is a wrapper class for overall language string management.
    /// it contains a list of string records
    /// @def srlst = string id, stringrecord
    /// </summary>
    public class StringContainer {
        private Dictionary<string, StringRecord> _StringRecords = new Dictionary<string, StringRecord>();

        public StringContainer() {
        }

        /// <summary>
        /// retrieve the language dependend speciifc string value
        /// </summary>
        /// <param name="stringid">id of the stringrecord</param>
        /// <param name="languageid">languageinfo id to get specific stringentry from stringrecord</param>
        /// <returns></returns>
        public string GetString(string stringid, string languageid) {
            string ret = string.Empty;
            // Empty or null arguments yield an empty string, which callers treat the same as a
            // missing entry.
            if(!string.IsNullOrEmpty(stringid) && !string.IsNullOrEmpty(languageid)) {
                // Checked first, because the dictionary indexer throws KeyNotFoundException for an
                // unknown id.
                if(this._StringRecords.ContainsKey(stringid)) {
                    ret = this._StringRecords[stringid].GetValue(languageid);
                }
            }
            return ret;
        }
        /// <summary>
        /// store a string record with its id
        /// </summary>
        /// <param name="stringid">id as foundable as a key using GetString()</param>
        /// <param name="record">the string record containing the string values</param>
        public void AddRecord(string stringid, StringRecord record) {
            // Null records or empty ids are ignored silently; an id that is already stored throws
            // ArgumentException.
            if(!string.IsNullOrEmpty(stringid) && record != null) {
                this._StringRecords.Add(stringid, record);
            }
        }
        /// <summary>
        /// clean container.
        /// </summary>
        public void Clean() {
            // Must be called before adding the same ids again, because AddRecord does not
            // overwrite.
            this._StringRecords.Clear();
        }
    }
}
