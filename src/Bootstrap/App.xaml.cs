/*
 * Sets up the WPF application: the constructor reads command-line arguments, registers one
 * resource type per two-letter UI language, starts a background listener on a per-process named
 * pipe, and hooks Exit. The listener accepts one client at a time, reads everything it sends until
 * it closes, logs that text as a single entry, then opens a fresh pipe. InstallerThread and
 * InstallerAppDomain are static and assigned elsewhere. App_Exit tears down in a fixed order: it
 * waits for the installer thread, unloads its domain, and only then stops the listener. Colors
 * seeds the accent color from the user's DWM setting, and Globals builds the temp-folder paths.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using JetBrains.Annotations;
using Quaretix.Installer.Bootstrap.Utils;
using Quaretix.Installer.Utils;
using Quaretix.Installer.Bootstrap.Properties;

namespace Quaretix.Installer.Bootstrap
{
  public partial class App
  {
    internal static InstallerDependency[] Dependencies = null;
    internal static Thread InstallerThread = null;
    internal static AppDomain InstallerAppDomain = null;
    internal static Thread CrossDomainLoggerPipeThread;

    /// <summary>
    /// A new GUID is made each time the process starts, so every run listens on its own pipe name.
    /// </summary>
    private static readonly Guid PipeGuid = Guid.NewGuid();

    [NotNull]
    internal static string PipeName => $"Quaretix.Installer.Bootstrap.{PipeGuid}";

    public App()
    {
      Logger.Log("App..ctor()");
      CommandLineArgs.Init();

      Logger.Log("App.SetResources()");

      // The resolver is called on lookup, so the current thread's UI culture picks the table; for
      // example, "de" selects DE_Resources.
      Localization.SetLanguageResolver(() => Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
      Localization.SetResource("en", typeof(Properties.Resources));
      Localization.SetResource("cs", typeof(CZ_Resources));
      Localization.SetResource("de", typeof(DE_Resources));
      Localization.SetResource("es", typeof(ES_Resources));
      Localization.SetResource("ru", typeof(RU_Resources));
      Localization.SetResource("sk", typeof(SK_Resources));
      Localization.SetResource("ja", typeof(JA_Resources));

      // The listener starts before Exit is hooked, so App_Exit always finds the thread set.
      StartCrossDomainLoggerPipeThread();

      Exit += App_Exit;
    }

    private static void StartCrossDomainLoggerPipeThread()
    {
      CrossDomainLoggerPipeThread = new Thread(() =>
      {
        // One auto-reset event is shared by every loop pass, and each WaitOne consumes the signal
        // from one connection.
        AutoResetEvent PipeConnected = new AutoResetEvent(false);

        while (true)
        {
          try
          {
            // maxNumberOfServerInstances is 1 and the stream is disposed after each message, so
            // clients are served one after another, each on a newly created server.
            using (var ServerStream = new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
              // The callback sets the event only when EndWaitForConnection succeeds and reports a
              // connection; any exception there is swallowed and the event stays unset.
              ServerStream.BeginWaitForConnection(result =>
              {
                try
                {
                  ServerStream.EndWaitForConnection(result);
                  if (ServerStream.IsConnected) PipeConnected.Set();
                }
                catch
                {
                  // ignored
                }
              }, null);

              PipeConnected.WaitOne();

              string msg;
              using (var reader = new StreamReader(ServerStream))
              {
                // ReadToEnd returns only when the client closes its end, so one connection yields
                // exactly one log entry.
                msg = reader.ReadToEnd();
              }

              Logger.Log(msg);
            }
          }
          catch (ThreadAbortException)
          {
            // ignored
          }
          catch (Exception exception)
          {
            Logger.Log(exception);
          }
        }
      })
      { IsBackground = true };
      CrossDomainLoggerPipeThread.Start();
    }

    /// <summary>
    /// Each step has its own try, so a failure in one step does not skip the later ones. The Join
    /// has no timeout, so exit waits until the installer thread ends.
    /// </summary>
    private static void App_Exit(object sender, ExitEventArgs e)
    {
      Logger.Log("App.Exit()");

      try
      {
        Logger.Log("InstallerThread.Join()");
        InstallerThread?.Join();
      }
      catch
      {
        // ignored
      }

      try
      {
        if (InstallerAppDomain != null)
        {
          Logger.Log("InstallerAppDomain.Unload()");
          AppDomain.Unload(InstallerAppDomain);
        }
      }
      catch
      {
        // ignored
      }

      try
      {
        Logger.Log("CrossDomainLoggerPipeThread.Abort()");
        // Abort ends the loop, because the runtime re-raises ThreadAbortException after its catch
        // block. Join then waits until the thread has really stopped.
        CrossDomainLoggerPipeThread?.Abort();
        CrossDomainLoggerPipeThread?.Join();
      }
      catch
      {
        // ignored
      }
    }
  }

  public partial class Colors
  {
    /// <summary>
    /// The value is static, so only the first Colors instance reads the registry and later
    /// instances reuse the cached color.
    /// </summary>
    private static Color? AccentColor = null;

    public Colors()
    {
      // This seed entry is the fallback when no accent color can be read.
      this.Add("SystemAccentColor", Color.FromRgb(0x89, 0xBA, 0x17));
      if (AccentColor == null)
      {
        try
        {
          var accentColorKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\DWM");
          if (accentColorKey != null)
          {
            // The DWORD is laid out with alpha in the top byte and red in the bottom. For example,
            // 0xFF112233 gives A=0xFF, B=0x11, G=0x22, R=0x33.
            long intAccentColor = (int)accentColorKey.GetValue("AccentColor");
            AccentColor = new Color()
            {
              A = (byte)(intAccentColor >> 24),
              B = (byte)(intAccentColor >> 16),
              G = (byte)(intAccentColor >> 8),
              R = (byte)intAccentColor,
            };
          }
        }
        catch /* Key might be missing (Win7) */
        {
        }
        // This runs when the key is missing or reading or casting the value threw; the cache then
        // holds the seeded green.
        if (AccentColor == null) AccentColor = (Color)this["SystemAccentColor"];
      }
      this["SystemAccentColor"] = AccentColor.Value;
    }
  }

  internal class Globals
  {
    /// <summary>
    /// For example, this gives the temp folder joined with "Quaretix.Installer.", and FullPathRoot
    /// appends Suffix to it.
    /// </summary>
    public static string FullPathPrefix => Path.Combine(Path.GetTempPath(), "Quaretix.Installer.");
    /// <summary>
    /// When Suffix is null, the path ends in "Quaretix.Installer.".
    /// </summary>
    public static string FullPathRoot => FullPathPrefix + Suffix;

    public static string UserAgent = "";
    public static string Suffix = null;
  }
}
