using System;
using ucCtrl.ConfigIf.Internal.Data;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ConfigIf.Data
{
    public abstract class ElementDescr
    {
        /// <summary>
        /// Element Handle
        /// </summary>
        public UInt32Handle Handle { get; }

        /// <summary>
        /// Defines which Trace Operations are allowed for a trace element
        /// </summary>
        public UInt16 AccessFlags { get; }

        /// <summary>
        /// General Informations about a trace element encoded as a bitmask
        /// </summary>
        public eElementFlags Flags { get; set; }

        /// <summary>
        /// Name of the trace element
        /// </summary>
        public IDString Name { get; }

        /// <summary>
        /// State of the Trace Element
        /// </summary>
        public ElementState State { get; protected set; }

        /// <summary>
        /// State is not set here. Derived types set it.
        /// </summary>
        public ElementDescr( UInt32Handle handle, UInt16 accessFlags, eElementFlags flags, IDString name )
        {
            Handle = handle;
            Flags = flags;
            AccessFlags = accessFlags;
            Name = name;
        }
    }
}
