/*
 * Looks up interface text by prefixing each key with "ui." before passing it to Translations.
 */
namespace ContainerCustomizer
{
    internal static class Strings
    {
        internal static string Get(string key)
        {
            return Translations.Get("ui." + key);
        }
    }
}
