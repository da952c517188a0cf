/*
 * Brands are equal when their names match ordinally; a null name becomes empty, so hashing never
 * meets a null name, and the two-argument Equals treats two nulls as equal.
 */
using System;

namespace ucCtrl.control.Internal
{
    /// <summary>A brand told by its name.</summary>
    public class Brand : IBrand
    {
        public string Name { get; }

        public int HashCode => Name.GetHashCode();

        public Brand(string name)
        {
            Name = name ?? string.Empty;
        }

        public bool Equals(IBrand other) => other != null && string.Equals(Name, other.Name, StringComparison.Ordinal);

        public bool Equals(IBrand x, IBrand y) => x == null ? y == null : x.Equals(y);

        public int GetHashCode(IBrand obj) => obj.HashCode;

        public override bool Equals(object obj) => Equals(obj as IBrand);

        public override int GetHashCode() => HashCode;

        public override string ToString() => Name;
    }
}
