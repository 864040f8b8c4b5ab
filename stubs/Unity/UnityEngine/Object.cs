// Stand-in for UnityEngine.Object (identity, the "destroyed equals null" comparison, Destroy,
// Instantiate as a deep copy with reference remapping, DontDestroyOnLoad, FindObjectsOfType) and
// UnityEngine.ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_InstanceID = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";
        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool ax = IsAlive(x), ay = IsAlive(y);
            if (!ax || !ay) return !ax && !ay;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => IsAlive(exists);

        // ---- Destroy ----
        /// <summary>Destroys at the end of the current frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t) => PlayerLoopRunner.ScheduleDestroy(obj, t);
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void DestroyImmediate(Object obj) => PlayerLoopRunner.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // For a child object this stub moves its whole root into the DontDestroyOnLoad scene,
            // whereas Unity only warns that DontDestroyOnLoad works on root GameObjects and keeps
            // nothing.
            var root = go.transform.root.gameObject;
            SceneData.MoveRoot(root, SceneData.DontDestroyOnLoadScene);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjects(typeof(T), includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindObjects(type, false).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => FindObjects(type, false).ToArray();

        /// <summary>Objects of the type in loaded scenes (and DontDestroyOnLoad), hierarchy order.</summary>
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var scene in SceneData.Loaded.ToList())
                foreach (var root in scene.roots.ToList())
                    foreach (var go in root.transform.SelfAndDescendants().Select(t => t.gameObject))
                    {
                        if (!includeInactive && !go.activeInHierarchy) continue;
                        // When the type asked for is GameObject or one of its bases, such as
                        // Object, this stub yields only each GameObject and skips its components,
                        // unlike Unity, whose search by Object also returns the components.
                        if (type.IsAssignableFrom(typeof(GameObject))) { yield return go; continue; }
                        foreach (var c in go.m_Components.ToList())
                            if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
                    }
        }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
        /// <summary>Without a parent the copy keeps the original's world position and rotation.</summary>
        public static Object Instantiate(Object original) => Clone(original, null, true, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // This stub copies an object that is neither a GameObject nor a Component by a
                // shallow field copy. Arrays, lists and serializable class instances stay shared
                // with the original, and non-serialized fields are copied too. Unity instead
                // copies only the serialized fields through its serializer, by value.
                var copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = ++s_NextId;
                copy.name = original.name + "(Clone)";
                copy.OnCloned(original);
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneHierarchy(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            var t = root.transform;
            var srcT = srcGo.transform;
            Vector3 wp = srcT.position; Quaternion wr = srcT.rotation;
            if (parent != null) t.SetParentInternal(parent); else SceneData.AddRoot(root, SceneData.Target);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (worldStays) { t.position = wp; t.rotation = wr; }
            PlayerLoopRunner.Refresh(root);
            return map[original];
        }

        internal virtual void OnCloned(Object original) { }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, src.activeSelf) { tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (var c in src.m_Components)
                if (!(c is Transform) && !c.m_Destroyed) map[c] = go.AddComponentRaw(c.GetType());
            foreach (var child in src.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParentInternal(go.transform);
            return go;
        }

        /// <summary>Copies the serialized fields as Unity's serializer does: object references are remapped
        /// into the copy, serializable classes, arrays and lists are copied by value (to Unity's depth limit of 10);
        /// an ISerializationCallbackReceiver gets OnBeforeSerialize on the source and OnAfterDeserialize on the copy.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields.Of(src.GetType()))
                if (!(src is Transform) || f.DeclaringType != typeof(Transform) && f.DeclaringType != typeof(RectTransform))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 10) return null;
            if (v is UnityEventBase ev) return ev.CloneFor(map);
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (v is IList list)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in list) r.Add(CopyValue(x, map, depth + 1));
                return r;
            }
            var copy = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.Init();
            return so;
        }
        internal void Init()
        {
            PlayerLoopRunner.SendMessage(this, "Awake");
            PlayerLoopRunner.SendMessage(this, "OnEnable");
        }
    }
}
