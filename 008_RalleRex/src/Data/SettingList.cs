using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using ZALLELOR.Extensions;

namespace RalleRex.Data
{
    /// <summary>
    /// Needed so that DeepCopy can copy the list with BinaryFormatter.
    /// </summary>
    [Serializable]
    public sealed class SettingList : Collection<Setting>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Setting mParent;

        public SettingList(Setting oParent)
        {
            Parent = oParent;
        }

        #region Change

        // Rule: only use Object Add, Insert and Merge to add items to the list!
        public new void Add(Setting oSetting)
        {
            // The item is re-parented to this list's owner, which could be null, as with flattened
            // lists.
            oSetting.Parent = Parent;
            base.Add(oSetting);
        }

        public void Add(SettingList oSettingList)
        {
            foreach (var oSetting in oSettingList)
                Add(oSetting);
        }

        /// <summary>
        /// If nIndex is out of range, RemoveAt throws before anything is inserted.
        /// </summary>
        public void Set(int nIndex, Setting oSetting)
        {
            RemoveAt(nIndex);
            Insert(nIndex, oSetting);
        }

        /// <summary>
        /// oOldSetting must be in the list, otherwise IndexOf returns -1 and the removal throws.
        /// </summary>
        public void Set(Setting oOldSetting, Setting oNewSetting)
        {
            int nIndex = IndexOf(oOldSetting);
            Set(nIndex, oNewSetting);
        }

        // Rule: only use Object Add, Insert and Merge to add items to the list!
        public new void Insert(int nIndex, Setting oSetting)
        {
            // Level-0 items keep their Parent, so a root-level item is not moved under this list's
            // owner.
            if (oSetting.Level != 0)
                oSetting.Parent = Parent;
            base.Insert(nIndex, oSetting);
        }

        // Merge Settings into this list with no doublings
        // Equal Settings will be updated
        public void Merge(SettingList oSettings)
        {
            // Collection does not override Equals, so this only skips a merge of the list into
            // itself.
            if (Equals(oSettings))
                return;

            // Remove setting that are not in new List
            for (int i = Count - 1; i >= 0; i--)
            {
                // Walking backwards lets items be removed without skipping the next one.
                Setting oSetting = this[i];
                bool bFound = false;
                foreach (Setting oNewSetting in oSettings)
                {
                    if (oNewSetting.IsSameSetting(oSetting))
                    {
                        bFound = true;
                        break;
                    }
                }

                // Remove if not found
                if (!bFound)
                    Remove(oSetting);
            }

            // New Settings Added, Existing Settings are Updated
            foreach (Setting oNewSetting in oSettings)
            {
                bool bFound = false;
                foreach (Setting oSetting in this)
                {
                    if (!oNewSetting.IsSameSetting(oSetting))
                        continue;

                    // Set if only found
                    bFound = true;
                    // The old instance is swapped for the new object rather than updated. The
                    // break is required because Set changes the list while it is being enumerated.
                    Set(oSetting, oNewSetting);
                    break;
                }

                // Add if not found
                if (!bFound)
                    Add(oNewSetting);
            }
        }

        /// <summary>
        /// Rebuilds a tree from this flat list by Level, removes the handle at every depth, and
        /// merges the flattened result back in. The list must therefore be in valid level order.
        /// </summary>
        public void RemoveChild(uint nChildID)
        {
            Setting oSettingTree = Setting.ListToTree(this);
            oSettingTree.RemoveChild(nChildID);
            Merge(Setting.TreeToList(oSettingTree));
        }

        #region TakeValues

        /// <summary>
        /// Only destination properties whose Handle matches a source property get a new value.
        /// Unmatched properties on either side are left as they are.
        /// </summary>
        public void TakeValuesFrom(SettingList oSettings)
        {
            PropertyList oPropertyDes = new PropertyList();
            PropertyList oPropertySrc = new PropertyList();

            // Build Property List
            foreach (var oSetting in this)
                foreach (var oProperty in oSetting.Properties)
                    oPropertyDes.Add(oProperty);

            foreach (var oSetting in oSettings)
                foreach (var oProperty in oSetting.Properties)
                    oPropertySrc.Add(oProperty);

            // Fill Des Property List with existing properties
            oPropertyDes.Intersection(oPropertySrc, (oDes, oSrc) =>
            {
                // Take Value
                if (oDes.Handle == oSrc.Handle)
                    oDes.Value = oSrc.Value;
                return false;
            });
        }

        public void TakeValuesFrom(Setting oSetting)
        {
            var oSettings = Setting.TreeToList(oSetting);
            TakeValuesFrom(oSettings);
        }

        #endregion TakeValues
        #endregion Change

    #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Setting Parent
        {
            get { return mParent; }
            private set { mParent = value; }
        }

    #endregion Properties
    }
}
