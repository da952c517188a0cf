using ucCtrl.control;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ConfigIf.Protocol
{
    /// <summary>An event of the ConfigIf module, handed on to the device's control events.</summary>
    public abstract class ConfigIfEvent : Event, IControlEvent
    {
        public IControl Sender { get; private set; }

        public void SetSender(IControl c) => Sender = c;
    }
}
