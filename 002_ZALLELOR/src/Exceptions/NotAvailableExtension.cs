/*
 * Exception type that carries only a message, handed unchanged to System.Exception.
 */
using ZALLELOR.Arrays;

namespace ZALLELOR.Exceptions
{
    public class NotAvailableExtension : System.Exception
    {
        //
        // message
        //   Die Fehlermeldung
        //
        public NotAvailableExtension(string szMessage) : base(szMessage) { }
    }
}
