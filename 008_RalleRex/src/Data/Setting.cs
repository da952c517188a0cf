/*
 * Builds a tree of settings where each node carries a handle, title, rights, flags, extension, a
 * child list (SubFolder) and a PropertyList. TreeToList flattens a tree depth-first with each
 * parent before its children, and ListToTree rebuilds a tree from such a list using each item's
 * Level as its depth. Merge, RemoveChild and IsSameSetting match nodes by Handle alone.
 * TakeValuesFrom flattens this tree and hands the list to SettingList.TakeValuesFrom, which copies
 * values between properties with equal handles. DeepCopy clones the scalar fields and gives the
 * clone its own child and property lists through a binary serialization round trip.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ZALLELOR.Extensions;
using RalleRex.Strings;

namespace RalleRex.Data
{
    [DebuggerDisplay("Setting: {Title,nq} (Childs:{SubFolder.Count,nq}, Properties:{Properties.Count,nq})", Type = "{GetType().Name,nq}")]
    [Serializable]
    public class Setting : IClone<Setting>
    {
    ////////////////////////////////////////////////////////////////////////////
    #region Members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsRoot;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Setting mParent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mRequestIndex;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mHandle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint? mCRC;

        /// <summary>
        /// Depth of the node in a flat list: 0 for top-level items, one more for each step down.
        /// ListToTree reads it to rebuild the tree.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte mLevel;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mTitle = "";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mRight;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingFlags mFlags;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong mExtension;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingList mSubFolder;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PropertyList mProperties;
    
    #endregion Members
    ////////////////////////////////////////////////////////////////////////////
    #region Constructor

        public Setting()
        {
            // Both lists get this node as owner, so SettingList.Add sets each added child's Parent
            // to this node.
            SubFolder = new SettingList(this);
            Properties = new PropertyList(this);
        }

    #endregion Constructor
    ////////////////////////////////////////////////////////////////////////////
    #region Methods

        public override string ToString()
        {
            return string.Format("Setting: {0}", Title);
        }

        /// <summary>
        /// Recurses up the Parent chain to the root, which yields ".". For example, root &gt; "A"
        /// &gt; "B" gives ".\A\B". A non-root node whose Parent chain does not reach a root throws
        /// NullReferenceException.
        /// </summary>
        public string GetPath()
        {
            if (IsRoot)
                return ".";

            return Parent.GetPath() + @"\" + Title;
        }

        #region TreeList

        /// <summary>
        /// Pre-order walk: a node is added before its children. The root itself is skipped, so only
        /// real settings end up in the list.
        /// </summary>
        private static void TreeToList(Setting oSettingTree, SettingList oSettingList)
        {
            if (!oSettingTree.IsRoot)
                oSettingList.Add(oSettingTree);

            foreach (var oSetting in oSettingTree.SubFolder)
                TreeToList(oSetting, oSettingList);
        }

        /// <summary>
        /// The list has a null owner, so SettingList.Add sets the Parent of every collected node to
        /// null. The nodes' own SubFolder lists are left as they were.
        /// </summary>
        public static SettingList TreeToList(Setting oSettingTree)
        {
            SettingList oList = new SettingList(null);
            TreeToList(oSettingTree, oList);
            return oList;
        }

        /// <summary>
        /// Consumes items whose Level equals nLevel as children of oTree, recursing one level
        /// deeper after each. Each call returns the first item that did not belong at its level, or
        /// null once the list is used up. Levels [0,1,1,0] as A,B,C,D: A goes under root; level 1
        /// takes B, level 2 returns C; C goes under A, level 2 returns D; level 1 returns D, which
        /// goes under root; the list then ends and null unwinds every call.
        /// </summary>
        private static Setting ListToTree(SettingList oList, int nLevel, ref int nIndex, Setting oTree)
        {
            // Every visited node, leaves included, gets a fresh empty child list owned by it, and
            // any children it had before are dropped.
            oTree.SubFolder = new SettingList(oTree);
            if (nIndex >= oList.Count)
                return null;

            // The index moves past this item even when its level does not fit here. The caller
            // then receives it as the next item to place.
            var oSetting = oList[nIndex++];
            while (oSetting.Level == nLevel)
            {
                oTree.SubFolder.Add(oSetting);
                oSetting = ListToTree(oList, nLevel + 1, ref nIndex, oSetting);
                if (oSetting == null)
                    return null;
            }

            // A jump of more than one level cannot be placed. For example, levels [0,2]: at level
            // 1 the item of level 2 is deeper than 1 and throws.
            if (oSetting.Level > nLevel)
                throw new ArgumentException(DataError.SettInvalidLevel);
            return oSetting;
        }

        /// <summary>
        /// A null list yields an empty root. The helper's return value is ignored because at level
        /// 0 it is either null or an item that has just thrown.
        /// </summary>
        public static Setting ListToTree(SettingList oSettingList)
        {
            const int nLevel = 0;
            int nIndex = 0;
            Setting oTree = new Setting {IsRoot = true};

            if (oSettingList != null)
                ListToTree(oSettingList, nLevel, ref nIndex, oTree);
            return oTree;
        }

        #endregion TreeList

        #region Change

        public bool IsSameSetting(Setting oSetting)
        {
            return Handle == oSetting.Handle;
        }

        /// <summary>
        /// Copies the editable fields but keeps this node's Handle, CRC, Level, Parent and
        /// RequestIndex. The child list is merged by handle: children missing from the source are
        /// removed, matching ones are replaced by the source's objects themselves, and new ones are
        /// added.
        /// </summary>
        public void Merge(Setting oSetting)
        {
            Title = oSetting.Title;
            Right = oSetting.Right;
            Flags = oSetting.Flags;
            Extension = oSetting.Extension;
            IsPropertiesRead = oSetting.IsPropertiesRead;

            SubFolder.Merge(oSetting.SubFolder);
            Properties.Merge(oSetting.Properties);
        }

        /// <summary>
        /// Walks backward so RemoveAt does not shift unvisited items. Every node with the handle is
        /// removed at any depth, and a removed node's subtree is not searched further.
        /// </summary>
        public void RemoveChild(uint nChildID)
        {
            for (int i = SubFolder.Count - 1; i >= 0; i--)
            {
                var oSetting = SubFolder[i];
                if (oSetting.Handle == nChildID)
                    SubFolder.RemoveAt(i);
                else
                    oSetting.RemoveChild(nChildID);
            }
        }

        #region TakeValues

        /// <summary>
        /// Flattening first lets the value copy run over every descendant at once, and it leaves
        /// each descendant's Parent null as described for TreeToList.
        /// </summary>
        public void TakeValuesFrom(SettingList oSettings)
        {
            var oDes = TreeToList(this);
            oDes.TakeValuesFrom(oSettings);
        }

        public void TakeValuesFrom(Setting oSetting)
        {
            var oDes = TreeToList(this);
            oDes.TakeValuesFrom(oSetting);
        }

        #endregion TakeValues
        #endregion Change

        #region Clone

        /// <summary>
        /// MemberwiseClone copies field references, so the copy shares SubFolder, Properties and
        /// Parent with this node.
        /// </summary>
        public Setting ShallowCopy()
        {
            return (Setting) MemberwiseClone();
        }

        /// <summary>
        /// Replaces the shared lists with serialized copies. SettingList stores its owner, so the
        /// serialized graph includes this node and everything it reaches. The copied list's owner
        /// is therefore a deserialized copy of this node, not oClone. Every object reached must be
        /// serializable.
        /// </summary>
        public Setting DeepCopy()
        {
            var oClone = ShallowCopy();

            using (var oMemoryStream = new MemoryStream())
            {
                var oBinaryFormatter = new BinaryFormatter();
                oBinaryFormatter.Serialize(oMemoryStream, SubFolder);
                // Rewinds the stream so Deserialize reads from the first byte written.
                oMemoryStream.Position = 0;
                oClone.SubFolder = (SettingList)oBinaryFormatter.Deserialize(oMemoryStream);
            }

            using (var oMemoryStream = new MemoryStream())
            {
                var oBinaryFormatter = new BinaryFormatter();
                oBinaryFormatter.Serialize(oMemoryStream, Properties);
                oMemoryStream.Position = 0;
                oClone.Properties = (PropertyList)oBinaryFormatter.Deserialize(oMemoryStream);
            }

            return oClone;
        }

        #endregion Clone

    #endregion Methods
    ////////////////////////////////////////////////////////////////////////////
    #region Properties

        public bool IsRoot
        {
            get { return mIsRoot; }
            internal set { mIsRoot = value; }
        }

        public Setting Parent
        {
            get { return mParent; }
            internal set { mParent = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ushort RequestIndex
        {
            get { return mRequestIndex; }
            set { mRequestIndex = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Handle
        {
            get { return mHandle; }
            internal set { mHandle = value; }
        }

        public uint? CRC
        {
            get { return mCRC; }
            internal set { mCRC = value; }
        }

        /// <summary>
        /// SettingList.Insert sets Parent only for items whose Level is not 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal byte Level
        {
            get { return mLevel; }
            set { mLevel = value; }
        }

        public string Title
        {
            get { return mTitle; }
            internal set { mTitle = value; }
        }

        public ushort Right
        {
            get { return mRight; }
            // Keeps the high byte and ORs it into the low byte. For example, 0x0201 becomes
            // 0x0203. Applying it again changes nothing, so Merge copying Right keeps the value.
            internal set
            {
                byte bLower = (byte) ((value >> 8) & 0xFF);
                byte bUpper = (byte) (((value >> 0) & 0xFF) | bLower);
                mRight = (ushort) ((bLower << 8) + bUpper);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SettingFlags Flags
        {
            get { return mFlags; }
            set { mFlags = value; }
        }

        /// <summary>
        /// SetFlag returns the changed value, which must be written back to Flags. The other flag
        /// properties below follow the same pattern.
        /// </summary>
        public bool IsHidden
        {
            get { return Flags.IsFlag(SettingFlags.Hidden); }
            internal set { Flags = Flags.SetFlag(SettingFlags.Hidden, value); }
        }

        public bool IsExpanded
        {
            get { return Flags.IsFlag(SettingFlags.Expanded); }
            internal set { Flags = Flags.SetFlag(SettingFlags.Expanded, value); }
        }

        public bool IsReadOnly
        {
            get { return Flags.IsFlag(SettingFlags.ReadOnly); }
            internal set { Flags = Flags.SetFlag(SettingFlags.ReadOnly, value); }
        }

        public bool IsWriteOnly
        {
            get { return Flags.IsFlag(SettingFlags.WriteOnly); }
            internal set { Flags = Flags.SetFlag(SettingFlags.WriteOnly, value); }
        }

        public bool IsCrcPossible
        {
            get { return Flags.IsFlag(SettingFlags.CrcPossible); }
            internal set { Flags = Flags.SetFlag(SettingFlags.CrcPossible, value); }
        }

        public bool HasError
        {
            get { return Flags.IsFlag(SettingFlags.HasError); }
            internal set { Flags = Flags.SetFlag(SettingFlags.HasError, value); }
        }

        public ulong Extension
        {
            get { return mExtension; }
            internal set { mExtension = value; }
        }

        /// <summary>
        /// Only the constructor, ListToTree and DeepCopy replace the list itself.
        /// </summary>
        public SettingList SubFolder
        {
            get { return mSubFolder; }
            private set { mSubFolder = value; }
        }

        public bool IsPropertiesRead { get; internal set; }
        
        public PropertyList Properties
        {
            get { return mProperties; }
            private set { mProperties = value; }
        }

    #endregion Properties
    }
}
