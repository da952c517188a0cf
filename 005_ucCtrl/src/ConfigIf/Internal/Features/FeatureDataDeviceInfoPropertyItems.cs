/*
 * Feature data holding a fixed array of device-info property items. Callers may pass
 * interface-typed items, which must be DeviceInfoPropertyItem instances. Clone passes the array
 * through CloneDeep.
 */
using System.Collections.Generic;
using System.Linq;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Features;
using ucCtrl.ConfigIf.Internal.Data;
using ucCtrl.control.Features;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Features
{
    public class FeatureDataDeviceInfoPropertyItems : IFeatureDataDeviceInfoPropertyItems, ICloneable<FeatureDataDeviceInfoPropertyItems>
    {
        public DeviceInfoPropertyItem[] Items { get; }
        IEnumerable<IDeviceInfoPropertyItem> IFeatureDataDeviceInfoPropertyItems.Items => this.Items;

        /// <summary>
        /// Cast is lazy, so an item of another type throws InvalidCastException when the chained
        /// constructor's ToArray reaches it.
        /// </summary>
        public FeatureDataDeviceInfoPropertyItems(IEnumerable<IDeviceInfoPropertyItem> items)
            : this(items.Cast<DeviceInfoPropertyItem>())
        { }

        public FeatureDataDeviceInfoPropertyItems(IEnumerable<DeviceInfoPropertyItem> items)
        {
            this.Items = items.ToArray();
        }

        public FeatureDataDeviceInfoPropertyItems Clone()
        {
            return new FeatureDataDeviceInfoPropertyItems(this.Items.CloneDeep());
        }

        IFeatureData ICloneable<IFeatureData>.Clone() => Clone();
    }
}
