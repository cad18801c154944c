/*
 * Shows a modal error window on the UI thread with a localized heading, a formatted message and an
 * optional button that opens a manual link. The constructor is private, so ShowError is the only
 * way to create the window. ShowError sets the owner, placement, text and link in one initializer,
 * then blocks in ShowDialog until the window is closed. ShowOnlineManual reads the stored link
 * back when the manual button is clicked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using JetBrains.Annotations;
using Quaretix.Installer.Bootstrap.Resources;
using Quaretix.Installer.Bootstrap.UI.Components;
using Quaretix.Installer.Bootstrap.Utils;

namespace Quaretix.Installer.Bootstrap
{
    /// <summary>
    /// Interaction logic for Dialog.xaml
    /// </summary>
    //----------------------------------------------------------------------------
    public partial class Dialog: DpiAwareWindow
    {        
        #region 
        /// <summary>
        /// ManualVisibility is the name the manual button in Dialog.xaml binds to. The Collapsed
        /// default keeps the button hidden unless ShowError sets it.
        /// </summary>
        private static readonly DependencyProperty ManualVisibilityProperty = DependencyProperty.Register(
            "ManualVisibility",
            typeof(Visibility),
            typeof(Dialog),
            new PropertyMetadata(Visibility.Collapsed));

        #endregion

        #region constructors

        //----------------------------------------------------------------------------
        private Dialog()
        {
            InitializeComponent();            
        }


        #endregion


        #region properties

        
        //----------------------------------------------------------------------------
        public Visibility ManualVisibility
        {
            get { return (Visibility) this.GetValue(ManualVisibilityProperty); }
            set { this.SetValue(ManualVisibilityProperty, value); }
        }


        //----------------------------------------------------------------------------
        private string ManualUrl { get; set; }


        #endregion

        #region methods
        //----------------------------------------------------------------------------
        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            // Closing ends the ShowDialog call in ShowError, which lets ShowError return.
            this.Close();
        }


        //----------------------------------------------------------------------------
        private void ShowOnlineManual(object sender, RoutedEventArgs e)
        {
            // With no link stored there is nothing to open, so the click is ignored.
            if (String.IsNullOrEmpty(this.ManualUrl))
                return;
            // Any failure to start the link is swallowed, so the dialog stays open and usable.
            try
            {
                Process.Start(ManualUrl);
            } catch
            {
            }
        }


        //----------------------------------------------------------------------------
        public static void ShowError([Localizable(true)][NotNull] string text, string manualUrl, params object[] parameters)
        {            
            // Invoke runs the lambda on the UI thread and waits for it, so a caller on any thread
            // is held until the dialog is closed.
            Application.Current.Dispatcher?.Invoke(() =>
            {
                // The main window becomes the owner only while it is visible, and then the dialog
                // is centered on it and kept off the taskbar. Otherwise the dialog is centered on
                // screen and gets its own taskbar entry. The message is the localized heading, a
                // line break, then text filled in by String.Format, e.g. "Cannot read {0}" with
                // "a.txt" gives "Cannot read a.txt".
                var dlg = new Dialog
                {
                    Owner = Application.Current?.MainWindow?.Visibility == Visibility.Visible ? Application.Current.MainWindow : null,
                    WindowStartupLocation = (Application.Current?.MainWindow?.Visibility == Visibility.Visible) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                    ShowInTaskbar = Application.Current?.MainWindow?.Visibility != Visibility.Visible,
                    DialogText = { Text = LocalizationResolver.Resolve(LanguageResources.ErrorOccuredString) + Environment.NewLine + String.Format(text, parameters) },
                    ManualUrl = manualUrl,
                    ManualVisibility = String.IsNullOrEmpty(manualUrl) ? Visibility.Collapsed : Visibility.Visible
                };
            
                dlg.ShowDialog();
            });
        }


        #endregion
    }
}
