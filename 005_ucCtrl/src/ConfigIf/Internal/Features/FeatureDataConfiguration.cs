/*
 * Feature data made of a fixed array of partial configuration tree nodes. Clone passes that array
 * through CloneDeep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Features;
using ucCtrl.control.Features;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Features
{
    public sealed class FeatureDataConfiguration : IFeatureDataConfiguration, ICloneable<FeatureDataConfiguration>
    {
        public ITreeNode[] PartialConfigs { get; }

        #region .ctor

        /// <summary>
        /// Reads the sequence once into an array and hands it to the array constructor.
        /// </summary>
        public FeatureDataConfiguration(IEnumerable<ITreeNode> partialConfigs) : this(partialConfigs.ToArray()) { }

        public FeatureDataConfiguration(ITreeNode[] partialConfigs)
        {
            this.PartialConfigs = partialConfigs;
        }


        /// <summary>
        /// The clone gets its own node array from CloneDeep instead of sharing this one.
        /// </summary>
        public FeatureDataConfiguration Clone() => new FeatureDataConfiguration(this.PartialConfigs.CloneDeep());

        #endregion

        IFeatureData ICloneable<IFeatureData>.Clone() => Clone();
    }
}
