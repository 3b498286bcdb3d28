/*
 * Reads the game's own localization through reflection, so the mod needs no compile-time reference
 * to it. ResolveType finds a type named Localization in the loaded assemblies and caches it.
 * Instance fetches that type's singleton, and SelectedLanguage and Localize use these two helpers.
 * Every exception is swallowed, and the result falls back to "English" or to the key itself.
 */
using System;
using System.Reflection;

namespace ContainerCustomizer
{
    internal static class GameLocalization
    {
        private const BindingFlags AnyStatic = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
        private const BindingFlags AnyMethod = BindingFlags.Public | BindingFlags.NonPublic |
                                               BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Stays null until a scan finds the type, so while the type is absent every call rescans
        /// all loaded assemblies.
        /// </summary>
        private static Type _type;

        private static Type ResolveType()
        {
            if (_type != null) return _type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType("Localization", false);
                if (type == null) continue;
                _type = type;
                break;
            }

            return _type;
        }

        /// <summary>
        /// Checks a static field named instance first and only then a static property, returning
        /// null if neither exists. Invoking an instance method on that null throws, and the
        /// callers' catch blocks absorb it.
        /// </summary>
        private static object Instance(Type type)
        {
            FieldInfo field = type.GetField("instance", AnyStatic);
            if (field != null) return field.GetValue(null);
            PropertyInfo property = type.GetProperty("instance", AnyStatic);
            return property == null ? null : property.GetValue(null, null);
        }

        internal static string SelectedLanguage()
        {
            try
            {
                Type type = ResolveType();
                if (type == null) return "English";
                MethodInfo method = type.GetMethod("GetSelectedLanguage", AnyMethod, null, new Type[0], null);
                object value = method == null ? null : method.Invoke(method.IsStatic ? null : Instance(type), null);
                // Falls back to the instance field m_language when GetSelectedLanguage is missing
                // or returned null.
                if (value == null)
                {
                    FieldInfo field = type.GetField("m_language", BindingFlags.Public | BindingFlags.NonPublic |
                                                                 BindingFlags.Instance);
                    if (field != null) value = field.GetValue(Instance(type));
                }

                return value == null ? "English" : value.ToString();
            }
            catch
            {
                return "English";
            }
        }

        internal static string Localize(string key)
        {
            if (string.IsNullOrEmpty(key)) return "";
            try
            {
                Type type = ResolveType();
                if (type == null) return key;
                MethodInfo method = type.GetMethod("Localize", AnyMethod, null, new[] { typeof(string) }, null);
                if (method == null) return key;
                // A non-string result counts as no translation, so the key is returned unchanged.
                return method.Invoke(method.IsStatic ? null : Instance(type), new object[] { key }) as string ?? key;
            }
            catch
            {
                return key;
            }
        }
    }
}
