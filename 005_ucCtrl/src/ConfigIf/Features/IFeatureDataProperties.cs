using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Features;

namespace ucCtrl.ConfigIf.Features
{
    /// <summary>
    /// Configuration interface configuration feature
    /// </summary>
    public interface IFeatureDataProperties : IFeatureData
    {
        /// <summary>
        /// Gets the root data tree node
        /// </summary>
        ITreeNode RootItem { get; }
    }
}
