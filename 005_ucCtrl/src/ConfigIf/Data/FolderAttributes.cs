/*
 * Folder attributes in which only memory attributes count, each ORing its bits into the shared Ext
 * value, while other attributes are kept but ignored. Default has no attributes, so its Ext is 0.
 */
using System.Collections.Generic;


namespace ucCtrl.ConfigIf.Data
{
    public class FolderAttributes : ElementAttributes
    {
        public static readonly FolderAttributes Default = new FolderAttributes( null );

        public IElementAttributes Descr { get; private set; }

        internal FolderAttributes( IEnumerable<IAttribute> attributes ) : base( attributes )
        {
        }

        protected override void ModifyDescription( IAttribute attribute )
        {
            if ( attribute is IMemoryAttribute memAttr ) {
                memAttr.ModifyMemoryExt( ref _ext );
            }
        }
    }
}
