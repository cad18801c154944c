using System;
using System.Linq;
using JetBrains.Annotations;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Bootstrap.Utils
{
    /// <summary>
    /// The bootstrap's command-line options.
    /// </summary>
    internal class CommandLineArgs : CommandLineArgsBase
    {
        public static bool DisableAutomaticProxy => GetBool(nameof(DisableAutomaticProxy)) == true;

        /// <summary>
        /// The installer that the bootstrap fetches; null when missing or malformed.
        /// </summary>
        public static Guid? InstallerGuid => Guid.TryParse(GetValue(nameof(InstallerGuid)), out var guid) ? guid : (Guid?)null;

        /// <summary>
        /// Replaces the account service's base address when given.
        /// </summary>
        [CanBeNull]
        public static string ServiceEndpoint => GetValue(nameof(ServiceEndpoint));

        /// <summary>
        /// Parses the given arguments, or the process's own without the program's path.
        /// </summary>
        public static void Init([CanBeNull] string[] args = null)
        {
            Parse(args ?? Environment.GetCommandLineArgs().Skip(1));
        }
    }
}
