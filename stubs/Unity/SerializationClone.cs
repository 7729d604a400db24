// Stand-in for Unity's serialization (Instantiate's copy of objects, prefabs and assets): only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static partial class Serializer
    {
        /// <summary>Unity's Instantiate copy, dormant: a GameObject hierarchy (references inside it point into the
        /// copy), the matching component of a copied hierarchy, or a ScriptableObject/other Object.</summary>
        internal static Object Clone(Object original)
        {
            if (original is null) return null;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            switch (original)
            {
                case GameObject g: return CloneTree(g, map, seen);
                case Component comp:
                    if (comp.gameObject is null) return null;
                    CloneTree(comp.gameObject, map, seen);
                    return map.TryGetValue(comp, out var m) ? m : null;
                default:
                    if (!(New(original.GetType()) is Object o)) return null;
                    o.name = original.name;
                    map[original] = o;
                    CopyFields(original, o, map, seen, 0);
                    return o;
            }
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            var pairs = new List<(GameObject s, GameObject d)>();
            var root = CopyObjects(src, null, map, pairs);
            foreach (var (s, d) in pairs)
            {
                Transform st = s.transform, dt = d.transform;
                dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                if (st is RectTransform sr && dt is RectTransform dr)
                {
                    dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot;
                    dr.sizeDelta = sr.sizeDelta; dr.anchoredPosition = sr.anchoredPosition;
                }
                d.tag = s.tag;
                foreach (var sc in s.GetComponents<Component>())
                {
                    if (sc is Transform || !map.TryGetValue(sc, out var dc)) continue;
                    CopyFields(sc, dc, map, seen, 0);
                    // A Behaviour's enabled state is not a field; the other components' is, and is copied with them.
                    if (sc is Behaviour sb) ((Behaviour)dc).enabled = sb.enabled;
                }
            }
            foreach (var (s, d) in pairs) d.SetActive(s.activeSelf);
            return root;
        }

        static GameObject CopyObjects(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
        {
            var d = GameObject.CreateDormant(s.name);
            if (s.transform is RectTransform) d.MakeRectTransform();
            map[s] = d; map[s.transform] = d.transform;
            pairs.Add((s, d));
            if (parent != null) d.transform.SetParent(parent, false);
            foreach (var c in s.GetComponents<Component>())
                if (!(c is Transform)) map[c] = d.AddComponentDormant(c.GetType());
            for (int i = 0; i < s.transform.childCount; i++) CopyObjects(s.transform.GetChild(i).gameObject, d.transform, map, pairs);
            return d;
        }

        static void CopyFields(object s, object d, Dictionary<Object, Object> map, Dictionary<object, object> seen, int depth)
        {
            foreach (var f in CopiedFields(s.GetType()))
            {
                var v = CopyValue(f.GetValue(s), map, seen, depth);
                if (v != Skip) f.SetValue(d, v);
            }
        }

        /// <summary>A deep copy of a field value; Object references kept unless mapped into the copy; Skip for what
        /// is not copied (delegates, framework classes other than lists).</summary>
        static object CopyValue(object v, Dictionary<Object, Object> map, Dictionary<object, object> seen, int depth)
        {
            // A null stays null in the copy; Unity's serializer cannot hold null for a
            // [Serializable] class field, so Instantiate gives such a field a default instance
            // instead.
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate || depth > 10) return Skip;
            // Unity's serializer writes plain class instances inline, so two fields holding one
            // instance get separate copies there; here seen keeps them shared in the copy, and a
            // cycle ends at the copy already made.
            if (!t.IsValueType && seen.TryGetValue(v, out var done)) return done;
            if (t.IsArray)
            {
                var a = (Array)v;
                if (a.Rank != 1) return Skip;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                seen[v] = r;
                for (int i = 0; i < a.Length; i++)
                {
                    var x = CopyValue(a.GetValue(i), map, seen, depth + 1);
                    if (x == Skip) return Skip;
                    r.SetValue(x, i);
                }
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                seen[v] = r;
                foreach (var x in (IList)v)
                {
                    var y = CopyValue(x, map, seen, depth + 1);
                    if (y == Skip) return Skip;
                    r.Add(y);
                }
                return r;
            }
            if (IsFramework(t)) return t.IsValueType ? v : Skip;
            if (t.IsValueType && t.Assembly == EngineAsm && CopiedFields(t).All(f => f.FieldType.IsValueType)) return v;
            var copy = New(t);
            if (copy == null) return Skip;
            if (!t.IsValueType) seen[v] = copy;
            CopyFields(v, copy, map, seen, depth + 1);
            return copy;
        }
    }
}
