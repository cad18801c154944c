using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Quaretix.Installer.Bootstrap.Resources;

namespace Quaretix.Installer.Bootstrap
{
    /// <summary>
    /// Holds the language resolver and the resource class registered for each language.
    /// </summary>
    internal static class Localization
    {
        private const string DefaultLanguage = "en";

        private static readonly Dictionary<string, Type> LanguageResourceTypes = new Dictionary<string, Type>();

        private static Func<string> LanguageResolver = () => DefaultLanguage;

        public static void SetLanguageResolver([NotNull] Func<string> resolver)
        {
            LanguageResolver = resolver;
        }

        public static void SetResource([NotNull] string language, [NotNull] Type resource)
        {
            LanguageResourceTypes[language] = resource;
        }

        /// <summary>
        /// The resolver's language where a resource is registered for it, else "en".
        /// </summary>
        [NotNull]
        public static string Language
        {
            get
            {
                var language = LanguageResolver();
                return language != null && LanguageResourceTypes.ContainsKey(language) ? language : DefaultLanguage;
            }
        }
    }

    internal static class LocalizationResolver
    {
        /// <summary>
        /// The text in the current language; a language without a text falls back to English.
        /// </summary>
        [CanBeNull]
        public static string Resolve([CanBeNull] LanguageResource resource)
        {
            if (resource == null) return null;

            string text;
            switch (Localization.Language)
            {
                case "cs": text = resource.Cs; break;
                case "de": text = resource.De; break;
                case "es": text = resource.Es; break;
                case "ja": text = resource.Ja; break;
                case "ru": text = resource.Ru; break;
                case "sk": text = resource.Sk; break;
                default: text = resource.En; break;
            }
            return text ?? resource.En;
        }
    }
}
