using System;
using System.Collections.Generic;

using SEE;
using ucCtrl.control.Features;

namespace ucCtrl.control.Data
{
    /// <summary>
    /// Kind of source a control's data came from.
    /// </summary>
    public enum eControlDataType
    {
        Unknown,
        UcDevice,

        //prifile
        PriFile,
        SetupFile,
        SetupFileFromDevice,
        ConfigurationFile
    }

    public enum eFeatureChangeType
    {
        Added,
        Removed
    }

    /// <summary>
    /// Raised once for each feature added or removed.
    /// </summary>
    public delegate void FeatureDataChangedDelegate(eFeatureChangeType featureChangeType, IFeatureData data);

    /// <summary>
    /// Holds at most one feature per type T, since Get, Remove and Replace are looked up by type.
    /// </summary>
    public interface IControlData : ICloneable<IControlData>
    {
        event FeatureDataChangedDelegate DataChanged;

        //! Name of the control
        IString Name { get; }

        //! Brand of the control
        IBrand Brand { get; }

        //! data type of the control
        eControlDataType DataType { get; }

        IEnumerable<IFeatureData> Data { get; }

        //! has Feature
        bool Has<T>() where T : IFeatureData;

        //! Get Feature. 
        //! throws exception if key not found!
        T Get<T>() where T : IFeatureData;

        //! Try to get Feature
        bool TryGet<T>(out T featureData) where T : IFeatureData;

        //! Remove Feature.
        //! But throws exception if key not found!
        T Remove<T>() where T : IFeatureData;

        //! Adds or replaces Feature
        T Replace<T>(T feature) where T: IFeatureData;

        //! Removes all Features
        void Clear();
    }
}
