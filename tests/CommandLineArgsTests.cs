/*
 * Checks how parsed options reach the TLS protocol set and the bootstrap's own properties.
 */
using System;
using System.Net;
using Quaretix.Installer.Bootstrap.Utils;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    public class CommandLineArgsTests : IDisposable
    {
        public void Dispose() => Loopback.Init();

        [Fact]
        public void EnableSecurityProtocols_AppliesTheTlsOverridesOfTheCommandLine()
        {
            // The mask limits the comparison to TLS 1.0 to 1.2, whatever else the call adds.
            const SecurityProtocolType tls10To12 = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            CommandLineArgs.Init(new[] { "/OverrideTls10=true", "/OverrideTls11=false" });
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;

            Security.EnableSecurityProtocols();

            // Starting from Tls11 alone: 1.0 is forced on, 1.1 is forced off, and 1.2, which is
            // not overridden, ends up on.
            Assert.Equal(SecurityProtocolType.Tls | SecurityProtocolType.Tls12, ServicePointManager.SecurityProtocol & tls10To12);
        }

        [Fact]
        public void InstallerGuid_IsNullWhenMalformed()
        {
            var guid = Guid.NewGuid();
            // The bare /DisableAutomaticProxy reads as True.
            CommandLineArgs.Init(new[] { "/InstallerGuid=" + guid, "/DisableAutomaticProxy" });
            Assert.Equal(guid, CommandLineArgs.InstallerGuid);
            Assert.True(CommandLineArgs.DisableAutomaticProxy);

            // Init clears the earlier options, so the proxy flag is false again.
            CommandLineArgs.Init(new[] { "/InstallerGuid=not-a-guid" });
            Assert.Null(CommandLineArgs.InstallerGuid);
            Assert.False(CommandLineArgs.DisableAutomaticProxy);
        }
    }
}
