// Stand-in for Unity's serialization (field rules, asset/prefab/scene files): only what the game calls.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.Localization;

namespace UnityEngine
{
    internal static partial class Serializer
    {
        /// <summary>Returned by a read that leaves the field as it is.</summary>
        internal static readonly object Skip = new object();
        internal static readonly JsonDocumentOptions JsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAsm = typeof(Object).Assembly;
        static readonly HashSet<Type> CoreBases = new HashSet<Type> { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(GameObject), typeof(Transform), typeof(RectTransform) };
        static readonly ConcurrentDictionary<Type, FieldInfo[]> serialized = new ConcurrentDictionary<Type, FieldInfo[]>(), copied = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, bool> serializable = new ConcurrentDictionary<Type, bool>();
        static readonly ConcurrentDictionary<(Type, string), Member> members = new ConcurrentDictionary<(Type, string), Member>();
        static readonly ConcurrentDictionary<(string, Type), Type> types = new ConcurrentDictionary<(string, Type), Type>();

        /// <summary>Unity's rules: public or [SerializeField] instance fields of serializable types, base classes first.</summary>
        internal static FieldInfo[] SerializedFields(Type t) => serialized.GetOrAdd(t, x => Collect(x, false));

        /// <summary>What Instantiate copies: Unity's rules for the game's classes; for the stand-in's own classes every
        /// instance field except [NonSerialized] ones and delegates.</summary>
        internal static FieldInfo[] CopiedFields(Type t) => copied.GetOrAdd(t, x => Collect(x, true));

        static FieldInfo[] Collect(Type t, bool engineAll)
        {
            var chain = new List<Type>();
            for (var b = t; b != null && !CoreBases.Contains(b); b = b.BaseType) chain.Insert(0, b);
            var r = new List<FieldInfo>();
            foreach (var b in chain)
                foreach (var f in b.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                    if (engineAll && b.Assembly == EngineAsm ? !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        : !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                        r.Add(f);
                }
            return r.ToArray();
        }

        internal static bool IsSerializable(Type t) => serializable.GetOrAdd(t, x =>
            x.IsArray ? x.GetArrayRank() == 1 && IsElement(x.GetElementType()) : IsList(x) ? IsElement(x.GetGenericArguments()[0]) : IsElement(x));

        static bool IsElement(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && !IsFramework(t) && !typeof(Delegate).IsAssignableFrom(t)
               && (t.IsValueType && t.Assembly == EngineAsm || t.IsDefined(typeof(SerializableAttribute), false));

        static bool IsFramework(Type t) { var n = t.Assembly.GetName().Name; return t.Assembly == typeof(object).Assembly || n.StartsWith("System") || n == "netstandard" || n == "mscorlib"; }
        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>A new instance as Unity's deserializer makes it: the parameterless constructor when there is one (no messages).</summary>
        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.IsAbstract || t.IsInterface || t == typeof(string)) return null;
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : typeof(Object).IsAssignableFrom(t) ? null : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void Warn(string message) => Debug.LogWarning("[Serializer] " + message);

        /// <summary>A type by simple or full name, among the loaded assemblies (the game's first).</summary>
        internal static Type FindType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (types.TryGetValue((name, baseType), out var t)) return t;
            t = SearchType(name, baseType);
            if (t == null) { try { Assembly.Load("Game"); } catch (Exception) { } t = SearchType(name, baseType); }
            if (t != null) types[(name, baseType)] = t;
            return t;
        }

        static Type SearchType(string name, Type baseType)
        {
            Type best = null;
            var engineName = EngineAsm.GetName().Name;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != EngineAsm && !a.GetReferencedAssemblies().Any(r => r.Name == engineName)) continue;
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                foreach (var t in all)
                    if ((t.Name == name || t.FullName == name) && !t.IsAbstract && baseType.IsAssignableFrom(t) && (best == null || best.Assembly == EngineAsm))
                        best = t;
            }
            return best;
        }

        /// <summary>A field (or, on the stand-in's own types, a settable property) a data file may set.</summary>
        internal sealed class Member
        {
            public Type Type; public FieldInfo F; public PropertyInfo P;
            public object Get(object o) => F != null ? F.GetValue(o) : P.GetGetMethod(true) != null ? P.GetValue(o) : null;
            public void Set(object o, object v) { if (F != null) F.SetValue(o, v); else P.SetValue(o, v); }
        }

        internal static Member FindMember(Type type, string key) => members.GetOrAdd((type, key), k =>
        {
            var (t, n) = k;
            var fields = CopiedFields(t);
            var f = fields.LastOrDefault(x => x.Name == n);
            if (f != null) return new Member { Type = f.FieldType, F = f };
            var p = t.Assembly != EngineAsm ? null : t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == n && x.GetIndexParameters().Length == 0 && x.GetSetMethod(true) != null);
            return p == null ? null : new Member { Type = p.PropertyType, P = p };
        });

        /// <summary>Per-file state: the objects and components named by "$id".</summary>
        internal sealed class Ctx
        {
            public readonly Dictionary<string, Object> Ids = new Dictionary<string, Object>();
            public string File;
        }

        /// <summary>Sets the fields named in a JSON object; absent ones keep their value.</summary>
        internal static void Fill(object o, JsonElement e, Ctx c, string skip = null)
        {
            if (o == null || e.ValueKind != JsonValueKind.Object) return;
            var t = o.GetType();
            foreach (var p in e.EnumerateObject())
            {
                if (p.Name.StartsWith("$") || p.Name == skip) continue;
                var m = FindMember(t, p.Name);
                // Unity drops file values for fields a class no longer has without a message; here
                // each such name is reported with the file it came from.
                if (m == null) { if (c != null) Warn($"{t.Name} has no serialized field \"{p.Name}\" ({c.File})"); continue; }
                var v = Read(p.Value, m.Type, m.Get(o), c);
                if (v != Skip) m.Set(o, v);
            }
            if (c != null) FillNulls(o, 0);
        }

        /// <summary>As Unity's asset loading: a serialized [Serializable] class, array or list field is never null
        /// (absent from the file: a default instance or an empty collection), down to Unity's depth limit.</summary>
        static void FillNulls(object o, int depth)
        {
            var t = o.GetType();
            if (depth > 10 || t.Assembly == EngineAsm) return;
            foreach (var f in SerializedFields(t))
            {
                var ft = f.FieldType;
                if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || typeof(UnityEventBase).IsAssignableFrom(ft)) continue;
                var v = f.GetValue(o);
                if (v == null)
                {
                    v = ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : New(ft);
                    if (v == null) continue;
                    f.SetValue(o, v);
                }
                if (!ft.IsArray && !IsList(ft)) FillNulls(v, depth + 1);
            }
        }

        /// <summary>A JSON value as a value of type t, in the one shape the data files and the game's saves give it:
        /// vectors and colours as arrays, a rotation as Euler angles, a LocalizedString as "Table/Entry".</summary>
        internal static object Read(JsonElement e, Type t, object cur, Ctx c)
        {
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            // Enums are read by member name, with case ignored; Unity's asset files store the
            // underlying integer instead.
            if (t.IsEnum) return Enum.Parse(t, e.GetString(), true);
            if (t.IsPrimitive) return System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2)) return new Vector2(F(e, 0), F(e, 1));
            if (t == typeof(Vector3)) return new Vector3(F(e, 0), F(e, 1), F(e, 2));
            if (t == typeof(Quaternion)) return Quaternion.Euler(F(e, 0), F(e, 1), F(e, 2));
            if (t == typeof(Color)) return new Color(F(e, 0), F(e, 1), F(e, 2), F(e, 3));
            if (t == typeof(LocalizedString))
            {
                var s = e.GetString();
                int slash = s.IndexOf('/');
                return new LocalizedString(s.Substring(0, slash), s.Substring(slash + 1));
            }
            if (typeof(Object).IsAssignableFrom(t)) return ReadRef(e, t, c);
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return ReadEvent(e, t, cur, c);
            if (t.IsArray || IsList(t))
            {
                var et = ElementType(t);
                var items = e.EnumerateArray().Select(x => Read(x, et, null, c)).ToList();
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var v in items) list.Add(v);
                return list;
            }
            var o = cur ?? New(t);
            Fill(o, e, c);
            return o ?? Skip;
        }

        static float F(JsonElement e, int i) => (float)e[i].GetDouble();

        static string Str(JsonElement e, string name) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        /// <summary>An Object reference: "#id" in this file, an asset path or art name, or {"name":..,<fields>} for a
        /// placeholder with state (AudioClip length). JsonUtility's {"instanceID":n} reads as null.</summary>
        static object ReadRef(JsonElement e, Type t, Ctx c)
        {
            if (e.ValueKind == JsonValueKind.Object)
            {
                var p = Resources.Resolve(Str(e, "name"), t);
                Fill(p, e, c, "name");
                return p;
            }
            var s = e.GetString();
            if (s[0] != '#') return Resources.Resolve(s, t);
            if (c.Ids.TryGetValue(s.Substring(1), out var o)) return Resources.Fit(o, t);
            Warn($"no \"$id\":\"{s.Substring(1)}\" for a {t.Name} in {c.File}");
            return null;
        }

        /// <summary>Persistent calls: [{"target":"#id","method":"M","arg":value}], replacing those already there.</summary>
        static object ReadEvent(JsonElement e, Type t, object cur, Ctx c)
        {
            var ev = (UnityEventBase)(cur ?? New(t));
            ev.persistentCalls.Clear();
            foreach (var call in e.EnumerateArray())
            {
                var target = ReadRef(call.GetProperty("target"), typeof(Object), c) as Object;
                var method = Str(call, "method");
                bool has = call.TryGetProperty("arg", out var aj);
                object arg = has && target != null ? Read(aj, ParameterType(target, method), null, c) : null;
                if (target == null) Warn($"persistent call \"{method}\" has no target ({c.File})");
                ev.persistentCalls.Add(new UnityEventBase.PersistentCall { target = target, method = method, arg = arg, hasArg = has });
            }
            return ev;
        }

        static Type ParameterType(Object target, string method)
        {
            var candidates = target is GameObject g ? new object[] { g }.Concat(g.GetComponents<Component>()) : new object[] { target };
            foreach (var o in candidates)
            {
                var m = o.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 1);
                if (m != null) return m.GetParameters()[0].ParameterType;
            }
            return null;
        }

        // ---- prefabs and scene layouts ----

        static readonly HashSet<string> ObjectKeys = new HashSet<string> { "name", "$id", "$prefab", "active", "tag", "pos", "rot", "scale", "rect", "components", "children" };

        sealed class Node
        {
            public JsonElement J; public GameObject Go; public bool Instance;
            public readonly List<(Component comp, JsonElement j)> Comps = new List<(Component, JsonElement)>();
            public readonly List<Node> Kids = new List<Node>();
        }

        /// <summary>The dormant roots of the scene layout at that path (the core finds it in Assets/Scenes).</summary>
        internal static List<GameObject> LoadLayout(string path)
        {
            var roots = new List<GameObject>();
            try
            {
                // Layouts are JSON here, read with trailing commas and comments allowed; Unity's
                // own scene and prefab files are YAML.
                using var doc = JsonDocument.Parse(File.ReadAllText(path), JsonOptions);
                var c = new Ctx { File = path };
                var nodes = doc.RootElement.GetProperty("objects").EnumerateArray().Where(j => j.ValueKind == JsonValueKind.Object).Select(j => Build(j, null, c)).ToList();
                foreach (var n in nodes) Apply(n, c);
                roots.AddRange(nodes.Select(n => n.Go));
            }
            catch (JsonException ex) { Debug.LogError($"[Serializer] {path}: {ex.Message}"); }
            return roots;
        }

        /// <summary>A dormant GameObject read from a prefab file (the caller registers it before its fields are read).</summary>
        internal static GameObject LoadPrefab(JsonElement j, string name, string file, Action<GameObject> register)
        {
            var c = new Ctx { File = file };
            var n = Build(j, null, c);
            n.Go.name = name; // as Unity: a prefab asset is named by its file
            register(n.Go);
            Apply(n, c);
            return n.Go;
        }

        /// <summary>First pass: the objects and components, their ids, no field values yet.</summary>
        static Node Build(JsonElement j, Transform parent, Ctx c)
        {
            var n = new Node { J = j };
            foreach (var p in j.EnumerateObject())
                if (!ObjectKeys.Contains(p.Name)) Warn($"unknown GameObject key \"{p.Name}\" ({c.File})");
            var prefabPath = Str(j, "$prefab");
            if (prefabPath != null)
            {
                var prefab = Resources.Resolve(prefabPath, typeof(GameObject)) as GameObject;
                if (prefab == null) Warn($"no prefab \"{prefabPath}\" ({c.File})");
                n.Go = prefab != null ? (GameObject)Clone(prefab) : GameObject.CreateDormant(Path.GetFileName(prefabPath));
                n.Instance = true;
            }
            else n.Go = GameObject.CreateDormant(Str(j, "name") ?? "GameObject");
            var go = n.Go;
            if (j.TryGetProperty("rect", out _)) go.MakeRectTransform();
            if (parent != null) go.transform.SetParent(parent, false);
            if (Str(j, "$id") is string id) c.Ids[id] = go;
            var claimed = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            if (j.TryGetProperty("components", out var comps) && comps.ValueKind == JsonValueKind.Array)
                foreach (var cj in comps.EnumerateArray().Where(x => x.ValueKind == JsonValueKind.Object))
                {
                    var typeName = Str(cj, "$type");
                    // Unity binds a component to its script through the script asset's identifier;
                    // here the class is found by simple or full name, and a class outside the
                    // engine assembly wins over an engine class of the same name.
                    var type = FindType(typeName, typeof(Component));
                    if (type == null) { Warn($"unknown component type \"{typeName}\" ({c.File})"); continue; }
                    Component comp = typeof(Transform).IsAssignableFrom(type) ? (type == typeof(RectTransform) ? go.MakeRectTransform() : go.transform)
                        : n.Instance ? go.GetComponents<Component>().FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) : null;
                    comp ??= go.AddComponentDormant(type);
                    claimed.Add(comp);
                    if (Str(cj, "$id") is string cid) c.Ids[cid] = comp;
                    n.Comps.Add((comp, cj));
                }
            if (j.TryGetProperty("children", out var kids) && kids.ValueKind == JsonValueKind.Array)
                foreach (var kj in kids.EnumerateArray()) if (kj.ValueKind == JsonValueKind.Object) n.Kids.Add(Build(kj, go.transform, c));
            return n;
        }

        /// <summary>Second pass: object state, transform and component fields ("#id" references all exist now).</summary>
        static void Apply(Node n, Ctx c)
        {
            var j = n.J; var go = n.Go; var tr = go.transform;
            if (n.Instance && Str(j, "name") is string name) go.name = name;
            if (Str(j, "tag") is string tag) go.tag = tag;
            if (j.TryGetProperty("pos", out var pos)) tr.localPosition = (Vector3)Read(pos, typeof(Vector3), null, c);
            if (j.TryGetProperty("rot", out var rot)) tr.localRotation = (Quaternion)Read(rot, typeof(Quaternion), null, c);
            if (j.TryGetProperty("scale", out var scale)) tr.localScale = (Vector3)Read(scale, typeof(Vector3), null, c);
            if (j.TryGetProperty("rect", out var rect) && tr is RectTransform rt && rect.ValueKind == JsonValueKind.Object)
            {
                Vector2 V(string key, Vector2 def) => rect.TryGetProperty(key, out var v) ? (Vector2)Read(v, typeof(Vector2), null, c) : def;
                rt.anchorMin = V("anchorMin", rt.anchorMin); rt.anchorMax = V("anchorMax", rt.anchorMax);
                rt.pivot = V("pivot", rt.pivot); rt.sizeDelta = V("size", rt.sizeDelta); rt.anchoredPosition = V("anchored", rt.anchoredPosition);
            }
            foreach (var (comp, cj) in n.Comps)
            {
                if (cj.TryGetProperty("enabled", out var en)) ((Behaviour)comp).enabled = en.GetBoolean();
                Fill(comp, cj, c, "enabled");
            }
            foreach (var k in n.Kids) Apply(k, c);
            if (j.TryGetProperty("active", out var act) && (act.ValueKind == JsonValueKind.True || act.ValueKind == JsonValueKind.False))
                go.SetActive(act.ValueKind == JsonValueKind.True);
        }
    }
}
