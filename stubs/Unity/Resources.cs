// Stand-in for Unity's serialization (Resources: assets and prefabs read from Assets/Resources/<path>.json): only what the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), Object> placeholders = new Dictionary<(Type, string), Object>();

        /// <summary>The Assets folder, which the game's build puts beside the output.</summary>
        internal static string AssetsRoot => Path.Combine(AppContext.BaseDirectory, "Assets");

        internal static void ClearCache()
        {
            lock (gate) { cache.Clear(); placeholders.Clear(); }
        }

        public static T Load<T>(string path) where T : Object => Resolve(path, typeof(T)) as T;

        /// <summary>The asset at a Resources path as the given type; with no file, a placeholder for art types.</summary>
        internal static Object Resolve(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var o = LoadAsset(path, type);
            if (o is null && IsArt(type)) return Placeholder(type, path);
            if (o is null) Serializer.Warn($"no asset Assets/Resources/{path}.json for a {type.Name}");
            return Fit(o, type);
        }

        /// <summary>The object as the type asked for: itself, or the component of a prefab or object.</summary>
        internal static Object Fit(Object o, Type type) =>
            type.IsInstanceOfType(o) ? o : o is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;

        static Object LoadAsset(string path, Type type)
        {
            lock (gate)
            {
                if (cache.TryGetValue(path, out var o)) return o;
                var file = Path.Combine(AssetsRoot, "Resources", path + ".json");
                if (!File.Exists(file)) return null;
                var name = Path.GetFileName(path);
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(file), Serializer.JsonOptions);
                    var j = doc.RootElement;
                    // An asset names its type; a prefab is a GameObject tree.
                    if (!j.TryGetProperty("$type", out var tn)) return Serializer.LoadPrefab(j, name, file, go => Register(path, go));
                    var typeName = tn.GetString();
                    var t = Serializer.FindType(typeName, typeof(Object));
                    if (t == null || t.IsAbstract || typeof(Component).IsAssignableFrom(t)) { Serializer.Warn($"{file}: unknown asset type \"{typeName}\""); return null; }
                    if (!((typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : Serializer.New(t)) is Object asset)) return null;
                    asset.name = name;
                    Register(path, asset);
                    Serializer.Fill(asset, j, new Serializer.Ctx { File = file });
                    return asset;
                }
                catch (JsonException ex) { Debug.LogError($"[Serializer] {file}: {ex.Message}"); return null; }
            }
        }

        static void Register(string path, Object o) { cache[path] = o; }

        // Art the data names but does not ship (sprites, materials, meshes, clips, fonts, TMP sprite assets...).
        static bool IsArt(Type t) => typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && !typeof(GameObject).IsAssignableFrom(t)
            && !typeof(Component).IsAssignableFrom(t) && (!typeof(ScriptableObject).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly);

        static Object Placeholder(Type type, string key)
        {
            lock (gate)
            {
                if (placeholders.TryGetValue((type, key), out var o)) return o;
                if (!(Serializer.New(type) is Object p)) return null;
                p.name = Path.GetFileName(key);
                placeholders[(type, key)] = p;
                return p;
            }
        }
    }
}
