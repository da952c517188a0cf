/*
 * Abstract base for handle-addressed tree elements such as folders. It stores access flags,
 * element flags, state, name and an optional CRC, and derived classes supply the attributes.
 */
using System;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Protocol;
using ucCtrl.control.Data;

namespace ucCtrl.ConfigIf.Internal.Data
{
    public abstract class Element : HandleObject, IElement
    {
        #region Propteries

        public abstract IElementAttributes Attributes { get; protected set; }

        public ushort AccessFlags { get; protected set; }

        public eElementFlags Flags { get; protected set; }

        public IDString Name { get; protected set; }
        IString IElement.Name => Name;
        /// <summary>
        /// Nullable because an element may not have a CRC yet; the internal setter lets code in
        /// this assembly fill it in later.
        /// </summary>
        public UInt32? CRC { get; internal set; }

        public ElementState State { get; protected set; }
        #endregion

        #region .ctor
        public Element(UInt32Handle handle, ushort accessFlags, eElementFlags flags, ElementState state, IDString name, UInt32? crc) : base(handle)
        {
            this.AccessFlags = accessFlags;
            this.Flags = flags;
            this.Name = name;
            this.CRC = crc;
            State = state;
        }
        #endregion
        public override string ToString()
        {
            // Uses the name's text, so Name must be set or the call fails.
            return Name.Value;
        }
    }
}
