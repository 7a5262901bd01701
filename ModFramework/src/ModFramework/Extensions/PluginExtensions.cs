/*
 * Copies a plugin's saved configuration onto an existing config object, one property at a time.
 * Properties marked NonSerialized or TomlNonSerialized are left alone, and a failed or null load
 * changes nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using Tomlet.Attributes;
using ModFramework.PluginSystem;

namespace ModFramework.Extensions
{
    public static class PluginExtensions
    {
        private static readonly Type _nonSerializedType = typeof(NonSerializedAttribute);
        private static readonly Type _tomlNonSerializedType = typeof(TomlNonSerializedAttribute);

        private static bool IsPropertySerialized(PropertyInfo prop)
        {
            if (prop.IsDefined(_nonSerializedType))
                return false;

            if (prop.IsDefined(_tomlNonSerializedType))
                return false;

            return true;
        }

        public static void LoadAndApplyPluginConfig<T>(this IToolkitPlugin plugin, T configData)
        {
            if (!plugin.LoadConfig(out T loadedConfig) || loadedConfig == null)
                return;

            // Properties come from configData's runtime type, which may be more derived than T.
            var properties = configData
                .GetType()
                .GetRuntimeProperties()
                .Where(IsPropertySerialized)
                .ToList();
            foreach (PropertyInfo prop in properties)
            {
                // A null value leaves configData's current value in place; value-type properties
                // are boxed and so are always copied.
                object val = prop.GetValue(loadedConfig);
                if (val != null)
                {
                    prop.SetValue(configData, val);
                }
            }
        }
    }
}
