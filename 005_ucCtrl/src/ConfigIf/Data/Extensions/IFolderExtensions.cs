/*
 * Finds folders in a sequence, or properties in a folder, by exact name, comparing each element's
 * Name.Value with case-sensitive ordinal string equality. Get returns the first match or null, and
 * each TryGet wraps Get and reports whether a match was found.
 */
using ucCtrl.ConfigIf.Internal.Data;
using System.Collections.Generic;

namespace ucCtrl.ConfigIf.Data.Extensions {
    public static class IFolderExtensions {
        public static IFolder Get(this IEnumerable<IFolder> folders, string name) {
            // This is a linear scan, so when two names are the same the first one in enumeration
            // order wins.
            foreach (var folder in folders) {
                if (folder.Name.Value == name)
                    return folder;
            }
            return null;
        }
        public static bool TryGet(this IEnumerable<IFolder> folders, string name, out IFolder folder) {
            folder = folders.Get(name);
            return folder != null;
        }
        public static IProperty Get(this IFolder folder, string name) {
            foreach (var property in folder.Properties) {
                if (property.Name.Value == name)
                    return property;
            }
            return null;
        }
        public static bool TryGet(this IFolder folder, string name, out IProperty property) {
            property = folder.Get(name);
            return property != null;
        }
    }
}
