using System.Windows;

namespace TORREROReader
{
    /// <summary>The reader program: it starts with the main window.</summary>
    public partial class App : Application
    {
    }
}
