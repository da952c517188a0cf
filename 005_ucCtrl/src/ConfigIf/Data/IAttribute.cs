using System;
using SEE;

namespace ucCtrl.ConfigIf.Data
{
    /// <summary>An attribute of a folder or property descriptor.</summary>
    public interface IAttribute : ICloneable<IAttribute>, IEquatable<IAttribute>
    {
    }
}
