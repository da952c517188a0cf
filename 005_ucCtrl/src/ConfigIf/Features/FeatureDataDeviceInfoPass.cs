/*
 * Feature data carrying a sequence of folders. The constructor keeps the given sequence reference,
 * while Clone passes the folders through CloneDeep to build the copy.
 */
using System;
using System.Collections.Generic;
using SEE.Extensions;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Data;
using ucCtrl.control.Features;

namespace ucCtrl.ConfigIf.Features
{
    public sealed class FeatureDataDeviceInfoPass : IFeatureData, SEE.ICloneable<FeatureDataDeviceInfoPass>
    {
        public FeatureDataDeviceInfoPass( IEnumerable<IFolder> elements)
        {
            Elements = elements;
        }


        public IEnumerable<IFolder> Elements { get; }


        IFeatureData SEE.ICloneable<IFeatureData>.Clone() => Clone();

        public FeatureDataDeviceInfoPass Clone() => new FeatureDataDeviceInfoPass( Elements.CloneDeep() );
    }
}
