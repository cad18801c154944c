using System;
using Quaretix.Installer.Utils;
using JetBrains.Annotations;

namespace Quaretix.Installer.Extensions
{
  internal static class ExceptionExtensions
  {
    public static void Log([NotNull] this Exception exception, bool doNotReportError = false, bool reportOnly = false)
    {
      Logger.Log(exception, "BOOT", doNotReportError, reportOnly);
    }

    /// <summary>
    /// Returns identifier that should be unique for exceptions thrown from the same place for the same reason.
    /// </summary>
    /// <param name="exception"></param>
    /// <returns></returns>
    public static int GetUniqueIdentifier([NotNull] this Exception exception)
    {
      // The hash mixes in property values such as the message, so the same throw site can produce
      // different ids. The ids are also not stable across processes.
      return (exception.GetType().FullName + "\n" + exception.PropertiesToString()).GetHashCode();
    }
  }
}
