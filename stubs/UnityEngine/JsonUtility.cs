// Stand-in for UnityEngine.JsonUtility: a real JSON serializer under Unity's rules, written with
// System.Text.Json. Serialized: public fields and [SerializeField] private fields (not static,
// not readonly, not [NonSerialized], never properties), base class fields first; of types:
// primitives, string, enums (as their number), one-dimensional arrays and List<T> of those (not
// of arrays or lists), [Serializable] classes and structs, Unity's structs (Vector2/3/4,
// Quaternion, Color, Rect, Bounds ...: their public fields), and UnityEngine.Object references.
// Not serialized: Dictionary and other System collections, interfaces, abstract types, delegates.
// As Unity, a null string is written as "", a null array or list as [], a null [Serializable]
// class as a default instance (nested classes at most 10 deep); floats keep a ".0"
// (1 is written 1.0) and NaN / Infinity / -Infinity are written as strings and read back.
// The object given to ToJson may be any class or struct (it needs no [Serializable]), a
// MonoBehaviour or a ScriptableObject; for a number, string or array it gives {}, as Unity does.
// FromJson of an empty string gives null; FromJson into a UnityEngine.Object type is refused.
// A UnityEngine.Object reference is written as {"instanceID":N} (0 for null), as Unity does;
// reading it back finds the live scene object (a GameObject or a component) or the asset loaded
// through Resources with that id, if its type fits the field, and gives null otherwise (for
// example for a ScriptableObject made with CreateInstance, or an object destroyed since).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            if (!UnitySerializer.IsObjectType(obj.GetType()))
            {
                return "{}";
            }
            return UnitySerializer.ToJson(obj);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            Type type = typeof(T);
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (!UnitySerializer.IsObjectType(type))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            using (JsonDocument document = UnitySerializer.Parse(json))
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                object target = UnitySerializer.CreateInstance(type);
                UnitySerializer.ReadFields(document.RootElement, target, FindByInstanceId);
                return (T)target;
            }
        }

        // {"instanceID":N} back to the live object with that id, if it fits the field.
        private static Object FindByInstanceId(JsonElement element, Type type)
        {
            if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty("instanceID", out JsonElement idElement)
                || !idElement.TryGetInt32(out int id) || id == 0)
            {
                return null;
            }
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.GetInstanceID() == id)
                {
                    return type.IsInstanceOfType(go) ? go : null;
                }
                foreach (Component c in go.components)
                {
                    if (c.GetInstanceID() == id)
                    {
                        return type.IsInstanceOfType(c) && !c.isDestroyed ? c : null;
                    }
                }
            }
            Object asset = Resources.FindLoaded(id);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    // The serializer shared by JsonUtility, Resources and PlayerPrefs.
    internal static class UnitySerializer
    {
        private const int MaxDepth = 10;

        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        internal static Utf8JsonWriter CreateWriter(Stream stream, bool indented)
        {
            return new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = indented, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        internal static string ToJson(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = CreateWriter(stream, false))
                {
                    WriteFields(writer, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        // A type that JsonUtility takes at the top: any class or struct (it needs no [Serializable]).
        internal static bool IsObjectType(Type type)
        {
            return !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || IsList(type)
                || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type));
        }

        internal static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        internal static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type == typeof(string) || type.IsEnum || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if ((type.IsArray && type.GetArrayRank() == 1) || IsList(type))
            {
                Type element = ElementType(type);
                return !element.IsArray && !IsList(element) && IsSerializable(element);
            }
            return IsComposite(type);
        }

        // A class or struct whose fields are written as a JSON object.
        internal static bool IsComposite(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || type.IsAbstract || type.IsInterface
                || type.IsPointer || type.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(type)
                || typeof(Object).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System.", StringComparison.Ordinal)))
            {
                return false;
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return (type.Attributes & TypeAttributes.Serializable) != 0;
        }

        // The serialized fields of a type, base class fields first; the stand-in's own Object
        // classes (MonoBehaviour, ScriptableObject ...) contribute none.
        internal static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> cached))
            {
                return cached;
            }
            List<Type> levels = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly)
                {
                    break;
                }
                levels.Insert(0, t);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type t in levels)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Object.IsSerialized(f) && IsSerializable(f.FieldType))
                    {
                        fields.Add(f);
                    }
                }
            }
            fieldCache[type] = fields;
            return fields;
        }

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        private static void WriteFields(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && !f.FieldType.IsValueType && IsComposite(f.FieldType))
                {
                    continue;
                }
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", o != null ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
            else if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float))
            {
                WriteNumber(writer, (float)value, true);
            }
            else if (type == typeof(double))
            {
                WriteNumber(writer, (double)value, false);
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive || type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type.IsArray || IsList(type))
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    Type element = ElementType(type);
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, element, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteFields(writer, value ?? CreateInstance(type), depth + 1);
            }
        }

        internal static void WriteNumber(Utf8JsonWriter writer, double value, bool isFloat)
        {
            if (double.IsNaN(value))
            {
                writer.WriteStringValue("NaN");
                return;
            }
            if (double.IsInfinity(value))
            {
                writer.WriteStringValue(value > 0 ? "Infinity" : "-Infinity");
                return;
            }
            string text = isFloat ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : value.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
            {
                text += ".0";
            }
            writer.WriteRawValue(text);
        }

        internal static bool TryReadDouble(JsonElement element, out double value)
        {
            if (element.ValueKind == JsonValueKind.Number)
            {
                value = element.GetDouble();
                return true;
            }
            if (element.ValueKind == JsonValueKind.String)
            {
                switch (element.GetString())
                {
                    case "NaN": value = double.NaN; return true;
                    case "Infinity": value = double.PositiveInfinity; return true;
                    case "-Infinity": value = double.NegativeInfinity; return true;
                }
            }
            value = 0;
            return false;
        }

        // Sets the target's serialized fields found in the JSON object; the others keep their values.
        internal static void ReadFields(JsonElement element, object target, Func<JsonElement, Type, Object> readObject)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (element.TryGetProperty(f.Name, out JsonElement value))
                {
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), readObject));
                }
            }
        }

        // The value of the JSON element as the type; the existing value when it does not fit.
        internal static object ReadValue(JsonElement element, Type type, object existing, Func<JsonElement, Type, Object> readObject)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return readObject(element, type);
            }
            if (type == typeof(string))
            {
                if (element.ValueKind == JsonValueKind.String)
                {
                    return element.GetString();
                }
                return element.ValueKind == JsonValueKind.Null ? string.Empty : existing;
            }
            if (type == typeof(bool))
            {
                if (element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False)
                {
                    return element.GetBoolean();
                }
                return element.ValueKind == JsonValueKind.Number ? element.GetDouble() != 0 : existing;
            }
            if (type.IsEnum)
            {
                if (element.ValueKind == JsonValueKind.Number && element.TryGetInt64(out long number))
                {
                    return Enum.ToObject(type, number);
                }
                if (element.ValueKind == JsonValueKind.String && Enum.TryParse(type, element.GetString(), true, out object named))
                {
                    return named;
                }
                return existing;
            }
            if (type == typeof(float) || type == typeof(double))
            {
                if (!TryReadDouble(element, out double d))
                {
                    return existing;
                }
                return type == typeof(float) ? (object)(float)d : d;
            }
            if (type.IsPrimitive)
            {
                if (element.ValueKind != JsonValueKind.Number)
                {
                    return existing;
                }
                try
                {
                    if (type == typeof(ulong))
                    {
                        return element.TryGetUInt64(out ulong u) ? u : (ulong)element.GetDouble();
                    }
                    long whole = element.TryGetInt64(out long l) ? l : (long)element.GetDouble();
                    return type == typeof(char) ? (object)(char)whole : Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    return existing;
                }
            }
            if (type.IsArray || IsList(type))
            {
                if (element.ValueKind != JsonValueKind.Array)
                {
                    return existing;
                }
                Type elementType = ElementType(type);
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (JsonElement item in element.EnumerateArray())
                {
                    items.Add(ReadValue(item, elementType, Default(elementType), readObject));
                }
                if (!type.IsArray)
                {
                    return items;
                }
                Array array = Array.CreateInstance(elementType, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (element.ValueKind != JsonValueKind.Object)
            {
                return existing;
            }
            object target = existing ?? CreateInstance(type);
            ReadFields(element, target, readObject);
            return target;
        }

        // Gives the target's null serialized fields (strings, arrays, lists, [Serializable] classes,
        // also inside its nested ones) an empty value, as an asset loaded by Unity never holds such nulls.
        internal static void FillNulls(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type type = f.FieldType;
                object value = f.GetValue(target);
                if (value == null && !typeof(Object).IsAssignableFrom(type))
                {
                    if (depth >= MaxDepth && !type.IsValueType && IsComposite(type))
                    {
                        continue;
                    }
                    value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Default(type);
                }
                if (value is IList items && !(value is string))
                {
                    foreach (object item in items)
                    {
                        if (item != null && IsComposite(item.GetType()) && !item.GetType().IsValueType)
                        {
                            FillNulls(item, depth + 1);
                        }
                    }
                }
                else if (value != null && IsComposite(type))
                {
                    FillNulls(value, depth + 1);
                }
                f.SetValue(target, value);
            }
        }

        // What a new array element starts from before its JSON is read into it.
        private static object Default(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsValueType || IsComposite(type) || IsList(type))
            {
                return CreateInstance(type);
            }
            return null;
        }
    }
}
