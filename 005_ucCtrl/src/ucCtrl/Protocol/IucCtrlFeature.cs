/*
 * Exposes a single uint feature ID.
 */
namespace ucCtrl.ucCtrl.Protocol
{
    public interface IucCtrlFeature
    {
        uint FeatureID { get; }
    }
}
