using System.Collections.Generic;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Features;

namespace ucCtrl.ConfigIf.Features
{
    /// <summary>
    /// Configuration interface direct access feature
    /// </summary>
    public interface IFeatureDataDirectSettings : IFeatureData
    {
        /// <summary>
        /// Gets direct setting groups fo the device
        /// </summary>
        IEnumerable<IDirectSettingGroup> Items { get; }
    }
}
