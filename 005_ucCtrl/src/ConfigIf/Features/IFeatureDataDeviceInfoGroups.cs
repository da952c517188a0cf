using System.Collections.Generic;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Features;

namespace ucCtrl.ConfigIf.Features
{
    /// <summary>
    /// Configuration interface device info feature
    /// </summary>
    public interface IFeatureDataDeviceInfoGroups : IFeatureData
    {
        /// <summary>
        /// Gets device info groups
        /// </summary>
        IList<IDeviceInfoGroup> Groups { get; }
    }
}
