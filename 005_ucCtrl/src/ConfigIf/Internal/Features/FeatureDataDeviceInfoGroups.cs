/*
 * Feature data holding a mutable list of device-info groups, either empty or copied from a
 * sequence. Clone builds a new instance from CloneDeep of the list.
 */
using System.Collections.Generic;
using System.Linq;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Features;
using ucCtrl.control.Features;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Features
{
    public sealed class FeatureDataDeviceInfoGroups : IFeatureDataDeviceInfoGroups, ICloneable<FeatureDataDeviceInfoGroups>
    {
        public IList<IDeviceInfoGroup> Groups { get; }

        public FeatureDataDeviceInfoGroups()
        {
            this.Groups = new List<IDeviceInfoGroup>();
        }

        public FeatureDataDeviceInfoGroups(IEnumerable<IDeviceInfoGroup> items)
        {
            // ToList reads the sequence into a new list, so adding groups here leaves the caller's
            // collection unchanged.
            this.Groups = items.ToList();
        }

        IFeatureData ICloneable<IFeatureData>.Clone() => this.Clone();

        public FeatureDataDeviceInfoGroups Clone()
        {
            return new FeatureDataDeviceInfoGroups(this.Groups.CloneDeep());
        }
    }
}
