using System.Windows;

namespace Quaretix.Installer.Bootstrap.UI.Components
{
    /// <summary>
    /// The base window of the bootstrap's windows.
    /// </summary>
    public class DpiAwareWindow : Window
    {
    }
}
