/*
 * Keeps the last non-null object put in a single static slot. Get returns that object, or null
 * before any Put.
 */
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Markup;

namespace UDSDMLIB.TOOLS {
    public static class ClipBoard {

        private static IClipBoardAddable _DataObject;

        public static void Put(IClipBoardAddable DataObject) {
            if (DataObject != null) {
                _DataObject = DataObject;
            }
        }

        public static IClipBoardAddable Get() {
            return _DataObject;
        }

    }
}
