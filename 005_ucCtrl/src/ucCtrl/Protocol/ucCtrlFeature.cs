/*
 * Protocol features; Time is zero, the value of an unset field.
 */
namespace ucCtrl.ucCtrl.Protocol {
    public enum ucCtrlFeature {
        Time,
        Mem,
        Errors,
        DataIO
    }
}
