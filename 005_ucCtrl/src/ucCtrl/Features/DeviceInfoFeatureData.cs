/*
 * Feature data holding device information as string pairs, exposed read-only as an enumerable and
 * clonable into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ucCtrl.control.Features;
using SEE;
using static System.Runtime.CompilerServices.RuntimeHelpers;



namespace ucCtrl.ucCtrl.Features
{
    public class DeviceInfoFeatureData : IFeatureData, ICloneable<DeviceInfoFeatureData>
    {
        Tuple<string, string>[] infos;
        public IEnumerable<Tuple<string, string>> Infos => infos;

        public DeviceInfoFeatureData(Tuple<string, string>[] infos)
        {
            this.infos = infos;
        }

        IFeatureData ICloneable<IFeatureData>.Clone()
        {
            return Clone();
        }

        public DeviceInfoFeatureData Clone()
        {
            // ToArray gives the clone its own array, while the immutable Tuple entries are shared
            // by both.
            return new DeviceInfoFeatureData(infos.ToArray());
        }
    }
}
