/*
 * Gives each protocol a feature list built from the FeatureAttribute entries on its concrete
 * class, followed by whatever a subclass returns from GetDynamicFeatures. The list is computed
 * once and cached, and HasFeature answers feature queries against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SEE;

namespace ucCtrl.ucCtrl.Protocol
{
    public abstract class ProtocolBase : IProtocol
    {
        private uint[] features = null;

        public abstract string Title { get; }

        protected uint[] Features
        {
            get
            {
                // Built on first access and then reused, so GetDynamicFeatures is read only once
                // and later changes to what it would return are not seen.
                if (this.features == null)
                {
                    features = GetFeatures().ToArray();
                }
                return features;
            }
        }

        private IEnumerable<uint> GetFeatures()
        {
            var features = GetType()
                .GetCustomAttributes<FeatureAttribute>()
                .Select(attr => attr.FeatureID);
            var dynamicFeatures = GetDynamicFeatures();
            return features.Concat(dynamicFeatures);
        }

        IEnumerable<uint> IProtocol.Features { get => Features; }
        public VersionExt Version { get; }

        public ProtocolBase(VersionExt version)
        {
            this.Version = version;
        }

        protected virtual IEnumerable<uint> GetDynamicFeatures()
        {
            return Enumerable.Empty<uint>();
        }

        /// <summary>
        /// Linear scan over the cached list; duplicate IDs from repeated attributes do no harm.
        /// </summary>
        public bool HasFeature(uint featureID)
        {
            foreach (uint curFeatureID in Features)
            {
                if (curFeatureID == featureID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
