using System.Collections.Generic;
using ZALLELOR.IO.DataManipulation;

namespace ZALLELOR.IO.Frame
{
    /// <summary>
    /// DleStx framing called on the data itself.
    /// </summary>
    public static class DleStxExtension
    {
        public static byte[] MakeFrame(this byte[] aMessage, CrcTypes eCrcType)
        {
            return DleStx.MakeFrame(aMessage, eCrcType);
        }

        /// <summary>Takes the first whole message out of the received bytes.</summary>
        public static List<byte> ExtractMsg(this List<byte> oData, CrcTypes eCrcType)
        {
            return DleStx.ExtractMsg(oData, eCrcType, true);
        }
    }
}
