/*
 * Joins the items of any sequence into one comma-separated string, returning "" for null, empty or
 * failing input.
 */
using System;
using System.Collections;
using System.Linq;
using JetBrains.Annotations;

namespace Quaretix.Installer.Extensions
{
  internal static class EnumerableExtensions
  {
    public static string ItemsToString([CanBeNull] this IEnumerable enumerable)
    {
      try
      {
        var enumerated = enumerable?.Cast<object>().ToList();
        // This guard matters because Aggregate without a seed throws on an empty sequence.
        if (enumerated == null || !enumerated.Any()) return "";

        // For example, [1, 2, 3] gives "1, 2, 3". A null item throws here, and the catch then logs
        // it and returns "".
        return enumerated.Select(e => e.ToString()).Aggregate((f, s) => f + ", " + s);
      }
      catch (Exception exception)
      {
        exception.Log();
        return "";
      }
    }
  }
}
