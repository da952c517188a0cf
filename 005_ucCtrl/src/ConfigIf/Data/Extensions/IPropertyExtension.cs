/*
 * Tests whether CrcPossible is among a property's flags; any other flags set with it do not
 * matter.
 */
using ucCtrl.ConfigIf.Internal.Data;
using System;

namespace ucCtrl.ConfigIf.Data.Extensions {
    public static class IPropertyExtension {
        public static bool IsCrcPossible(this IProperty property) {
            return property.Flags.HasFlag(eElementFlags.CrcPossible);
        }
    }
}
