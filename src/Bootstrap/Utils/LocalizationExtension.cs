/*
 * Lets XAML set a property to localized text by naming a LanguageResource. WPF builds the
 * extension with that resource and calls ProvideValue, which hands the resource to
 * LocalizationResolver and returns what it resolves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Quaretix.Installer.Bootstrap.Resources;

namespace Quaretix.Installer.Bootstrap.Utils
{
    /// <summary>
    /// Extensions to resolve localization text object in xaml md dialogs    
    /// </summary>
    [JetBrains.Annotations.UsedImplicitly]
    public class LocalizationExtension : MarkupExtension
    {
        //------------------------------------------------------------------------        
        public LocalizationExtension(LanguageResource resource)
        {
            // The resource comes in as the constructor argument, so XAML can give it positionally.
            // The settable property also allows the named form.
            Resource = resource;
        }


        //------------------------------------------------------------------------
        public LanguageResource Resource { get; set; }
        
        
        //------------------------------------------------------------------------        
        [JetBrains.Annotations.CanBeNull]
        public override object ProvideValue(IServiceProvider serviceProvider) => LocalizationResolver.Resolve(this.Resource);
    }
}
