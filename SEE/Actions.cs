using System;

namespace SEE
{
    /// <summary>
    /// A step of a longer job, reported to whoever watches its progress. Sub-steps are added to it;
    /// disposing it ends it.
    /// </summary>
    public interface IAction : IDisposable
    {
        IAction AddAction(string name);
        IProgressAction AddProgressAction(string name);
        IProgressAction AddProgressAction(string name, uint total);
        IProgressAction AddProgressAction(string name, string unit, uint total);
        void Complete();
        void Complete(bool success);
        void Report(uint done);
        void SetError();
        void SetError(string message);
    }

    /// <summary>A step made of named sub-steps.</summary>
    public interface IActionGroup : IAction
    {
        IActionGroup AddGroupAction(string name);
        IProgressAction AddCountAction(string name, string unit);
    }

    /// <summary>A step that counts its progress up to a total.</summary>
    public interface IProgressAction : IAction
    {
        void SetTotal(uint total);
    }
}
