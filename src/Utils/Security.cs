/*
 * Adjusts the process-wide ServicePointManager.SecurityProtocol flags for TLS 1.0 through 1.3 from
 * nullable overrides on CommandLineArgsBase. A null override leaves that version's flag unchanged.
 * TLS 1.1 and 1.2 fall back to true, so they are switched on unless overridden to false. Each
 * version is changed in its own try block, so one failure is logged and the later versions are
 * still applied.
 */
using System.Net;
using System.Net.Security;

namespace Quaretix.Installer.Utils
{
    internal static class Security
    {
        public static void EnableSecurityProtocols()
        {
            // TLS 1.0 and 1.3 have no default, so without an override their blocks below are
            // skipped and their flags keep their current state.
            var tls10 = CommandLineArgsBase.OverrideTls10;
            // The true default makes the is { } checks for 1.1 and 1.2 always pass; with no
            // override, both flags get added.
            var tls11 = CommandLineArgsBase.OverrideTls11 ?? true;
            var tls12 = CommandLineArgsBase.OverrideTls12 ?? true;
            var tls13 = CommandLineArgsBase.OverrideTls13;

            if (tls10 is { } tls10Value)
            {
                try
                {
                    Logger.Log($"Overriding TLS 1.0 to {tls10Value}", "BOOT", Logger.Level.Info);
                    // OR adds only this flag and AND with the complement clears only it, leaving
                    // the other versions' bits alone; starting from Tls12 alone, a false override
                    // for 1.0 keeps Tls12 set.
                    if (tls10Value)
                        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls;
                    else
                        ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Tls;
                }
                catch
                {
                    // The exception is dropped and only this warning remains; execution moves on
                    // to the next version.
                    Logger.Log($"Overriding TLS 1.0 failed", "BOOT", Logger.Level.Warning);
                }
            }

            if (tls11 is { } tls11Value)
            {
                try
                {
                    Logger.Log($"Overriding TLS 1.1 to {tls11Value}", "BOOT", Logger.Level.Info);
                    if (tls11Value)
                        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11;
                    else
                        ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Tls11;
                }
                catch
                {
                    Logger.Log($"Overriding TLS 1.1 failed", "BOOT", Logger.Level.Warning);
                }
            }

            if (tls12 is { } tls12Value)
            {
                try
                {
                    Logger.Log($"Overriding TLS 1.2 to {tls12Value}", "BOOT", Logger.Level.Info);
                    if (tls12Value)
                        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                    else
                        ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Tls12;
                }
                catch
                {
                    Logger.Log($"Overriding TLS 1.2 failed", "BOOT", Logger.Level.Warning);
                }
            }

            if (tls13 is { } tls13Value)
            {
                try
                {
                    Logger.Log($"Overriding TLS 1.3 to {tls13Value}", "BOOT", Logger.Level.Info);
                    if (tls13Value)
                        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls13;
                    else
                        ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Tls13;
                }
                catch
                {
                    // A runtime or OS without TLS 1.3 support may reject the flag.
                    Logger.Log($"Overriding TLS 1.3 failed", "BOOT", Logger.Level.Warning);
                }
            }
        }
    }
}
