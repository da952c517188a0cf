/*
 * Contract for objects the in-process ClipBoard can hold, each exposing its info.
 */
namespace UDSDMLIB.TOOLS {
    public interface IClipBoardAddable {
        object GetObjectInfo();
    }
}
