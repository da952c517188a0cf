/*
 * Picks a protocol implementation by version; a version built from answer bytes by
 * VersionFromAnswer can be passed straight to GetProtocol.
 */
using System;
using System.Globalization;
using ZALLELOR;

namespace RalleRex.Protocol
{
    internal class Protocol
    {
        public static IProtocol GetProtocol(ZALLELOR.Version oVersion, CultureInfo oCulture)
        {
            if (oVersion == null)
                throw new ProtocolException(Strings.ProtocolError.ProtocolDetectVersion);
            // Only the major number decides: majors 0 and 1 both get ProtocolVer01, and any other
            // major throws.
            switch (oVersion.Major)
            {
                case 0:
                case 1:
                    return new Versions.ProtocolVer01(oCulture);
            }
            throw new ProtocolException(string.Format(Strings.ProtocolError.ProtocolInvalidVersion, oVersion));
        }

        public static Byte [] GetVersionRequest()
        {
            // The request is an empty array, zero bytes long.
            return new Byte[0];
        }

        public static ZALLELOR.Version VersionFromAnswer(Byte[] aData)
        {
            return new ZALLELOR.Version(aData);
        }
    }
}
