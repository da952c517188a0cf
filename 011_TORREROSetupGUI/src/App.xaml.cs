using System.Windows;

namespace TORREROSetup
{
    /// <summary>The setup wizard program: it starts with the main window.</summary>
    public partial class App : Application
    {
    }
}
