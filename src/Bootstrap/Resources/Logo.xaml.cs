/*
 * WPF user control whose visual content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace Quaretix.Installer.Bootstrap.Resources
{
    public partial class Logo : UserControl
    {
        public Logo()
        {
            // Loads the XAML content; without this call the control stays empty.
            InitializeComponent();
        }
    }
}
