/*
 * Converts a WPF media color to a System.Drawing color, copying the alpha, red, green and blue
 * channels unchanged.
 */
using System.Drawing;
using System.Windows.Media;

namespace UDSDMLIB.TOOLS {
    public static class Tools {


        public static System.Drawing.Color SysWinMedColorToSysDrawColor(System.Windows.Media.Color value) {
            return System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
        }
    }
}
