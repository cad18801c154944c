/*
 * Builds a user-agent string from an assembly's name and its four-part version.
 */
using System.Diagnostics;
using System.Reflection;
using JetBrains.Annotations;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Extensions
{
  internal static class AssemblyExtensions
  {
    [NotNull]
    public static string GetUserAgent([NotNull] this Assembly assembly)
    {
      return assembly.GetName().Name + (Debugger.IsAttached ? ".Debugging" : "") + "/" + assembly.GetName().Version.ToString(4);
    }
  }
}
