// Stand-in for UnityEngine.Object (Unity engine), written for this project's callers:
// the base of every engine object, with the engine's null rules for destroyed objects,
// Destroy at the end of the frame and Instantiate that clones a whole hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId = 1;
        internal static readonly List<Object> live = new List<Object>();

        private readonly int instanceId;
        private string objectName = "";
        internal bool destroyed;

        public Object()
        {
            instanceId = nextId++;
            live.Add(this);
        }

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : objectName; }
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// This gives the short type name, as in "Cube (GameObject)", whereas Unity's ToString
        /// shows the full type name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        /// <summary>Every object not destroyed yet, active or not (Resources.FindObjectsOfTypeAll).</summary>
        internal static IEnumerable<Object> AllObjects() => live.Where(o => !o.destroyed).ToList();

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            if (t > 0f) EngineLoop.Delay(t, () => Destroy(obj));
            else EngineLoop.QueueDestroy(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, whereas Unity refuses to destroy an asset
        /// unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (obj) obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
            live.Remove(this);
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
            => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
            => (T[])FindObjectsOfType(typeof(T), includeInactive);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
        {
            var found = AllObjects().Where(o => type.IsInstanceOfType(o) && (includeInactive || IsActive(o)));
            var result = Array.CreateInstance(type, found.Count());
            int i = 0;
            foreach (var o in found) result.SetValue(o, i++);
            return (Object[])result;
        }

        private static bool IsActive(Object o)
        {
            if (o is GameObject g) return g.activeInHierarchy;
            if (o is Behaviour b) return b.isActiveAndEnabled;
            if (o is Component c) return c.gameObject.activeInHierarchy;
            return true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);
        /// <summary>
        /// worldPositionStays is ignored in this stub: Clone always parents with SetParent(parent,
        /// false), so the clone keeps the source's local values under parent, which is Unity's
        /// result only when the flag is false.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, null, null);

        private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopySerializedFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform) || pair.Key is Transform && pair.Key.GetType() != typeof(Transform))
                    CopySerializedFields(pair.Key, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            var t = clone.transform;
            t.SetParent(parent, false);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            clone.Activate();
            return original is Component c2 ? map[c2] : clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform.GetType() == typeof(Transform) ? Type.EmptyTypes : new[] { source.transform.GetType() });
            clone.SetActiveQuietly(source.activeSelf);
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.ToList())
            {
                if (component is Transform) continue;
                var copy = clone.AddComponentQuietly(component.GetType());
                if (component is Behaviour b) ((Behaviour)copy).SetEnabledQuietly(b.enabled);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.Children())
            {
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParentQuietly(clone.transform);
            }
            return clone;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
            }
        }

        private static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                if (f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(Component)) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // Null stays null in the copy here, whereas Unity's serializer gives a null field of a
            // [Serializable] class type a new instance in the copy.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return value;
            if (depth > 8) return value;
            if (value is Array array)
            {
                var et = vt.GetElementType();
                var copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), et, map, depth + 1), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = vt.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value) copy.Add(CopyValue(item, et, map, depth + 1));
                return copy;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !vt.IsValueType && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var copy = Activator.CreateInstance(vt, true);
                CopySerializedFields(value, copy, map, depth + 1);
                return copy;
            }
            // Any other value, such as a dictionary or an instance of a class without
            // [Serializable], is shared by reference between original and clone, whereas Unity
            // does not serialize such fields and its clone keeps whatever the new object's
            // constructor set.
            return value;
        }
    }
}
