/*
 * A disposable transfer to which IAction objects can be attached, optionally with a name, a total
 * and a unit.
 */
using System;

using SEE;

namespace ucCtrl.ucCtrl.Protocol
{
    public interface IucCtrlDataTransfer : IucCtrlTransfer, IDisposable
    {
        void AddAction(IAction action, string name, uint total, string unit = null);
        void AddAction(IAction action, string name, string unit = null);
        void AddAction(IAction action);
    }
}
