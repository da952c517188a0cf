/*
 * Folders in the element tree and the root folder above them. A Folder holds a level, optional
 * attributes and a mutable list of properties. The same list is also exposed as IList<IProperty>
 * through a converter built once in the constructor. The Clone overloads all end in
 * Clone(IEnumerable<Property>), which passes the folder's own fields to a new Folder. The
 * properties are deep-cloned, empty, or given by the caller. RootFolder is the level-255 top node
 * with full access flags and no attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Protocol;
using ucCtrl.control.Data;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Data
{
    public class Folder : Element, IFolder, ICloneable<Folder>
    {
        /// <summary>
        /// All 16 bits set (65535), used as the root folder's access flags.
        /// </summary>
        public const ushort AccessFlagsAll = ushort.MaxValue;
        /// <summary>
        /// 255, the level given to the root folder.
        /// </summary>
        public const byte LvlBase = Byte.MaxValue;

        private IElementAttributes _attributes;

        #region Properties

        /// <summary>
        /// The converter below was built from this list instance, so its contents should be changed
        /// in place, as SetProperties does, and the field not reassigned.
        /// </summary>
        public List<Property> Properties;

        private readonly InterfaceList<Property, IProperty> _listConverter;

        public override IElementAttributes Attributes
        {
            get => _attributes;
            protected set => _attributes = value;
        }

        IList<IProperty> IFolder.Properties => this._listConverter;

        public byte Level { get; private set; }

        /// <summary>
        /// Falls back to 0 when there are no attributes, which is always the case for RootFolder.
        /// </summary>
        public ulong Extension => _attributes?.Ext ?? ulong.MinValue;

        #endregion

        public virtual bool IsRoot => false;
        #region Overrides
        public override string ToString()
        {
            // Level is argument 0 and the title argument 1, so level 3, title "A" and name "B"
            // give "[A]3: B".
            return String.Format("[{1}]{0}: {2}", Level, Handle.Title, Name);
        }

        public virtual Folder Clone()
        {
            return this.Clone(true);
        }

        public Folder Clone(bool withProperties)
        {
            // false gives a folder with no properties; true passes the current list through
            // CloneDeep.
            IEnumerable<Property> properties =
                withProperties ? this.Properties.CloneDeep() : Enumerable.Empty<Property>();
            return this.Clone(properties);
        }

        public Folder Clone(IEnumerable<Property> properties)
        {
            return new Folder(Handle, this.AccessFlags, this.Flags, this.State, this.Name, this.Attributes, this.Level,
                this.CRC, properties);
        }
        #endregion

        IFolder ICloneable<IFolder>.Clone() => Clone();

        #region .ctors

        public Folder(UInt32Handle handle, ushort accessFlags, eElementFlags flags, ElementState state, IDString name,
            IElementAttributes attributes, byte lvl, UInt32? crc, IEnumerable<Property> properties) :
            base(handle, accessFlags, flags, state, name, crc)
        {
            // A null sequence becomes an empty list, so Properties is never null after
            // construction.
            if (properties == null)
            {
                this.Properties = new List<Property>();
            }
            else
            {
                this.Properties = new List<Property>(properties);
            }
            this._listConverter = new InterfaceList<Property, IProperty>(this.Properties);

            this._attributes = attributes;
            this.Level = lvl;
        }

        public void SetProperties(IEnumerable<Property> properties)
        {
            // Clears and refills the existing list instead of replacing it. This keeps the
            // interface view made by the constructor on the same data. A null argument leaves the
            // folder with no properties.
            this.Properties.Clear();
            if (properties != null)
            {
                this.Properties.AddRange(properties);
            }
        }

        /// <summary>
        /// Copies identity, level, flags, name and state from the other folder, while the
        /// properties and attributes stay unchanged. A missing CRC is stored as 0.
        /// </summary>
        public void CopyFromOther(IFolder other)
        {
            Folder folder = other as Folder;
            this.Handle = folder.Handle.Clone();
            this.Level = folder.Level;
            this.AccessFlags = folder.AccessFlags;
            this.Flags = folder.Flags;
            this.CRC = folder.CRC ?? 0;
            this.Name = folder.Name.Clone();
            this.State = other.State;
        }

        #endregion
    }

    public class RootFolder : Folder
    {
        /// <summary>
        /// One shared root instance; Clone does not return it but builds a fresh RootFolder.
        /// </summary>
        public static readonly RootFolder Folder = new RootFolder();

        public RootFolder()
            : base(UInt32HandleInvalid.Handle, AccessFlagsAll, 0, 0, IDStringNonTranslatable.None, null, LvlBase,
                null, null)
        {
        }

        public override bool IsRoot => true;

        /// <summary>
        /// Overridden so a cloned root is still a RootFolder with IsRoot true; the base Clone would
        /// return a plain Folder.
        /// </summary>
        public override Folder Clone()
        {
            return new RootFolder();
        }
    }
}
