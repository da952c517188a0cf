/*
 * Synchronous callbacks for a ucCtrlDevice being added or removed.
 */
namespace ucCtrl.ucCtrl
{
    public interface IDeviceCollectionHandler
    {
        void DeviceAdded(ucCtrlDevice oDevice);
        void DeviceRemoved(ucCtrlDevice oDevice);
    }
}
