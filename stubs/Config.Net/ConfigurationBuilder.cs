// Stand-in for Config.Net and Config.Net.Yaml, which are not served here: builds an implementation
// of a settings interface whose properties, nested interfaces included, are read from YAML files.
// YamlDotNet does the parsing; a key is the path of property names, and the store added first wins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using YamlDotNet.RepresentationModel;

namespace Config.Net
{
    public class ConfigurationBuilder<T> where T : class
    {
        private readonly List<Dictionary<string, string>> _stores = new List<Dictionary<string, string>>();

        public ConfigurationBuilder<T> UseYamlFile(string path)
        {
            var values = new Dictionary<string, string>();
            var yaml = new YamlStream();
            using (var reader = File.OpenText(path))
            {
                yaml.Load(reader);
            }

            if (yaml.Documents.Count > 0)
            {
                Flatten(yaml.Documents[0].RootNode, "", values);
            }

            _stores.Add(values);
            return this;
        }

        public T Build() => (T)SettingsProxy.Create(typeof(T), "", _stores);

        private static void Flatten(YamlNode node, string path, Dictionary<string, string> values)
        {
            switch (node)
            {
                case YamlMappingNode mapping:
                    foreach (var entry in mapping.Children)
                    {
                        var key = ((YamlScalarNode)entry.Key).Value;
                        Flatten(entry.Value, path.Length == 0 ? key : path + "." + key, values);
                    }
                    break;
                case YamlScalarNode scalar:
                    values[path] = scalar.Value;
                    break;
            }
        }
    }

    public class SettingsProxy : DispatchProxy
    {
        private string _path;
        private List<Dictionary<string, string>> _stores;

        internal static object Create(Type settingsType, string path, List<Dictionary<string, string>> stores)
        {
            var proxy = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create))
                .MakeGenericMethod(settingsType, typeof(SettingsProxy))
                .Invoke(null, null);
            ((SettingsProxy)proxy)._path = path;
            ((SettingsProxy)proxy)._stores = stores;
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var key = _path + targetMethod.Name.Substring("get_".Length);
            var type = targetMethod.ReturnType;
            if (type.IsInterface)
            {
                return Create(type, key + ".", _stores);
            }

            foreach (var store in _stores)
            {
                if (store.TryGetValue(key, out var value))
                {
                    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
            }

            // A key that no store holds gives the type's default here. Option attributes, whose
            // DefaultValue and Alias Config.Net honours, are not read.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
