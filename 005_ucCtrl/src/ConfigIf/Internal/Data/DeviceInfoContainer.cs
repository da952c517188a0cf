/*
 * Holds device information in two shapes: typed, raw-data property items that carry a handle, and
 * named string items gathered into groups. Every class exposes concrete getters plus explicit
 * interface members that return the interface types. Each class is read-only after construction.
 * Each Clone builds a new object from clones of the handle, name and items, so a copy can be
 * changed apart from the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Data;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Data
{
    /// <summary>
    /// One typed device-info entry: a data type tag, a byte count, the raw bytes, the handle it
    /// belongs to, and its display name.
    /// </summary>
    public class DeviceInfoPropertyItem : IDeviceInfoPropertyItem, ICloneable<DeviceInfoPropertyItem>
    {
        #region Properties

        public eDataType DataType { get; }

        public byte Count { get; }

        public byte[] Data { get; }

        public IHandle Handle { get; }

        /// <summary>
        /// The concrete name is private, so callers reach it only through the interface as a plain
        /// IString.
        /// </summary>
        private IDString Name { get; }
        IString IDeviceInfoPropertyItem.Name => Name;

        #endregion

        public DeviceInfoPropertyItem(eDataType dataType, byte count, byte[] data, IHandle handle, IDString name)
        {
            DataType = dataType;
            Count = count;
            this.Data = data;
            Handle = handle;
            this.Name = name;
        }

        /// <summary>
        /// ToArray copies the byte array, so changing the clone's Data leaves this item's bytes as
        /// they were.
        /// </summary>
        public DeviceInfoPropertyItem Clone()
        {
            return new DeviceInfoPropertyItem(this.DataType, this.Count, this.Data.ToArray(), this.Handle.Clone(),
                this.Name.Clone());
        }

        IDeviceInfoPropertyItem ICloneable<IDeviceInfoPropertyItem>.Clone() => Clone();
    }

    public class DeviceInfoStringItem : IDeviceInfoStringItem, ICloneable<DeviceInfoStringItem>
    {
        #region Properties

        /// <summary>
        /// Name is the same object as Key, so the group's display and lookup name cannot drift
        /// apart.
        /// </summary>
        public IString Name => Key;

        public IDString Key { get; }
        public string Value { get; }

        #endregion

        #region .ctor

        public DeviceInfoStringItem(IDString key, string value)
        {
            Key = key;
            Value = value;
        }

        IDeviceInfoStringItem ICloneable<IDeviceInfoStringItem>.Clone() => Clone();

        public DeviceInfoStringItem Clone()
        {
            return new DeviceInfoStringItem(this.Key.Clone(), this.Value);
        }

        #endregion
    }

    public class DeviceInfoGroup : IDeviceInfoGroup, ICloneable<DeviceInfoGroup>
    {
        /// <summary>
        /// Kept as an array so the items taken at construction stay fixed even if the caller's
        /// sequence changes later.
        /// </summary>
        private DeviceInfoStringItem[] _items;

        #region Properties

        public IEnumerable<DeviceInfoStringItem> Items => this._items;

        IEnumerable<IDeviceInfoStringItem> IDeviceInfoGroup.Items => this.Items;

        public IDString Name { get; }
        IString IDeviceInfoGroup.Name => Name;

        #endregion

        public DeviceInfoGroup(IDString name, IEnumerable<DeviceInfoStringItem> items)
        {
            this.Name = name;
            // ToArray reads the sequence once, so the lazy Select passed in by Clone clones each
            // item only once rather than on every enumeration.
            this._items = items.ToArray();
        }

        IDeviceInfoGroup ICloneable<IDeviceInfoGroup>.Clone() => Clone();

        public DeviceInfoGroup Clone()
        {
            return new DeviceInfoGroup(this.Name.Clone(),
                this._items.Select(item => item.Clone()));
        }
    }
}
