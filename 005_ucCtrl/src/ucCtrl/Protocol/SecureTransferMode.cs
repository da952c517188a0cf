/*
 * Direction of a secure transfer; Receive is zero and therefore the default.
 */
namespace ucCtrl.ucCtrl.Protocol
{
    public enum SecureTransferMode
    {
        Receive,
        Send
    }
}
