/*
 * An event that records its sending control; SetSender assigns the control that Sender returns.
 */
namespace ucCtrl.control
{
    public interface IControlEvent
    {
        void SetSender(IControl c);
        IControl Sender { get; }
    }
}
