/*
 * Represents a setup line that refers to a property by a 32-bit handle, with its line type fixed
 * to the property kind.
 */
using System;
using System.Diagnostics;

namespace RalleRex.Data.Setup
{
    [Serializable]
    [DebuggerDisplay("{ToString(),nq}", Type = "{GetType().Name,nq}")]
    public class PropertyLine : ISetupLine
    {
        public LineTypes Type { get { return LineTypes.Property; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UInt32 mHandle = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public UInt32 Handle
        {
            get { return mHandle; }
            set { mHandle = value; }
        }

        public PropertyLine(UInt32 nHandle)
        {
            Handle = nHandle;
        }
        /// <summary>
        /// Prints the handle as eight uppercase hex digits with leading zeros, so handle 255
        /// appears as 0x000000FF.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}: 0x{1:X8}", Type.ToString(), Handle);
        }
    }
}
