/*
 * Holds the bootstrap's user-facing texts and help links, each as one object with a variant for
 * seven languages plus a key. LanguageResource only stores the values passed to its constructor.
 * LanguageResources exposes one static instance per message, built when that class is first used.
 * Some message entries are format strings with numbered placeholders. Most ManualUrl entries share
 * a name prefix with a String entry, and every ManualUrl entry leaves Spanish, Japanese and
 * Russian null.
 */
using JetBrains.Annotations;

namespace Quaretix.Installer.Bootstrap.Resources
{
    /// <summary>
    /// Holds one text in seven languages; every property is get-only and set once in the
    /// constructor, so an instance never changes after creation.
    /// </summary>
    public class LanguageResource
    {
        /// <summary>
        /// Czech
        /// </summary>
        public string Cs { get; }

        /// <summary>
        /// German
        /// </summary>
        public string De { get; }

        /// <summary>
        /// Spanish
        /// </summary>
        public string Es { get; }

        /// <summary>
        /// Japanese
        /// </summary>
        public string Ja { get; }

        /// <summary>
        /// English
        /// </summary>
        public string En { get; }

        /// <summary>
        /// Russian
        /// </summary>
        public string Ru { get; }

        /// <summary>
        /// Slovak
        /// </summary>
        public string Sk { get; }

        /// <summary>
        /// Set from nameof of the owning LanguageResources field, so it equals the field name and
        /// changes if the field is renamed. NotNull is only an analysis hint; the constructor
        /// stores the value without checking it.
        /// </summary>
        [NotNull]
        public string Key { get; }

        /// <summary>
        /// Takes the key first, then the languages in the order cs, de, es, ja, en, ru, sk, which
        /// differs from the property declaration order; every caller in this file uses named
        /// arguments, so a mix-up of positions cannot happen there. Any language argument may be
        /// null and is stored as null.
        /// </summary>
        public LanguageResource([NotNull] string key, string cs, string de, string es, string ja, string en, string ru, string sk)
        {
            Cs = cs;
            De = de;
            Es = es;
            Ja = ja;
            En = en;
            Ru = ru;
            Sk = sk;
            Key = key;
        }
    }

    /// <summary>
    /// Static catalog of the bootstrap's messages and help links; the empty instance constructor
    /// does nothing, and no field depends on an instance.
    /// </summary>
    public class LanguageResources
    {
        public LanguageResources() { }

        /// <summary>
        /// {0} is the only placeholder and sits where each text names the file; formatting this
        /// with string.Format and no argument throws a FormatException.
        /// </summary>
        public static LanguageResource CannotDownloadCorruptedString = new LanguageResource(
            key: nameof(CannotDownloadCorruptedString),
            cs: "Stahování souboru {0} selhalo, soubor je poškozený.",
            de: "Die Installation der Datei {0} ist fehlgeschlagen, die Datei ist beschädigt.",
            es: "Ha fallado la descarga del archivo {0}, el archivo está dañado.",
            ja: "ファイル {0} のダウンロードができませんでした。ファイルが破損しています。",
            en: "The file {0} was not downloaded successfully. The file is corrupted.",
            ru: "Ошибка загрузки файла {0}, файл поврежден.",
            sk: "Sťahovanie súboru {0} zlyhalo, súbor je poškodený.");
        /// <summary>
        /// Help link for the corrupted-download case; only cs, de, en and sk hold a link, so Es, Ja
        /// and Ru return null for this entry.
        /// </summary>
        public static LanguageResource CannotDownloadCorruptedManualUrl = new LanguageResource(
            key: nameof(CannotDownloadCorruptedManualUrl),
            cs: "https://help-cz.example/article/191-nedokoncena-instalace-zde-naleznete-reseni#Nepodailo-se-nm-nast-instaltor-TUHMX",
            de: "https://help-de.example/article/571-unvollstandige-installation-hier-finden-sie-die-losung#Wir-konnten-den-Installer-nicht-laden-apFtl",
            es: null,
            ja: null,
            en: "https://help.example/article/551-unfinished-installation-find-the-solution-here#The-installer-file-could-not-be-loaded-1QOXq",
            ru: null,
            sk: "https://help-sk.example/article/605-nedokoncena-instalacia-tu-najdete-riesenie#Nepodarilo-sa-nm-nata-intaltor-REbhI");

        /// <summary>
        /// Two placeholders: {0} is where each text names the file, and {1}, after a CRLF line
        /// break, is where the reason goes; every language keeps both.
        /// </summary>
        public static LanguageResource CannotDownloadErrorString = new LanguageResource(
            key: nameof(CannotDownloadErrorString),
            cs: "Stahování souboru {0} selhalo z důvodu:\r\n{1}",
            de: "Der Download der Datei {0} ist aus folgenden Gründen fehlgeschlagen:\r\n{1}",
            es: "La descarga del archivo {0} ha fallado por este motivo:\r\n{1}",
            ja: "ファイル {0} のダウンロードが失敗した理由:\r\n{1}",
            en: "The file {0} was not downloaded successfully because:\r\n{1}",
            ru: "Загрузка файла {0} не выполнена из-за:\r\n{1} ",
            sk: "Sťahovanie súboru {0} zlyhalo z dôvodu:\r\n{1}");
        /// <summary>
        /// Holds the same link per language as NoServerResponseManualUrl, so the download-error and
        /// no-response cases lead to the same help anchor; Es, Ja and Ru are null.
        /// </summary>
        public static LanguageResource CannotDownloadErrorManualUrl = new LanguageResource(
            key: nameof(CannotDownloadErrorManualUrl),
            cs: "https://help-cz.example/article/191-nedokoncena-instalace-zde-naleznete-reseni#Neda-se-nm-nalzt-cestu-k-serveru-daXLx",
            de: "https://help-de.example/article/571-unvollstandige-installation-hier-finden-sie-die-losung#Wir-knnen-keinen-Zugriff-zum-Server-herstellen-HKi8A",
            es: null,
            ja: null,
            en: "https://help.example/article/551-unfinished-installation-find-the-solution-here#The-installer-could-not-find-the-path-to-our-download-server-r_L3U",
            ru: null,
            sk: "https://help-sk.example/article/605-nedokoncena-instalacia-tu-najdete-riesenie#Nedar-sa-nm-njs-cestu-k-serveru-93U0X");

        /// <summary>
        /// Plain label with no placeholders, filled for all seven languages.
        /// </summary>
        public static LanguageResource CloseString = new LanguageResource(
            key: nameof(CloseString),
            cs: "Zavřít",
            de: "Schließen",
            es: "Cerrar",
            ja: "閉じる",
            en: "Close",
            ru: "Закрыть",
            sk: "Zavrieť");

        /// <summary>
        /// Tells the user to download the installer again from a language-specific site; no
        /// placeholders.
        /// </summary>
        public static LanguageResource CorruptedSetupString = new LanguageResource(
            key: nameof(CorruptedSetupString),
            cs: "Instalační balíček je poškozený. Stáhněte jej prosím znovu na www.vendor-cz.example.",
            de: "Installationspaket beschädigt. Laden Sie es bitte erneut unter www.vendor.example/de herunter.",
            es: "El paquete de instalación está dañado. Por favor, vuelva a descargarlo en www.vendor-es.example.",
            ja: "インストーラーが破損しています。www.vendor-jp.example から再度ダウンロードしてください。",
            en: "The installer is corrupted. Please download it again at www.vendor.example.",
            ru: "Установочный пакет поврежден. Пожалуйста, загрузите его снова на www.vendor.example.",
            sk: "Inštalačný balík je poškodený. Stiahnite ho prosím znova na www.vendor-sk.example.");
        /// <summary>
        /// Help link for a corrupted installer package; Es, Ja and Ru are null, as in the other
        /// ManualUrl entries.
        /// </summary>
        public static LanguageResource CorruptedSetupManualUrl = new LanguageResource(
            key: nameof(CorruptedSetupManualUrl),
            cs: "https://help-cz.example/article/191-nedokoncena-instalace-zde-naleznete-reseni#Neznm-nebo-pokozen-verze-instaltoru-2bch9",
            de: "https://help-de.example/article/571-unvollstandige-installation-hier-finden-sie-die-losung#Unbekannte-oder-beschdigte-Version-des-Installers-5_58V",
            es: null,
            ja: null,
            en: "https://help.example/article/551-unfinished-installation-find-the-solution-here#The-installer-file-is-unknown-or-corrupted-yvUKA",
            ru: null,
            sk: "https://help-sk.example/article/605-nedokoncena-instalacia-tu-najdete-riesenie#Neznma-alebo-pokoden-verzia-intaltora-sI0V9");

        /// <summary>
        /// Generic message with no placeholders, set for all seven languages.
        /// </summary>
        public static LanguageResource ErrorOccuredString = new LanguageResource(
            key: nameof(ErrorOccuredString),
            cs: "Nelze načíst soubor instalačního balíčku.",
            de: "Das Installationsdateipaket kann nicht geladen werden.",
            es: "No se puede cargar el archivo del paquete de instalación.",
            ja: "インストーラーパッケージを読み込めませんでした。",
            en: "Cannot load installation package file.",
            ru: "Не удалось загрузить файл установочного пакета.",
            sk: "Nemožno načítať súbor inštalačného balíčka.");

        /// <summary>
        /// Short heading text without placeholders.
        /// </summary>
        public static LanguageResource ErrorString = new LanguageResource(
            key: nameof(ErrorString),
            cs: "Chyba",
            de: "Fehler",
            es: "Error",
            ja: "エラー",
            en: "Error",
            ru: "Ошибка",
            sk: "Chyba");

        /// <summary>
        /// Help link for the exception case; no String entry in this class shares its prefix, and
        /// Es, Ja and Ru are null.
        /// </summary>
        public static LanguageResource ExceptionManualUrl = new LanguageResource(
            key: nameof(ExceptionManualUrl),
            cs: "https://www.vendor-cz.example/napoveda?chat=show",
            de: "https://www.vendor.example/de/hilfe?chat=show",
            es: null,
            ja: null,
            en: "https://www.vendor.example/en/help?chat=show",
            ru: null,
            sk: "https://manual.vendor.example/sk/nedokoncena-instalacia-tu-najdete-riesenie/#kontaktniformular");
        /// <summary>
        /// No placeholders; only the ja and en texts also ask the user to check the internet
        /// connection.
        /// </summary>
        public static LanguageResource NoServerResponseString = new LanguageResource(
            key: nameof(NoServerResponseString),
            cs: "Nedaří se nám nalézt cestu k serveru.",
            de: "Wir können den Pfad zum Server nicht finden.",
            es: "No se ha conseguido conectar con el servidor.",
            ja: "サーバーが応答しません。インターネット接続状況を確認してください。",
            en: "Server not responding. Please check your internet connection.",
            ru: "Нам не удалось найти путь к серверу.",
            sk: "Nedarí sa nám nájsť cestu k serveru.");
        /// <summary>
        /// Same per-language values as CannotDownloadErrorManualUrl; changing one without the other
        /// makes the two cases point to different help.
        /// </summary>
        public static LanguageResource NoServerResponseManualUrl = new LanguageResource(
            key: nameof(NoServerResponseManualUrl),
            cs: "https://help-cz.example/article/191-nedokoncena-instalace-zde-naleznete-reseni#Neda-se-nm-nalzt-cestu-k-serveru-daXLx",
            de: "https://help-de.example/article/571-unvollstandige-installation-hier-finden-sie-die-losung#Wir-knnen-keinen-Zugriff-zum-Server-herstellen-HKi8A",
            es: null,
            ja: null,
            en: "https://help.example/article/551-unfinished-installation-find-the-solution-here#The-installer-could-not-find-the-path-to-our-download-server-r_L3U",
            ru: null,
            sk: "https://help-sk.example/article/605-nedokoncena-instalacia-tu-najdete-riesenie#Nedar-sa-nm-njs-cestu-k-serveru-93U0X");

        /// <summary>
        /// Button caption with no placeholders, set for all seven languages.
        /// </summary>
        public static LanguageResource OnlineManualButtonString = new LanguageResource(
            key: nameof(OnlineManualButtonString),
            cs: "Zobrazit online nápovědu",
            de: "Online-Hilfe öffnen",
            es: "Mostrar ayuda online",
            ja: "オンラインヘルプを開く",
            en: "Open online help",
            ru: "Показать онлайн руководство",
            sk: "Zobraziť online nápovedu");

        /// <summary>
        /// Sentence without placeholders; every language is filled, so no property of this entry
        /// returns null.
        /// </summary>
        public static LanguageResource OnlineManualString = new LanguageResource(
            key: nameof(OnlineManualString),
            cs: "Návod na řešení chyby naleznete v online nápovědě.",
            de: "Anweisungen zur Fehlerbehebung finden Sie in der Online-Hilfe",
            es: "Puede encontrar las instrucciones para solucionar errores en la ayuda online.",
            ja: "このエラーを解決するには、オンラインヘルプをご覧ください。",
            en: "For instructions on resolving this error, see the online help.",
            ru: "Инструкцию по устранению ошибки Вы найдёте в онлайн руководстве.",
            sk: "Návod na řešení chyby naleznete v online nápovědě.");
    }
}
