/*
 * Receives control events through a single OnControlEvent callback.
 */
namespace ucCtrl.control
{
    public interface IControlEventHandler
    {
        void OnControlEvent(IControlEvent ctrlEvent);
    }
}
