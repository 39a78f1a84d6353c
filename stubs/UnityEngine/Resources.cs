// Stand-in for UnityEngine.Resources: Load(path) reads the asset from the file
// Resources/<path>.json and returns null when there is no such file. The folder Resources is the
// one next to the built game assembly (AppContext.BaseDirectory), or else the first one found
// walking up from the current directory. One asset a file, in this plain form:
//
//   {
//     "type": "LocalizationManager",
//     "fields": { "currentLanguageIndex": 0, "localizationData": ["Localization/English"] }
//   }
//
// "type": the asset's class (a UnityEngine.Object, not a GameObject or component), by full or
// plain name, looked up in all loaded assemblies. "fields": its serialized fields under
// JsonUtility's rules (public or [SerializeField]; numbers, strings, enums as numbers or names,
// arrays and lists, [Serializable] classes and Unity structs as objects); a field, or an array or
// list element, holding another asset is that asset's path under Resources/ as a string (or null),
// loaded through Resources.Load. Fields not given keep the class's defaults, except that, as in an
// asset Unity loads, no string, array, list or [Serializable] class field is left null. The
// stand-in's own asset types (e.g. Texture) keep their state in properties: a public settable
// property of theirs may be given by name too. The asset is named after its file. A
// ScriptableObject gets Awake and OnEnable once its fields are set. As in Unity, an asset is loaded
// once: loading the same path again gives the same object, until Engine.Reset().
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static Resources()
        {
            Engine.onReset += () =>
            {
                // the assets of the last run are gone, as when the game starts again
                foreach (Object asset in loaded.Values)
                {
                    if (asset != null)
                    {
                        asset.isDestroyed = true;
                    }
                }
                loaded.Clear();
            };
        }

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object cached) && cached != null)
            {
                return cached;
            }
            string root = FindRoot();
            string file = root == null ? null : Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar) + ".json");
            if (file == null || !File.Exists(file))
            {
                return null;
            }
            using (JsonDocument document = UnitySerializer.Parse(File.ReadAllText(file)))
            {
                JsonElement rootElement = document.RootElement;
                if (rootElement.ValueKind != JsonValueKind.Object || !rootElement.TryGetProperty("type", out JsonElement typeName)
                    || typeName.ValueKind != JsonValueKind.String)
                {
                    Debug.LogError("Resources: " + file + " names no type.");
                    return null;
                }
                Type type = FindType(typeName.GetString());
                if (type == null || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract
                    || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogError("Resources: " + file + ": no asset type named " + typeName.GetString() + ".");
                    return null;
                }
                Object asset = (Object)UnitySerializer.CreateInstance(type);
                asset.name = Path.GetFileName(path);
                loaded[path] = asset;
                if (rootElement.TryGetProperty("fields", out JsonElement fields) && fields.ValueKind == JsonValueKind.Object)
                {
                    UnitySerializer.ReadFields(fields, asset, LoadReferenced);
                    SetProperties(fields, asset);
                }
                UnitySerializer.FillNulls(asset, 0);
                if (asset is ScriptableObject)
                {
                    Engine.SendMessage(asset, "Awake");
                    Engine.SendMessage(asset, "OnEnable");
                }
                return asset;
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        // The asset loaded here with this instance id, if any (JsonUtility reads references by id).
        internal static Object FindLoaded(int instanceId)
        {
            foreach (Object asset in loaded.Values)
            {
                if (asset != null && asset.GetInstanceID() == instanceId)
                {
                    return asset;
                }
            }
            return null;
        }

        private static Object LoadReferenced(JsonElement element, Type type)
        {
            if (element.ValueKind != JsonValueKind.String)
            {
                return null;
            }
            Object asset = Load(element.GetString());
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        private static void SetProperties(JsonElement fields, Object asset)
        {
            Type type = asset.GetType();
            if (type.Assembly != typeof(Object).Assembly)
            {
                return;
            }
            foreach (JsonProperty entry in fields.EnumerateObject())
            {
                PropertyInfo property = type.GetProperty(entry.Name, BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0
                    && UnitySerializer.IsSerializable(property.PropertyType))
                {
                    object current = property.CanRead ? property.GetValue(asset) : null;
                    property.SetValue(asset, UnitySerializer.ReadValue(entry.Value, property.PropertyType, current, LoadReferenced));
                }
            }
        }

        private static string FindRoot()
        {
            string next = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(next))
            {
                return next;
            }
            for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        private static Type FindType(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                Type type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && type.Name == name)
                    {
                        return type;
                    }
                }
            }
            return null;
        }
    }
}
