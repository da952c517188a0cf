/*
 * Identifies a brand by name and hash code, and compares brands for equality.
 */
using System;
using System.Collections.Generic;

namespace ucCtrl.control
{
    public interface IBrand : IEqualityComparer<IBrand>, IEquatable<IBrand>
    {
        string Name { get; }

        int HashCode { get; }
    }
}
