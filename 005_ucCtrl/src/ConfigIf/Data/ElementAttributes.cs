/*
 * Stores an element's attributes as an array and lets each subclass fold them into packed
 * extension bits. The constructor copies the input, using an empty array for null, then passes
 * every attribute in order to ModifyDescription, which subclasses implement to OR bits into _ext
 * or into their own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ucCtrl.ConfigIf.Internal.Data;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ConfigIf.Data
{
    public abstract class  ElementAttributes : IElementAttributes, IEquatable<ElementAttributes>
    {
        private IAttribute[] _attributes;
        protected ulong _ext = 0;

        public System.Collections.Generic.IEnumerator<IAttribute> GetEnumerator() => _attributes.AsEnumerable().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        internal ElementAttributes( IEnumerable<IAttribute> attributes )
        {
            if ( attributes != null ) {
                _attributes = attributes.ToArray();
                foreach ( var attr in _attributes ) {
                    // This is called from the base constructor, so derived field initializers have
                    // already run but derived constructor bodies have not.
                    ModifyDescription( attr );
                }
            }
            else {
                _attributes = Array.Empty<IAttribute>();
            }
        }

        protected abstract void ModifyDescription( IAttribute attribute );

        public ulong Ext => _ext;

        public IEnumerable<IAttribute> Attributes => _attributes;

        /// <summary>
        /// First throws InvalidOperationException when no attribute is a T, while GetOrDefault
        /// returns default instead.
        /// </summary>
        public T Get<T>() where T : IAttribute => (T)this.First( attr => attr is T );
        public T GetOrDefault<T>() where T : IAttribute => (T)this.FirstOrDefault( attr => attr is T );

        bool IEquatable<IElementAttributes>.Equals( IElementAttributes other ) => Equals( other as ElementAttributes );
        public bool Equals( ElementAttributes other )
        {
            // The comparison is positional, so the same attributes in another order compare
            // unequal.
            if ( _attributes.Length == other._attributes.Length ) {
                for ( var propIdx = 0; propIdx < _attributes.Length; ++propIdx ) {
                    if ( !_attributes[propIdx].Equals( other._attributes[propIdx] ) ) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
