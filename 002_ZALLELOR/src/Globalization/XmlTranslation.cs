/*
 * Keeps the translatable strings for one culture in memory, sorted by numeric ID, and loads them
 * from and saves them to an XML file whose root element is Strings. Read clears the lists and
 * parses the base file through AddFromFile, which picks each entry's translation for Culture, and
 * the indexer calls Read the first time it is used. AddNewString and CheckDefaultString change
 * entries in memory and set IsDataChanged. Write merges memory into the base file through
 * CopyToFile, updating matching elements and appending new ones. Dispose writes when IsDataChanged
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using System.IO;
using System.Xml;

using ZALLELOR.Extensions;



namespace ZALLELOR.Globalization
{
    /// <summary>
    /// In the debugger, shows the culture name and the number of stored strings.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Culture.Name,nq} (Count = {Strings.Count})", Type = "{GetType().Name,nq}")]
    public sealed class XmlTranslation : IDisposable
    {
        #region Constants
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameRoot = "Strings";

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameElement = "String";

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameTranslation = "Translation";

        /// <summary>
        /// primärer Schlüssel für den XML-Sprachdatensatz
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameStringID = "ID";

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameDefault = "DefaultText";

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameCulture = "Culture";

        /// <summary>
        /// CopyToFile sets this to "true" on String and Translation elements whose text it replaced
        /// with the value from memory.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameOverwritten = "Overwritten";

        /// <summary>
        /// CopyToFile sets this to "true" on String and Translation elements that it created
        /// itself.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameAutoCreate = "AutoCreate";

        /// <summary>
        /// Container written at the top of the root. It holds one Invalid child per text that was
        /// recorded with string ID 0.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameInvalids = "Invalids";

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private const string XmlNameInvalid = "Invalid";
        #endregion

        #region Deconstruction
        /// <summary>
        /// Defaults to the UI culture of the thread that constructs the object.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Globalization.CultureInfo mCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// A relative name is resolved by File.Exists, Load and Save against the process's current
        /// directory.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string mXmlBaseFileName = "XmlTranslation.xml";

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool mIsBaseFileRead = false;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool mIsDataChanged = false;
        /// <summary>
        /// Saves pending changes to the base file and ignores any exception from Write, so a failed
        /// save is lost silently.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (IsDataChanged)
                {
                    Write();
                }
            }
            catch (System.Exception)
            { }
        }
        #endregion

        #region Properties
        /// <summary>
        /// aktuelle Kultur
        /// </summary>
        public System.Globalization.CultureInfo Culture
        {
            get { return this.mCulture; }
            private set { this.mCulture = value; }
        }
        #endregion

        /// <param name="nStringID">Sprachtext-ID</param>
        public XmlTransString this[uint nStringID]
        {
            // Loads the base file on first access only. Entries added afterwards stay in memory
            // until Write.
            get
            {
                if (!IsBaseFileRead)
                {
                    Read();
                }
                int nIndex = IndexOf(nStringID);
                // Returns null when the ID is not stored. This is always the case for IDs 0 and
                // 0xFFFFFFFF, which AddString never keeps.
                return (nIndex >= 0)
                    ? Strings[nIndex]
                    : null;
            }
        }

        #region Properties
        /// <summary>
        /// Dateiname der Ausgangs XML-Datei
        /// </summary>
        public string XmlBaseFileName
        {
            get { return this.mXmlBaseFileName; }
            set { this.mXmlBaseFileName = value; }
        }

        /// <summary>
        /// HashTable- und XmlNodes sind gefüllt
        /// </summary>
        public bool IsBaseFileRead
        {
            get { return this.mIsBaseFileRead; }
            private set { this.mIsBaseFileRead = value; }
        }
        /// <summary>
        /// AddString and CheckDefaultString set this flag, Read and Write clear it, and Dispose
        /// saves when it is set.
        /// </summary>
        public bool IsDataChanged
        {
            get { return this.mIsDataChanged; }
            set { this.mIsDataChanged = value; }
        }
        #endregion


        #region Globals
        /// <summary>
        /// Distinct default texts, as compared by strcmp, that were added under string ID 0.
        /// </summary>
        private List<string> Invalids = new List<string>();

        /// <summary>
        /// Kept sorted ascending by StringID with no duplicate IDs. AddString maintains this and
        /// IndexOf depends on it.
        /// </summary>
        private List<XmlTransString> Strings = new List<XmlTransString>();
        #endregion


        #region Construction
        /// <summary>
        /// Null arguments keep the field defaults. Nothing is read until Read or the indexer is
        /// called.
        /// </summary>
        public XmlTranslation(string szXmlBaseFileName = null, System.Globalization.CultureInfo oCulture = null)
        {
            if (szXmlBaseFileName != null)
            {
                XmlBaseFileName = szXmlBaseFileName;
            }
            if (oCulture != null)
            {
                Culture = oCulture;
            }
        }

        /// <summary>
        /// Discards everything held in memory, including unsaved AddNewString entries, before
        /// reloading the base file.
        /// </summary>
        public void Read()
        {
            Invalids.Clear();
            Strings.Clear();
            AddFromFile(XmlBaseFileName);
            IsBaseFileRead = true;
            // AddString set the flag for every loaded entry, so it is cleared here because memory
            // now matches the file.
            IsDataChanged = false;
        }

        /// <summary>
        /// Can also be called for further files after Read. An entry whose ID is already stored
        /// replaces the earlier one, so the file read last wins.
        /// </summary>
        public void AddFromFile(string szXmlFileName)
        {
            // aktuelle UI-Kultur wählen
            if (Culture == null)
            {
                Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            }

            // Existenz prüfen ...
            if (!File.Exists(szXmlFileName))
            {
                // A missing file adds nothing and raises no error. Read still marks the base file
                // as read and leaves the list empty.
                return;
            }
            XmlDocument oDoc = new XmlDocument();
            // No resolver, so external DTDs and entities referenced by the file are not fetched.
            oDoc.XmlResolver = null;
            oDoc.Load(szXmlFileName);

            // Only direct children of a root named Strings are scanned. Elements not named String,
            // and String elements without an ID attribute, are skipped.
            XmlNodeList oNodeList = oDoc.SelectNodes("/Strings/*");
            foreach (XmlNode oNodeString in oNodeList)
            {
                if (oNodeString.NodeType == XmlNodeType.Element)
                {
                    if (oNodeString.Name.strcmp(XmlNameElement) == CompareResult.Equally)
                    {
                        XmlAttribute oAttr = oNodeString.Attributes[XmlNameStringID];
                        if (oAttr != null)
                        {
                            uint nStringID = 0;
                            // The ID is either decimal, as "42", or hex after a leading 'x', as
                            // "x2A", and both give 42. A value that fails to parse skips the
                            // element.
                            if (oAttr.Value[0] != 'x')
                            {
                                if (!uint.TryParse(oAttr.Value, out nStringID))
                                {
                                    continue;
                                }
                            }
                            else if (!uint.TryParse(oAttr.Value.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out nStringID))
                            {
                                continue;
                            }

                            XmlTransString oTrans = new XmlTransString();
                            oTrans.IsFromLanguageFile = true;
                            oTrans.StringID = nStringID;

                            oAttr = oNodeString.Attributes[XmlNameDefault];
                            if (oAttr != null)
                            {
                                oTrans.DefaultText = oAttr.Value;
                            }
                            // The default text is the fallback when no Translation child matches
                            // the culture.
                            oTrans.Translation = oTrans.DefaultText;

                            foreach (XmlNode oNodeTrans in oNodeString.ChildNodes)
                            {
                                if (oNodeTrans.NodeType == XmlNodeType.Element)
                                {
                                    if (CompareResult.Equally == oNodeTrans.Name.strcmp(XmlNameTranslation))
                                    {
                                        // es muss nicht unbedingt die aktuelle Kultur passen ...
                                        // es reicht auch die Kurzform (ohne Kulturanhang)
                                        // z.B. "de-DE" passt auch für "de"
                                        oAttr = oNodeTrans.Attributes[XmlNameCulture];
                                        if (oAttr != null)
                                        {
                                            string szCulture = oAttr.Value;
                                            // An exact culture match ends the search. A
                                            // parent-culture match is taken but the search goes
                                            // on, so for de-DE the children "de" then "de-DE" end
                                            // with the de-DE text.
                                            if (CompareResult.Equally == szCulture.strcmp(Culture.Name))
                                            {
                                                oTrans.Translation = oNodeTrans.InnerText;
                                                break;      // absolut passend!
                                            }
                                            else if (CompareResult.Equally == szCulture.strcmp(Culture.Parent.Name))
                                            {
                                                oTrans.Translation = oNodeTrans.InnerText;
                                                // nicht auf den Sprachkürzelanhang ableiten, sondern vollständigen Treffer finden
                                            }
                                        }
                                    }
                                }
                            }

                            // IDs 0 and 0xFFFFFFFF are filtered out inside AddString, not here.
                            AddString(oTrans);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the given text as both default and translation, and replaces any stored entry with
        /// the same ID. For ID 0 or 0xFFFFFFFF the returned object is not kept in Strings.
        /// </summary>
        public XmlTransString AddNewString(uint nStringID, string szOrginal)
        {
            XmlTransString oTranslation = new XmlTransString();
            oTranslation.IsFromLanguageFile = false;
            oTranslation.StringID = nStringID;
            oTranslation.DefaultText = szOrginal;
            oTranslation.Translation = szOrginal;

            AddString(oTranslation);
            return oTranslation;
        }

        /// <summary>
        /// Drops ID 0xFFFFFFFF and records ID 0 only in Invalids. Any other ID is inserted at its
        /// sorted position or replaces the entry with that ID.
        /// </summary>
        private void AddString(XmlTransString oTranslation)
        {
            if (oTranslation.StringID == 0xFFFFFFFF)
            {
                return;
            }
            if (oTranslation.StringID == 0)
            {
                // Each text is added to Invalids only once. A duplicate leaves the list and
                // IsDataChanged unchanged.
                if (null == Invalids.Find(m => CompareResult.Equally == m.strcmp(oTranslation.DefaultText)))
                {
                    Invalids.Add(oTranslation.DefaultText);
                    IsDataChanged = true;
                }
                return;
            }

            int nIndex = IndexOf(oTranslation.StringID);
            if (nIndex < 0)
            {
                // IndexOf returns the complement of the insertion point when the ID is absent.
                // With IDs 2, 5, 9 and new ID 7 it returns ~2, and the entry is inserted at index
                // 2.
                Strings.Insert(~nIndex, oTranslation);
            }
            else
            {
                // A replacement drops the old object, so references held by callers no longer
                // reach the stored entry.
                Strings[nIndex] = oTranslation;
            }
            IsDataChanged = true;
        }

        /// <summary>
        /// Intended for an entry obtained from the indexer together with the source text currently
        /// in use. Only DefaultText is synchronised; Translation is left as is.
        /// </summary>
        public XmlTransString CheckDefaultString(XmlTransString oTransString, string szOriginal)
        {
            if (oTransString.DefaultText != szOriginal)
            {
                oTransString.DefaultText = szOriginal;
                IsDataChanged = true;
            }
            return oTransString;
        }

        /// <summary>
        /// Like List.BinarySearch, returns the index of the ID, or the bitwise complement of the
        /// index where it would be inserted.
        /// </summary>
        private int IndexOf(uint nStringID)
        {
            // IDs 0 and 0xFFFFFFFF are never stored, so they report not found immediately.
            if (Strings.Count == 0 || nStringID == 0 || nStringID == 0xFFFFFFFF)
            {
                return -1;
            }

            int nIndexBef = 0;
            int nIndexMid = 0;
            // Stored IDs are distinct and at least 1 in ascending order, so ID n cannot sit beyond
            // index n−1. Capping the upper bound at n narrows short searches.
            int nIndexLas = (int)Math.Min((uint)(Strings.Count - 1), nStringID);

            // für kleinere Arrays direkt: (<= 5 ) mittendrin umschalten
            while (nIndexLas - nIndexBef > 5)
            {
                nIndexMid = nIndexBef + ((nIndexLas - nIndexBef) >> 1);
                if (Strings[nIndexMid].StringID == nStringID)
                {
                    return nIndexMid;
                }
                if (Strings[nIndexMid].StringID < nStringID)
                {
                    nIndexBef = nIndexMid;
                }
                else
                {
                    nIndexLas = nIndexMid;
                }
            }

            // Scans the remaining few slots one by one. nFormerIndex tracks the first slot whose
            // ID is not smaller, which is the insertion point.
            int nFormerIndex = nIndexBef;
            while (nIndexBef <= nIndexLas)
            {
                if (Strings[nIndexBef].StringID == nStringID)
                {
                    return nIndexBef;
                }
                else if (Strings[nIndexBef].StringID > nStringID)
                {
                    // The list is sorted, so a larger ID means the searched ID is absent.
                    break;
                }
                nFormerIndex = nIndexBef = nIndexBef + 1;
            }

            // With IDs 2 and 5 and search 9, the scan runs off the end with nFormerIndex 2, so ~2
            // tells the caller to append.
            return ~nFormerIndex;
        }

        /// <summary>
        /// Merges into the base file rather than replacing it, so elements in the file that are not
        /// held in memory are kept.
        /// </summary>
        public void Write()
        {
            CopyToFile(XmlBaseFileName, true);
            IsDataChanged = false;
        }

        /// <summary>
        /// With bMergeFile false, or when the file does not exist, the XML is built from an empty
        /// document and overwrites the file.
        /// </summary>
        public void CopyToFile(string szXmlFileName, bool bMergeFile = true)
        {
            // bestehende Datei laden ...
            XmlDocument oDoc = new XmlDocument();
            oDoc.XmlResolver = null;
            if (bMergeFile && File.Exists(szXmlFileName))
            {
                oDoc.Load(szXmlFileName);
            }

            // Adds a UTF-8 declaration in front when the document lacks one, for example when it
            // was built from empty.
            XmlDeclaration oDecl = oDoc.FirstChild as XmlDeclaration;
            if (oDecl == null)
            {
                oDecl = oDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                XmlNode oBef = oDoc.FirstChild;
                oDoc.InsertBefore(oDecl, oBef);
            }
            // An existing root element is reused whatever its name. A Strings root is created only
            // for an empty document.
            XmlNode oXmlRoot = oDoc.DocumentElement;
            if (oXmlRoot == null)
            {
                oXmlRoot = oDoc.CreateElement(XmlNameRoot);
                oDoc.AppendChild(oXmlRoot);
            }
            // Writes only the invalid texts that the Invalids element does not already list, so
            // repeated saves add no duplicates.
            if (Invalids.Count > 0)
            {
                List<string> oInvalids = new List<string>();
                oInvalids.AddRange(Invalids);
                XmlElement oInvalidsElem = oXmlRoot.SelectSingleNode(XmlNameInvalids) as XmlElement;
                if (oInvalidsElem == null)
                {
                    oInvalidsElem = oDoc.CreateElement(XmlNameInvalids);
                    // The container gets an ID attribute of "x" plus zero in hex. AddFromFile
                    // ignores it because it is not named String.
                    oInvalidsElem.SetAttribute(XmlNameStringID, "x" + 0.ToHexString());
                    oXmlRoot.InsertBefore(oInvalidsElem, oXmlRoot.FirstChild);
                }
                foreach (XmlNode oXmlNode in oInvalidsElem.ChildNodes)
                {
                    if (oXmlNode.NodeType == XmlNodeType.Element)
                    {
                        XmlElement oFail = oXmlNode as XmlElement;
                        if (oFail.Name.strcmp(XmlNameInvalid) == CompareResult.Equally)
                        {
                            // Found texts are removed from the working copy, so only new ones are
                            // appended below.
                            string szInvalid = oInvalids.Find(m => CompareResult.Equally == m.strcmp(oFail.InnerText));
                            if (szInvalid != null)
                            {
                                oInvalids.Remove(szInvalid);
                            }
                        }
                    }
                }
                foreach (string szInvalid in oInvalids)
                {
                    XmlElement oInvalid = oDoc.CreateElement(XmlNameInvalid);
                    oInvalid.InnerText = szInvalid;
                    oInvalidsElem.InsertAfter(oInvalid, oInvalidsElem.LastChild);
                }
            }

            // Works on a copy, so entries can be ticked off as their elements are found without
            // changing Strings.
            List<XmlTransString> oStrings = new List<XmlTransString>();
            oStrings.AddRange(Strings);

            // Updates the existing String elements in place. Elements whose ID is not in memory
            // are left untouched.
            XmlNodeList oNodes = oDoc.SelectNodes("/Strings/*");
            foreach (XmlNode oNode in oNodes)
            {
                if (oNode.NodeType == XmlNodeType.Element)
                {
                    XmlElement oElement = (XmlElement)oNode;
                    if (oElement.Name.strcmp(XmlNameElement) == CompareResult.Equally)
                    {
                        XmlAttribute oAttr = oElement.Attributes[XmlNameStringID];
                        if (oAttr != null)
                        {
                            // StringID aufbereiten:
                            uint nStringID = 0;
                            // Same ID parsing as AddFromFile. An element whose ID cannot be parsed
                            // is neither updated nor matched.
                            if (oAttr.Value[0] != 'x')
                            {
                                if (!uint.TryParse(oAttr.Value, out nStringID))
                                {
                                    continue;
                                }
                            }
                            else if (!uint.TryParse(oAttr.Value.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out nStringID))
                            {
                                continue;
                            }

                            // überschreibenden Sprachtext suchen ...
                            XmlTransString oFailString = oStrings.Find(m => m.StringID == nStringID);
                            if (oFailString != null)
                            {
                                // Sprachtext/ID überschreiben ...
                                oElement.SetAttribute(XmlNameStringID, "x" + nStringID.ToHexString());
                                oAttr = oElement.Attributes[XmlNameDefault];
                                // The default text is written, and the element marked Overwritten,
                                // when it is missing or differs from the text in memory.
                                if (oAttr == null || CompareResult.Equally != oAttr.Value.strcmp(oFailString.DefaultText))
                                {
                                    oElement.SetAttribute(XmlNameDefault, oFailString.DefaultText);
                                    oElement.SetAttribute(XmlNameOverwritten, "true");
                                }
                                bool bUpdateTranslation = false;
                                foreach (XmlNode oNodeTrans in oElement.ChildNodes)
                                {
                                    if (oNodeTrans.NodeType == XmlNodeType.Element)
                                    {
                                        XmlElement oElementTrans = (XmlElement)oNodeTrans;
                                        if (CompareResult.Equally == oElementTrans.Name.strcmp(XmlNameTranslation))
                                        {
                                            oAttr = oElementTrans.Attributes[XmlNameCulture];
                                            if (oAttr != null)
                                            {
                                                string szCulture = oAttr.Value;
                                                // Only a Translation with exactly Culture.Name is
                                                // updated. Parent-culture entries such as "de" stay
                                                // as they are.
                                                if (CompareResult.Equally == szCulture.strcmp(Culture.Name))
                                                {
                                                    if (CompareResult.Equally != oElementTrans.InnerText.strcmp(oFailString.Translation))
                                                    {
                                                        oElementTrans.InnerText = oFailString.Translation;
                                                        oElementTrans.SetAttribute(XmlNameOverwritten, "true");
                                                    }
                                                    bUpdateTranslation = true;
                                                    break;		// genau passend
                                                }
                                            }
                                        }
                                    }
                                }
                                // When no exact-culture Translation exists, one is appended and
                                // marked AutoCreate, even if a parent-culture entry is present.
                                if (!bUpdateTranslation)
                                {
                                    XmlElement oNodeTrans = oDoc.CreateElement(XmlNameTranslation);
                                    oNodeTrans.SetAttribute(XmlNameCulture, Culture.Name);
                                    oNodeTrans.SetAttribute(XmlNameAutoCreate, "true");
                                    oNodeTrans.InnerText = oFailString.Translation;
                                    oElement.InsertAfter(oNodeTrans, oElement.LastChild);
                                }
                                // A matched entry is removed so that the loop below does not
                                // append it a second time.
                                oStrings.Remove(oFailString);
                            }
                        }
                    }
                }
            }
            // Entries left over had no element in the file, so each becomes a new String element
            // with one Translation for the current culture, added at the end of the root.
            foreach (XmlTransString oString in oStrings)
            {
                XmlElement oElement = (XmlElement)oDoc.CreateElement(XmlNameElement);
                XmlElement oTrans = (XmlElement)oDoc.CreateElement(XmlNameTranslation);

                // Writes the ID in the x-prefixed hex form that AddFromFile parses back.
                oElement.SetAttribute(XmlNameStringID, "x" + oString.StringID.ToHexString());
                oElement.SetAttribute(XmlNameDefault, oString.DefaultText);
                oElement.SetAttribute(XmlNameAutoCreate, "true");

                oTrans.SetAttribute(XmlNameCulture, Culture.Name);
                oTrans.SetAttribute(XmlNameAutoCreate, "true");
                oTrans.InnerText = oString.Translation;

                oElement.InsertAfter(oTrans, oElement.LastChild);
                oXmlRoot.InsertAfter(oElement, oXmlRoot.LastChild);
            }
            oDoc.Save(szXmlFileName);
        }
        #endregion
    }
}
