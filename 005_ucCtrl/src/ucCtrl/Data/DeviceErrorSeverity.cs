/*
 * Severities on the syslog scale, from 0, the most severe, to 7, the least; None, at 8, lies
 * outside that scale.
 */
namespace ucCtrl.ucCtrl.Data
{
    public enum DeviceErrorSeverity : byte
    {
        //! compare SYSLOG severity in http://tools.ietf.org/html/rfc5424
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Info = 6,
        Debug = 7,

        None = 8
    }
}
