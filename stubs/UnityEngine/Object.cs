// Stand-in for UnityEngine.Object and ScriptableObject: names, Unity's "destroyed equals null"
// comparison, Destroy at the end of the frame, Instantiate (a clone of the hierarchy with its
// components' serialized fields, references inside the clone pointing into the clone),
// DontDestroyOnLoad and FindObjectOfType(s) over active objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;
        /// <summary>
        /// IDs here count up from 1 for every object made. In Unity, objects created at run time
        /// get negative instance IDs.
        /// </summary>
        private readonly int instanceId = ++nextInstanceId;
        internal bool isDestroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName ?? string.Empty; }
            set { objectName = value; }
        }

        public int GetInstanceID() { return instanceId; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return IsNull(this);
            }
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Unity applies DontDestroyOnLoad only to root GameObjects, or to components on
                // them, and logs a warning for anything else. This stub instead marks the root of
                // the target's hierarchy, so passing a child keeps its whole tree.
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null, true); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, null, null, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, null, null, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, position, rotation, null, true);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, position, rotation, parent, true);
        }

        private static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopySerializedFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            Transform t = clone.transform;
            if (parent != null)
            {
                t.SetParent(parent, worldPositionStays && position == null);
            }
            else
            {
                t.SetParent(null, false);
            }
            if (position != null)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            foreach (Object part in map.Values)
            {
                if (part is GameObject go)
                {
                    Engine.Register(go);
                }
            }
            clone.ActivateTree();
            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, source.transform is RectTransform, false);
            map[source] = clone;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.activeSelfFlag = source.activeSelf;
            Engine.hierarchyVersion++;
            Transform st = source.transform, ct = clone.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            if (st is RectTransform srt)
            {
                ((RectTransform)ct).CopyFrom(srt);
            }
            map[st] = ct;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledFlag = b.enabled;
                }
                clone.components.Add(copy);
                map[c] = copy;
            }
            for (int i = 0; i < st.childCount; i++)
            {
                GameObject child = CloneHierarchy(st.GetChild(i).gameObject, map);
                child.transform.SetParent(ct, false);
            }
            return clone;
        }

        private static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); !IsBase(type); type = type.BaseType)
            {
                if (type.Assembly == typeof(Object).Assembly && !(source is ScriptableObject))
                {
                    // stand-in components keep their state in plain fields: copy them all
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map, true));
                    }
                    continue;
                }
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map, false));
                    }
                }
            }
        }

        private static bool IsBase(Type type)
        {
            return type == null || type == typeof(object) || type == typeof(Object) || type == typeof(ScriptableObject)
                || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool shallow)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, shallow), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map, shallow));
                }
                return copy;
            }
            // This differs from Unity in two cases. A non-[Serializable] class in a serialized
            // field is not serialized by Unity, so the clone keeps its constructor's value; here
            // the clone shares the original's object. A struct is returned as is, so Object
            // references inside it are not remapped into the clone, which Unity does for
            // [Serializable] structs.
            if (shallow || type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }
            object clone = Activator.CreateInstance(type, true);
            CopySerializedFields(value, clone, map);
            return clone;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.SendMessage(so, "Awake");
            Engine.SendMessage(so, "OnEnable");
            return so;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
