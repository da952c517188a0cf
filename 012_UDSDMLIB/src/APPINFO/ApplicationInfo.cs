/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace UDSDMLIB.APPINFO {
    internal class ApplicationInfo {
        public ApplicationInfo() { }
    }
}
