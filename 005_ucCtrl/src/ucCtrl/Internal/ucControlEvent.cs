/*
 * Device control event whose type is fixed at construction, while its sender is assigned later
 * through SetSender.
 */
using System;
using ucCtrl.control;

namespace ucCtrl.ucCtrl.Internal;

public class ucControlEvent : IucControlEvent, IControlEvent
{
    public ucCtrlDeviceEventType Type { get; }
    public IControl Sender { get; private set; }
    public void SetSender(IControl c) => Sender = c;
    public ucControlEvent(ucCtrlDeviceEventType type)
    {
        Type = type;
    }
}
