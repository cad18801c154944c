/*
 * Checks the language chosen through Localization and the fallbacks of
 * LocalizationResolver.Resolve.
 */
using Quaretix.Installer.Bootstrap.Properties;
using Quaretix.Installer.Bootstrap.Resources;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void Resolve_GivesTheResolversLanguageAndFallsBackToEnglish()
        {
            var language = "cs";
            Localization.SetLanguageResolver(() => language);
            // Only en, cs and ja are registered, so the resolver's "fr" later makes Language fall
            // back to "en".
            Localization.SetResource("en", typeof(Properties.Resources));
            Localization.SetResource("cs", typeof(CZ_Resources));
            Localization.SetResource("ja", typeof(JA_Resources));

            Assert.Equal("Chyba", LocalizationResolver.Resolve(LanguageResources.ErrorString));

            language = "ja";
            Assert.Equal("エラー", LocalizationResolver.Resolve(LanguageResources.ErrorString));
            // Expects the English URL for ja, as Resolve gives when a resource has no text for the
            // language.
            Assert.Equal(LanguageResources.ExceptionManualUrl.En, LocalizationResolver.Resolve(LanguageResources.ExceptionManualUrl));

            language = "fr";
            Assert.Equal("Error", LocalizationResolver.Resolve(LanguageResources.ErrorString));
        }
    }
}
