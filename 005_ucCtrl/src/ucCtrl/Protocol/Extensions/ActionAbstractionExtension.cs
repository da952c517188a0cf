/*
 * Extension methods that let an action register itself on a data transfer. Each overload forwards
 * its arguments unchanged to the matching AddAction overload, with an optional total and unit.
 */
using SEE;
namespace ucCtrl.ucCtrl.Protocol.Extensions;

public static class ActionAbstractionExtension
{
    public static void AddToDataTransfer(this IAction action, IucCtrlDataTransfer dataTransfer, string name, uint total, string unit = null)
    {
        dataTransfer.AddAction(action, name, total, unit);
    }

    public static void AddToDataTransfer(this IAction action, IucCtrlDataTransfer dataTransfer, string name, string unit = null)
    {
        dataTransfer.AddAction(action, name, unit);
    }

    public static void AddToDataTransfer(this IAction action, IucCtrlDataTransfer dataTransfer)
    {
        dataTransfer.AddAction(action);
    }
}
