/*
 * Holds a setup description as one byte buffer exposed as a public field.
 */
namespace RalleRex.Data.Setup
{
    public class SetupDescription
    {
        public byte[] RTFBuffer = null!;
    }
}
