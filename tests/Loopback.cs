using System;
using System.Runtime.CompilerServices;
using Quaretix.Installer.Bootstrap.Utils;
using Xunit;

// The tests share the program's static state (command line, logger, service callback).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Quaretix.Installer.Bootstrap.Tests
{
    /// <summary>
    /// Points the account service at a loopback port where nothing listens, before any test runs,
    /// so that no test reaches for the real address.
    /// </summary>
    internal static class Loopback
    {
        public const string Endpoint = "http://127.0.0.1:9/";

        [ModuleInitializer]
        internal static void Init() => CommandLineArgs.Init(new[] { "/ServiceEndpoint=" + Endpoint });
    }
}
