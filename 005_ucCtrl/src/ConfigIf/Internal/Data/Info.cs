/*
 * Pairs a byte ID with a property or folder. The handle is not stored in the pair but read from
 * the wrapped object each time, so it follows that object. Each Clone keeps the ID and clones the
 * wrapped property or folder.
 */
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Internal.Data
{
    public abstract class Info : IInfo
    {
        IHandle IInfo.Handle => Handle;

        /// <summary>
        /// Abstract so each subclass can take the handle from what it wraps rather than store a
        /// separate copy.
        /// </summary>
        public abstract UInt32Handle Handle { get; }

        public byte ID { get; }

        public Info(byte id)
        {
            ID = id;
        }
    }

    public class PropertyInfo : Info, IPropertyInfo, ICloneable<PropertyInfo>
    {
        IProperty IPropertyInfo.Property { get => Property; set => Property = value as Property; }

        public Property Property { get; set; }

        /// <summary>
        /// Read on each access, so it needs Property to be set.
        /// </summary>
        public override UInt32Handle Handle => Property.Handle;

        public PropertyInfo(byte id, Property property) : base(id)
        {
            this.Property = property;
        }

        IPropertyInfo ICloneable<IPropertyInfo>.Clone() => this.Clone();

        public PropertyInfo Clone()
        {
            return new PropertyInfo(this.ID, this.Property.Clone());
        }
    }

    public class FolderInfo : Info, IFolderInfo, ICloneable<FolderInfo>
    {
        IFolder IFolderInfo.Folder => Folder;
        public Folder Folder { get; }

        public override UInt32Handle Handle => Folder.Handle;

        public FolderInfo(byte id, Folder folder) : base(id)
        {
            this.Folder = folder;
        }

        IFolderInfo ICloneable<IFolderInfo>.Clone() => Clone();

        public FolderInfo Clone()
        {
            // Uses Folder.Clone(), which for an ordinary folder deep-clones its properties and for
            // a RootFolder gives a new root.
            return new FolderInfo(this.ID, this.Folder.Clone());
        }
    }
}
