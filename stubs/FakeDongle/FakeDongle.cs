// Stand-in for SEE's USB licence dongle check, a licence key that can't be had here. It always
// refuses: no rights are ever granted.
using System;

namespace SEE.USBFakeDongle
{
    public static class FakeDongle
    {
        public static bool CheckRights() => false;
    }

    public class InvalidFakeRightsException : Exception
    {
        public InvalidFakeRightsException() : base("No licence for the device control.") { }
    }
}
