/*
 * Drives the bootstrap from start to handover. The constructor checks the installer GUID and asks
 * Service for the installer's file list. The completion callback stores that list in
 * App.Dependencies and starts a worker thread. The worker downloads and checks each file in turn,
 * then starts the Type 1 file in its own AppDomain. App's static fields carry the file list, the
 * domain and the installer thread between these steps. Every failure goes through ShowError, which
 * logs, shows a dialog and queues the application's shutdown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using Quaretix.Installer.Bootstrap.Resources;
using Quaretix.Installer.Bootstrap.UI.Components;
using Quaretix.Installer.Bootstrap.Utils;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Bootstrap
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: fetches the installer's files, downloads and checks
    /// them, and runs the installer.
    /// </summary>
    //----------------------------------------------------------------------------
    public partial class MainWindow : DpiAwareWindow
    {
        #region constructors

        //----------------------------------------------------------------------------
        public MainWindow()
        {
            InitializeComponent();

            try
            {
                // Runs before the first request, so the protocol set it leaves applies to the
                // service call and to every download. The tests show that this set includes the
                // command line's /OverrideTls switches.
                Security.EnableSecurityProtocols();
                // Computed once here and read by each download when it sets its User-Agent header.
                Globals.UserAgent = Assembly.GetExecutingAssembly().GetUserAgent();

                // InstallerGuid is null when /InstallerGuid is missing or is not a GUID. In that
                // case no request is made and ShowError ends the bootstrap.
                if (!(CommandLineArgs.InstallerGuid is { } installerGuid))
                {
                    ShowError(Error.CorruptedSetup);
                    return;
                }

                // Registered first, so that the callback is in place before the request can end.
                Service.GetInstallerDependenciesCompleted(OnInstallerDependencies);
                Service.GetInstallerDependencies(installerGuid);
            }
            catch (Exception exception)
            {
                // Any exception thrown by the setup steps above lands here, and the dialog shows
                // the exception's message.
                ShowError(exception);
            }
        }

        #endregion

        #region methods

        //----------------------------------------------------------------------------
        private void OnInstallerDependencies(Service.InstallerDependenciesResponse response)
        {
            // An unknown installer or an unreachable server arrives here with Successful false,
            // and the tests show that Files is then null. That is why Successful is checked before
            // Files is touched. The server's ResponseMessage is not shown: every such case reads
            // as ServerNotResponding.
            if (response == null || !response.Successful)
            {
                ShowError(Error.ServerNotResponding);
                return;
            }

            // Copied to an array, so the worker thread iterates a fixed list and First at the end
            // searches the same entries.
            App.Dependencies = response.Files.ToArray();
            // Downloads run on their own thread, so this callback returns at once.
            new ZThread(DownloadAndRunInstaller, "Installer").Start();
        }


        //----------------------------------------------------------------------------
        private void DownloadAndRunInstaller()
        {
            try
            {
                // Each dependency's FullPath lies under this folder, as the tests rely on. The
                // call does nothing when the folder already exists.
                Directory.CreateDirectory(Globals.FullPathRoot);

                foreach (var dependency in App.Dependencies)
                {
                    // One counter for all attempts, so that the later ones fall back to WinInet.
                    uint retryCounter = 0;
                    // Starts non-null. Retry.Do receives it by reference, and the message it holds
                    // after the call is the one shown on failure.
                    Exception latestException = new Retry.NoException();
                    // Each run of the lambda builds a fresh WebClientWrapper over the shared
                    // retryCounter. The bool tells whether a download finished.
                    var downloaded = Retry.Do(() =>
                    {
                        using (var webClient = new WebClientWrapper(ref retryCounter))
                        {
                            webClient.Headers[HttpRequestHeader.UserAgent] = Globals.UserAgent;
                            webClient.DownloadFile(dependency.Url, dependency.FullPath);
                        }
                    }, ref latestException);

                    // The first file that fails stops the loop, so no later file is fetched and
                    // the installer never runs.
                    if (!downloaded)
                    {
                        ShowError(Error.DownloadError, dependency.Name, latestException?.Message);
                        return;
                    }

                    // Checked only after a complete download. A mismatch also ends the bootstrap
                    // and leaves the file on disk.
                    if (!dependency.HasValidChecksum())
                    {
                        ShowError(Error.DownloadCorrupted, dependency.Name);
                        return;
                    }
                }

                // The first dependency of Type 1 is run. If the list has none, First throws
                // InvalidOperationException and the catch below shows its message.
                RunInstaller(App.Dependencies.First(dependency => dependency.Type == 1));
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }


        //----------------------------------------------------------------------------
        private void RunInstaller(InstallerDependency installer)
        {
            // The installer's domain logs to the pipe that App listens on.
            Environment.SetEnvironmentVariable("Quaretix.Installer.Bootstrap.LogPipe", App.PipeName);
            // With ApplicationBase set to the download folder, the installer's assembly resolves
            // the other downloaded files from beside it.
            App.InstallerAppDomain = AppDomain.CreateDomain("InstallerAppDomain", null, new AppDomainSetup { ApplicationBase = Globals.FullPathRoot });
            // When ExecuteAssembly returns, the installer has finished and the bootstrap shuts
            // down. If it throws, the error dialog is shown instead.
            App.InstallerThread = new Thread(() =>
            {
                try
                {
                    App.InstallerAppDomain.ExecuteAssembly(installer.FullPath);
                    Shutdown();
                }
                catch (Exception exception)
                {
                    ShowError(exception);
                }
            });
            // Set before Start, as SetApartmentState requires. STA is needed for a thread that
            // hosts WPF or other COM-based UI.
            App.InstallerThread.SetApartmentState(ApartmentState.STA);

            // This runs on the download thread, so hiding the window goes through the dispatcher.
            // The window is hidden before the installer thread starts.
            Dispatcher.Invoke(Hide);
            App.InstallerThread.Start();
        }


        //----------------------------------------------------------------------------
        private void ShowError(Exception exception)
        {
            // Logged before the dialog, so the exception is in the log that the next ShowError
            // saves.
            exception.Log();
            ShowError(Error.Exception, exception.Message);
        }


        //----------------------------------------------------------------------------
        private void ShowError(Error error, params object[] parameters)
        {
            // Error.Exception, and any other value, falls to the default arm, which has no text.
            // The dialog's format is then just "{0}", which shows the first parameter: the
            // exception's message.
            var (text, manualUrl) = error switch
            {
                Error.DownloadCorrupted => (LanguageResources.CannotDownloadCorruptedString, LanguageResources.CannotDownloadCorruptedManualUrl),
                Error.DownloadError => (LanguageResources.CannotDownloadErrorString, LanguageResources.CannotDownloadErrorManualUrl),
                Error.CorruptedSetup => (LanguageResources.CorruptedSetupString, LanguageResources.CorruptedSetupManualUrl),
                Error.ServerNotResponding => (LanguageResources.NoServerResponseString, LanguageResources.NoServerResponseManualUrl),
                _ => (null, LanguageResources.ExceptionManualUrl)
            };

            // The log is saved before the dialog opens, so the saved log already names this error.
            Logger.Log($"MainWindow.ShowError({error})");
            Logger.SaveCurrentLog();
            // An exception's message is a parameter, so that its braces are not read as a format.
            Dialog.ShowError(text == null ? "{0}" : LocalizationResolver.Resolve(text), LocalizationResolver.Resolve(manualUrl), parameters);
            // Every error path ends the bootstrap here. Nothing is retried once a dialog has been
            // shown.
            Shutdown();
        }


        //----------------------------------------------------------------------------
        private void Shutdown()
        {
            // Queued, not waited for: App's Exit handler joins the installer thread.
            Dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown()));
        }

        #endregion
    }
}
