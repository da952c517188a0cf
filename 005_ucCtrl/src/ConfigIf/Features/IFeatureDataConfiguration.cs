using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Features;

namespace ucCtrl.ConfigIf.Features
{
    /// <summary>
    /// Configuration interface data configuration feature
    /// </summary>
    public interface IFeatureDataConfiguration: IFeatureData
    {
        /// <summary>
        /// Gets supported partial configuration items.
        /// </summary>
        ITreeNode[] PartialConfigs { get; }
    }
}
