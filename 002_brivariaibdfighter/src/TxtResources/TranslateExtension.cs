/*
 * XAML markup extension that looks up a resource key and returns the localized text for the
 * current UI culture.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter.TxtResources
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no key set, it returns null without doing a lookup.
            if (Text == null)
            {
                return null;
            }

            return TxtResource.ResourceManager.GetString(Text, CultureInfo.CurrentUICulture);
        }
    }

}
