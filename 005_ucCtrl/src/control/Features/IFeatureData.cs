using SEE;

namespace ucCtrl.control.Features
{
    /// <summary>One kind of data a control holds; IControlData keeps one feature per type.</summary>
    public interface IFeatureData : ICloneable<IFeatureData>
    {
    }
}
