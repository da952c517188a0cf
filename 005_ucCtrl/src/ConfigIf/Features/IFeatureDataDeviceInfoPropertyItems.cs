using System.Collections.Generic;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Features;

namespace ucCtrl.ConfigIf.Features
{
    /// <summary>
    /// Configuration interface device info feature
    /// </summary>
    public interface IFeatureDataDeviceInfoPropertyItems : IFeatureData
    {
        /// <summary>
        /// Gets device property info items
        /// </summary>
        IEnumerable<IDeviceInfoPropertyItem> Items { get; }
    }
}
