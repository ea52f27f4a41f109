// Stand-in for UnityEngine.Object: names, destroyed-is-null comparison, Destroy at the end of the
// frame, Instantiate with the serialized fields copied, and scene queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
    }

    public enum FindObjectsInactive
    {
        Exclude,
        Include,
    }

    public class Object
    {
        static int nextInstanceId = 1;

        [NonSerialized] internal int instanceId = nextInstanceId++;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value ?? "";
        }

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// Only the short type name is used here, so a GameObject prints as "Cube (GameObject)",
        /// unlike Unity, which prints the full type name, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        /// <summary>
        /// A child object or a component on a child gets its root marked here, unlike Unity, which
        /// only accepts root GameObjects or components on them and just logs a warning otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
            => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
            => Engine.FindAll<T>(findObjectsInactive == FindObjectsInactive.Include).ToArray();

        public static T Instantiate<T>(T original) where T : Object
            => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, false, position, rotation);

        public static AsyncInstantiateOperation<T> InstantiateAsync<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var op = new AsyncInstantiateOperation<T>();
            // Completes on the next frame.
            Engine.AddAsync(() => op.Complete(new[] { Instantiate(original, position, rotation) }));
            return op;
        }
    }

    // Copies objects as Instantiate does: the GameObject hierarchy with each component's serialized
    // fields, references inside the copied hierarchy pointing at the copies.
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");

            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var soMap = new Dictionary<object, object>();
                CopyFields(so, copy, soMap);
                copy.name = so.name + "(Clone)";
                return copy;
            }

            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            // An asset that is neither a GameObject, a Component nor a ScriptableObject comes back
            // as the very same object. Unity instead returns a new copy, so instantiating a
            // Material there gives a separate Material.
            if (sourceGo == null)
            {
                // Plain assets (clips, sprites...) are shared.
                return original;
            }

            var map = new Dictionary<object, object>();
            var created = new List<GameObject>();
            var pairs = new List<(Component src, Component dst)>();
            GameObject root = CopyHierarchy(sourceGo, map, created, pairs);
            root.name = sourceGo.name + "(Clone)";

            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);

            Transform rt = root.transform;
            if (parent != null)
            {
                if (position.HasValue)
                {
                    rt.SetParent(parent, false);
                    rt.position = position.Value;
                    rt.rotation = rotation.Value;
                }
                else
                {
                    Vector3 lp = rt.localPosition;
                    Quaternion lr = rt.localRotation;
                    rt.SetParent(parent, false);
                    if (worldPositionStays)
                    {
                        rt.position = lp;
                        rt.rotation = lr;
                    }
                }
            }
            else if (position.HasValue)
            {
                rt.localPosition = position.Value;
                rt.localRotation = rotation.Value;
            }

            Engine.ActivateNew(created);

            if (original is Component oc)
            {
                return (Object)map[oc];
            }
            return root;
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map, List<GameObject> created, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, true);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfField = src.activeSelfField;
            map[src] = go;
            created.Add(go);

            Transform st = src.transform;
            if (st is RectTransform) go.AddComponent<RectTransform>();
            Transform dt = go.transform;
            dt.localPositionField = st.localPositionField;
            dt.localRotationField = st.localRotationField;
            dt.localScaleField = st.localScaleField;
            map[st] = dt;
            pairs.Add((st, dt));

            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }

            foreach (var child in st.children.ToList())
            {
                if (child.destroyed) continue;
                GameObject childCopy = CopyHierarchy(child.gameObject, map, created, pairs);
                childCopy.transform.SetParentRaw(dt);
            }
            return go;
        }

        static readonly System.Reflection.Assembly stubAssembly = typeof(Object).Assembly;

        // The fields Instantiate copies: the serialized ones and the stand-in's own state.
        public static List<System.Reflection.FieldInfo> SerializedFields(Type type) => JsonFields.Fields(type, true);

        // Unity's serializer never leaves a serialized string, array, list or serializable class
        // null on a new component or asset; this gives them their empty values.
        public static void InitDefaults(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == stubAssembly || f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(t);
                    InitDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(obj, value);
            }
        }

        public static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var item in (System.Collections.IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (t.IsValueType) return value;
            if (typeof(Delegate).IsAssignableFrom(t)) return null;
            // Serializable classes are copied by value.
            var inst = Activator.CreateInstance(t, true);
            CopyFields(value, inst, map);
            return inst;
        }
    }
}
