/*
 * Runs an action and waits up to a timeout for a given device event type. The handler is attached
 * before the action runs, so an event raised during the action is still seen, and it is detached
 * in finally even if the action throws.
 */
using System;
using System.Threading.Tasks;
using SEE.Tasks;
using ucCtrl.ucCtrl.Internal;

namespace ucCtrl.ucCtrl
{
    public static class ucCtrlDeviceEventHelper
    {
        public static bool WaitForEvAndDo(this ucCtrlDevice device, Action action, ucCtrlDeviceEventType ev,
            int timeout_ms = 5000)
        {
            var disconnected = new TaskCompletionSource<bool>();

            void EventHandler(control.IControl control, control.IControlEvent _ev)
            {
                if (_ev is ucControlEvent e && e.Type == ev)
                    disconnected.TrySetResult(true);
            }

            try
            {
                device.Event += EventHandler;
                action?.Invoke();
                return disconnected.RunSync(timeout_ms);
            }
            finally
            {
                device.Event -= EventHandler;
            }
        }

        public static void WaitForEv(this ucCtrlDevice device, ucCtrlDeviceEventType ev)
        {
            // Uses the default 5000 ms timeout and discards the result.
            WaitForEvAndDo(device, null, ev);
        }
    }
}
