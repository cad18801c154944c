/*
 * Fetches the installer's dependency list from a web service on a background worker. The guid is
 * posted as JSON to the GetInstallerDependencies2 method. On completion the response text is
 * parsed into an InstallerDependenciesResponse and handed to the one registered callback. The
 * callback has to be set through GetInstallerDependenciesCompleted before the worker finishes, or
 * the result is dropped. A registry value adds a Debug flag to the request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Quaretix.Installer.Utils;
using Microsoft.Win32;

namespace Quaretix.Installer.Bootstrap.Utils
{
    /// <summary>
    /// Provides access to the account service.
    /// </summary>
    static class Service
    {        
       #region Public members      

        /// <summary>
        /// The shape the JSON response is parsed into; the callback receives null instead when
        /// parsing throws.
        /// </summary>
        public class InstallerDependenciesResponse
        {
            public bool Successful { get; set; }
            public string ResponseMessage { get; set; }

            public List<InstallerDependency> Files { get; set; }
        }

        #endregion

        /// <summary>
        /// Method names are appended directly to the base address, so it and any /ServiceEndpoint
        /// override need a trailing slash.
        /// </summary>
        const string ServiceEndpoint = "https://account.vendor.example/webapi2/InstallerService/v1/";
        /// <summary>
        /// The base address in use: the /ServiceEndpoint option where it is given.
        /// </summary>
        internal static string BaseAddress => CommandLineArgs.ServiceEndpoint ?? ServiceEndpoint;
        /// <summary>
        /// Only one callback is held; it is read when the worker completes, not when the request
        /// starts.
        /// </summary>
        private static Action<InstallerDependenciesResponse> GetInstallerDependenciesCallback = null;

        /// <summary>
        /// Gets the required installer dependencies...
        /// </summary>
        public static void GetInstallerDependencies(Guid guid)
        {
            // Each call creates its own worker, so overlapping calls run separately but all report
            // to the same callback.
            var dependenciesWorker = new BackgroundWorker();

            dependenciesWorker.DoWork += (object sender, DoWorkEventArgs args) =>
            {
                Logger.Log("DependenciesWorker.DoWork()", "BOOT");

                using (var webClient = new CustomWebClient(false))
                {
                    bool debugMode = false;

                    try
                    {
                        // A missing key gives null and a missing value gives the default 0; a
                        // non-integer value becomes null through the as cast. Each of these leaves
                        // debug mode off.
                        int? debug = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\QUARETIX\", "InstallerDebug", 0) as int?;

                        debugMode = (debug == 1);
                    }
                    catch
                    {
                        debugMode = false;
                    }

                    try
                    {
                        string postData;
                        if (debugMode)
                        {
                            // Doubled braces are literal braces for string.Format, giving
                            // {"Configuration":{"InstallerGuid":"<guid>", "Debug":true}}.
                            postData = string.Format("{{\"Configuration\":{{\"InstallerGuid\":\"{0}\", \"Debug\":true}}}}", (Guid)args.Argument);
                        }
                        else
                        {
                            postData = string.Format("{{\"Configuration\":{{\"InstallerGuid\":\"{0}\"}}}}", (Guid)args.Argument);
                        }
                        
                        Logger.Log("DependenciesWorker.DoWork(): " + postData, "BOOT");

                        // If the upload throws, Result is never set and reaches the completion
                        // handler as null.
                        args.Result = webClient.UploadString(BaseAddress + "GetInstallerDependencies2", postData);

                    }
                    catch (Exception e)
                    {
                        Logger.Log(e, "BOOT");
                    }
                }
            };

            dependenciesWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs args) =>
            {
                Logger.Log("DependenciesWorker.RunWorkerCompleted()", "BOOT");
                InstallerDependenciesResponse result = null;

                try
                {
                    // A null result from a failed request is parsed as "{}" instead; if parsing
                    // throws, result stays null.
                    result = JSONParser.FromJson<InstallerDependenciesResponse>((string)args.Result ?? "{}");                    
                }
                catch (Exception e)
                {
                    Logger.Log(e, "BOOT");
                }

                // Without a registered callback, the response is discarded.
                if (GetInstallerDependenciesCallback != null)
                {
                    GetInstallerDependenciesCallback(result);
                }
            };

            dependenciesWorker.RunWorkerAsync(guid);
        }

        /// <summary>
        /// Registers Action to be executed on completion of GetInstallerDependencies()
        /// </summary>
        /// <param name="action"></param>
        public static void GetInstallerDependenciesCompleted(Action<InstallerDependenciesResponse> action)
        {
            // Replaces any earlier action; passing null stops delivery of later results.
            GetInstallerDependenciesCallback = action;
        }
    }
}
