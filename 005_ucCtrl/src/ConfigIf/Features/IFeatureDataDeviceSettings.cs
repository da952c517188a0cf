using System.Collections;
using System.Collections.Generic;
using SEE;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Features;

namespace ucCtrl.ConfigIf.Features
{
    /// <summary>
    /// Configuration interface device settings feature
    /// </summary>
    public interface IFeatureDataDeviceSettings : IFeatureData
    {
        /// <summary>
        /// Gets device settings
        /// </summary>
        IList<IPropertyInfo> Items { get; }

        /// <summary>
        /// Gets or sets device passwords
        /// </summary>
        IFolderInfo DevicePass { get; set; }

        /// <summary>
        /// Gets a setting property with the given ID
        /// </summary>
        /// <param name="ID">Setting ID</param>
        IProperty GetProperty(byte ID);
    }
}
