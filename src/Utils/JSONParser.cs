using System.Web.Script.Serialization;
using JetBrains.Annotations;

namespace Quaretix.Installer.Utils
{
	/// <summary>
	/// Hands JSON on to the framework's JavaScriptSerializer.
	/// </summary>
	internal static class JSONParser
	{
		public static T FromJson<T>([NotNull] string json)
		{
			return new JavaScriptSerializer().Deserialize<T>(json);
		}

		[NotNull]
		public static string ToJson([CanBeNull] object value)
		{
			return new JavaScriptSerializer().Serialize(value);
		}
	}
}
