/*
 * Holds a settable string Value that can be cloned as an IString.
 */
using System;

using SEE;

namespace ucCtrl.control.Data
{
    public interface IString : ICloneable<IString>
    {
        string Value { get; set; }
    }
}
