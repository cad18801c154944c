using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using JetBrains.Annotations;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Bootstrap.Utils
{
    /// <summary>
    /// Sends error reports to the account service. Each report is posted on a thread of its own,
    /// so that reporting never blocks the caller.
    /// </summary>
    internal static class ErrorReporting
    {
        public static void ReportError([NotNull] string message, string source, [CanBeNull] Dictionary<string, byte[]> files)
        {
            Report(message, source, files);
        }

        public static void ReportException([NotNull] Exception exception, string source, [CanBeNull] Dictionary<string, byte[]> files)
        {
            Report(exception.ToString(), source, files);
        }

        private static void Report([NotNull] string message, string source, [CanBeNull] Dictionary<string, byte[]> files)
        {
            var report = JSONParser.ToJson(new Dictionary<string, object>
            {
                ["Source"] = source,
                ["Message"] = message,
                ["Log"] = Logger.GetCurrentLog(),
                ["Files"] = files?.ToDictionary(file => file.Key, file => Convert.ToBase64String(file.Value))
            });

            new ZThread(data =>
            {
                try
                {
                    using (var webClient = new CustomWebClient { Encoding = Encoding.UTF8 })
                    {
                        webClient.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                        webClient.UploadString(Service.BaseAddress + "ReportError", (string)data);
                    }
                }
                catch (Exception exception)
                {
                    // Logged without a report, so that a failing report never reports itself.
                    Logger.Log(exception, doNotReportError: true);
                }
            }, "ErrorReporting", false).Start(report);
        }
    }
}
