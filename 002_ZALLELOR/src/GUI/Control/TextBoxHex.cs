using System.Windows.Controls;

namespace ZALLELOR.GUI.Control
{
    /// <summary>
    /// A text box for a hex value of BitCount bits within MinValue..MaxValue; HexEditValidation
    /// checks its text against these limits.
    /// </summary>
    public class TextBoxHex : TextBox
    {
        public int BitCount { get; set; } = 32;
        public ulong MinValue { get; set; } = ulong.MinValue;
        public ulong MaxValue { get; set; } = ulong.MaxValue;
    }
}
