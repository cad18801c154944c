/*
 * Parses slash-prefixed options into one static, case-insensitive table and reads them back as
 * strings or booleans.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Quaretix.Installer.Utils
{
	/// <summary>
	/// Command-line options of the form /Name or /Name=value; names are not case-sensitive, and a
	/// name without a value reads as true.
	/// </summary>
	internal class CommandLineArgsBase
	{
		/// <summary>
		/// Static and shared by every subclass. Each Parse clears it first, so options never carry
		/// over between calls.
		/// </summary>
		private static readonly Dictionary<string, string> Arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public static bool? OverrideTls10 => GetBool(nameof(OverrideTls10));
		public static bool? OverrideTls11 => GetBool(nameof(OverrideTls11));
		public static bool? OverrideTls12 => GetBool(nameof(OverrideTls12));
		public static bool? OverrideTls13 => GetBool(nameof(OverrideTls13));

		protected static void Parse([NotNull] IEnumerable<string> args)
		{
			Arguments.Clear();
			foreach (var arg in args)
			{
				if (!arg.StartsWith("/")) continue;

				// Splits at the first '=': "/Url=a=b" gives Url → "a=b", and "/Flag" gives Flag →
				// "True". A repeated name keeps its last value, and arguments without a leading
				// slash are skipped.
				var separator = arg.IndexOf('=');
				if (separator < 0)
					Arguments[arg.Substring(1)] = bool.TrueString;
				else
					Arguments[arg.Substring(1, separator - 1)] = arg.Substring(separator + 1);
			}
		}

		[CanBeNull]
		protected static string GetValue([NotNull] string name)
		{
			return Arguments.TryGetValue(name, out var value) ? value : null;
		}

		protected static bool? GetBool([NotNull] string name)
		{
			// "True" or "false" parse in any letter case. "yes", a missing name or an empty value
			// give null.
			return bool.TryParse(GetValue(name), out var value) ? value : (bool?)null;
		}
	}
}
