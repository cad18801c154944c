/*
 * Lists an object's public fields or properties as "Name: value" lines, using reflection on its
 * runtime type.
 */
using System.Text;
using JetBrains.Annotations;

namespace Quaretix.Installer.Extensions
{
  internal static class ObjectExtensions
  {
    [NotNull]
    public static string FieldsToString([NotNull] this object obj)
    {
      StringBuilder builder = new StringBuilder();
      // GetFields() returns only public fields, static ones included. Unlike PropertiesToString, a
      // failing read here is not caught.
      foreach (var field in obj.GetType().GetFields())
      {
        builder.AppendLine($"{field.Name}: {field.GetValue(obj)}");
      }
      return builder.ToString();
    }

    [NotNull]
    public static string PropertiesToString([NotNull] this object obj)
    {
      StringBuilder builder = new StringBuilder();
      foreach (var property in obj.GetType().GetProperties())
      {
        try
        {
          // Indexed properties throw when read with a null index, so the catch skips them along
          // with throwing getters.
          builder.AppendLine($"{property.Name}: {property.GetValue(obj, null)}");
        }
        catch
        {
          /* Ignore "exceptions" in getters */
        }
      }
      return builder.ToString();
    }
  }
}
