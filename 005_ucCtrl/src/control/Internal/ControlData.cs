/*
 * Holds a control's name, brand and data type and a set of feature objects keyed by the type
 * argument T of each call, reporting additions and removals through DataChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ucCtrl.control.Data;
using ucCtrl.control.Features;

namespace ucCtrl.control.Internal
{
    /// <summary>The features of a control, one per type.</summary>
    public class ControlData : IControlData
    {
        /// <summary>
        /// The key is the T given to Replace, not the feature's runtime type, so later lookups must
        /// use the same T.
        /// </summary>
        private readonly Dictionary<Type, IFeatureData> _features = new Dictionary<Type, IFeatureData>();

        public event FeatureDataChangedDelegate DataChanged;

        public IString Name { get; }
        public IBrand Brand { get; }
        public eControlDataType DataType { get; }

        public IEnumerable<IFeatureData> Data => _features.Values;

        public ControlData(IString name, IBrand brand, eControlDataType dataType)
        {
            Name = name;
            Brand = brand;
            DataType = dataType;
        }

        public bool Has<T>() where T : IFeatureData => _features.ContainsKey(typeof(T));

        public T Get<T>() where T : IFeatureData => (T)_features[typeof(T)];

        public bool TryGet<T>(out T featureData) where T : IFeatureData
        {
            bool found = _features.TryGetValue(typeof(T), out IFeatureData data);
            featureData = found ? (T)data : default;
            return found;
        }

        /// <summary>
        /// Get throws when T is absent, so in that case nothing is removed and no event is raised.
        /// </summary>
        public T Remove<T>() where T : IFeatureData
        {
            T feature = Get<T>();
            _features.Remove(typeof(T));
            DataChanged?.Invoke(eFeatureChangeType.Removed, feature);
            return feature;
        }

        public T Replace<T>(T feature) where T : IFeatureData
        {
            // Replacing raises Removed for the old feature before Added for the new one.
            if (_features.TryGetValue(typeof(T), out IFeatureData old))
                DataChanged?.Invoke(eFeatureChangeType.Removed, old);
            _features[typeof(T)] = feature;
            DataChanged?.Invoke(eFeatureChangeType.Added, feature);
            return feature;
        }

        public void Clear()
        {
            // The values are copied first, and every Removed event fires while the features are
            // still stored.
            foreach (IFeatureData feature in _features.Values.ToList())
                DataChanged?.Invoke(eFeatureChangeType.Removed, feature);
            _features.Clear();
        }

        public IControlData Clone()
        {
            // The copy gets cloned features and a cloned name but shares the brand and has no
            // DataChanged subscribers.
            ControlData clone = new ControlData(Name?.Clone(), Brand, DataType);
            foreach (var entry in _features)
                clone._features[entry.Key] = entry.Value.Clone();
            return clone;
        }
    }
}
