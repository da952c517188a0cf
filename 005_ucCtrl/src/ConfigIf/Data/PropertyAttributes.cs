/*
 * Memory attributes OR into Ext, value attributes OR into ValueExt, and a ValueDefAttribute sets
 * Mul, Div and Precision. The checks run in that order, so an attribute implementing both
 * interfaces counts only as memory.
 */
using System.Collections.Generic;
using SEE.Extensions;


namespace ucCtrl.ConfigIf.Data
{
    public class PropertyAttributes : ElementAttributes, IPropertyAttributes
    {
        public static readonly PropertyAttributes Default = new PropertyAttributes( null );

        private ulong _extVal = 0;

        public ulong ValueExt => _extVal;

        public byte Precision { get; private set; }
        /// <summary>
        /// These initializers run before the base constructor calls ModifyDescription, so a
        /// ValueDefAttribute can still overwrite them.
        /// </summary>
        public ushort Mul { get; private set; } = 1;
        public ushort Div { get; private set; } = 1;

        internal PropertyAttributes( IEnumerable<IAttribute> attributes ) : base( attributes )
        {
        }

        protected override void ModifyDescription( IAttribute attribute )
        {
            if ( attribute is IMemoryAttribute memAttr ) {
                memAttr.ModifyMemoryExt( ref _ext );
            }
            else if ( attribute is IValueAttribute valAttr ) {
                valAttr.ModifyValueExt( ref _extVal );
            }
            else if ( attribute is ValueDefAttribute def ) {
                // Store the needed Def Attributes in the descriptors as None extended properties
                Mul = (ushort)def.Mul;
                // The casts keep only the low bits, e.g. a Mul of 70000 becomes 4464.
                Div = (ushort)def.Div;
                Precision = (byte)def.Precision;
            }
        }

        /// <summary>
        /// ValueExt and the scaling fields are copied only after the base constructor has
        /// recomputed them from the cloned attributes.
        /// </summary>
        public IPropertyAttributes Clone() => new PropertyAttributes( Attributes.CloneDeep() ) { _extVal = ValueExt, Mul = Mul, Div = Div, Precision = Precision };
    }
}
