namespace Quaretix.Installer.Bootstrap.Properties
{
    /// <summary>
    /// The resource class of each language that App registers with Localization.
    /// </summary>
    internal class Resources { }
    internal class CZ_Resources { }
    internal class DE_Resources { }
    internal class ES_Resources { }
    internal class RU_Resources { }
    internal class SK_Resources { }
    internal class JA_Resources { }
}
