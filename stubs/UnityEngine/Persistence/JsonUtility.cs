// Stand-in for UnityEngine.JsonUtility: Unity's field rules (public or [SerializeField] instance
// fields of [Serializable] types, lists, arrays, enums as integers, nested classes, the Obscured
// types as plain values, ISerializationCallbackReceiver) over System.Text.Json.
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
using System.Text.Json.Nodes;
using CodeStage.AntiCheat.ObscuredTypes;

// Unity's rules are [Serializable] and [NonSerialized], read through the obsolete flags.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    JsonFields.WriteObject(writer, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // Malformed text throws System.Text.Json's JsonException here, where Unity throws an
            // ArgumentException; a type derived from UnityEngine.Object is built through
            // CreateInstance and filled here, where Unity's FromJson rejects such types and
            // requires FromJsonOverwrite.
            return (T)JsonFields.ReadObject(JsonNode.Parse(json), typeof(T), null, null);
        }
    }

    // The serializer shared by JsonUtility and Resources. When resolve is set, a field of a
    // UnityEngine.Object type holds a Resources path and resolve turns it into the object.
    internal static class JsonFields
    {
        const int MaxDepth = 10;

        static readonly Dictionary<(Type, bool), List<FieldInfo>> fieldCache = new Dictionary<(Type, bool), List<FieldInfo>>();

        // Serialized fields of t, base class first; UnityEngine.Object's own are not included.
        // With engineState, every field the stand-in declares (not readonly, [NonSerialized] or a
        // delegate) is taken too, so Instantiate copies an engine component's whole state.
        internal static List<FieldInfo> Fields(Type t, bool engineState = false)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue((t, engineState), out var list)) return list;
                list = new List<FieldInfo>();
                var chain = new List<Type>();
                for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType) && b != typeof(Object); b = b.BaseType)
                {
                    chain.Insert(0, b);
                }
                foreach (var b in chain)
                {
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsSerializedField(f) || engineState && IsEngineState(f)) list.Add(f);
                    }
                }
                fieldCache[(t, engineState)] = list;
                return list;
            }
        }

        static bool IsEngineState(FieldInfo f)
            => f.DeclaringType.Assembly == typeof(Object).Assembly && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        // Unity's rule for a saved field: public or [SerializeField], not readonly or
        // [NonSerialized], of a type the serializer writes.
        internal static bool IsSerializedField(FieldInfo f)
            => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true);

        static bool IsObscured(Type t) => t == typeof(ObscuredInt) || t == typeof(ObscuredFloat) || t == typeof(ObscuredBool);

        static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsSerializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || IsObscured(t)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            var element = ElementType(t);
            if (element != null) return allowList && IsSerializable(element, false);
            if (t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsSerializable;
        }

        internal static object CreateInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        #region Writing

        internal static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            if (obj is ISerializationCallbackReceiver receiver) receiver.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && !IsLeaf(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static bool IsLeaf(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum || IsObscured(t);

        static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value);
                if (double.IsFinite(d))
                {
                    if (type == typeof(float)) w.WriteNumberValue((float)value);
                    else w.WriteNumberValue(d);
                }
                else
                {
                    w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (type == typeof(char))
            {
                w.WriteNumberValue((char)value);
            }
            else if (type.IsPrimitive)
            {
                if (type == typeof(ulong)) w.WriteNumberValue((ulong)value);
                else w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(ObscuredInt))
            {
                w.WriteNumberValue((int)(ObscuredInt)value);
            }
            else if (type == typeof(ObscuredFloat))
            {
                WriteValue(w, (float)(ObscuredFloat)value, typeof(float), depth);
            }
            else if (type == typeof(ObscuredBool))
            {
                w.WriteBooleanValue((bool)(ObscuredBool)value);
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                // Unity writes object references as instance ids.
                var o = (Object)value;
                w.WriteStartObject();
                w.WriteNumber("instanceID", o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (ElementType(type) is Type element)
            {
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (var item in (IEnumerable)value)
                    {
                        WriteValue(w, item, element, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                // A null nested class is written as a fresh instance, as Unity does.
                WriteObject(w, value ?? CreateInstance(type), depth);
            }
        }

        #endregion

        #region Reading

        // Fills target (or a new instance of type) from an object node.
        internal static object ReadObject(JsonNode node, Type type, object target, Func<string, Type, Object> resolve)
        {
            target ??= CreateInstance(type);
            if (node is JsonObject obj)
            {
                foreach (var f in Fields(type))
                {
                    if (!obj.TryGetPropertyValue(f.Name, out var child)) continue;
                    f.SetValue(target, ReadValue(child, f.FieldType, f.GetValue(target), resolve));
                }
            }
            if (target is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
            return target;
        }

        static object ReadValue(JsonNode node, Type type, object existing, Func<string, Type, Object> resolve)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (resolve == null) return existing;
                var path = node is JsonValue v && v.GetValue<JsonElement>().ValueKind == JsonValueKind.String ? v.GetValue<string>() : null;
                return string.IsNullOrEmpty(path) ? null : resolve(path, type);
            }
            if (node == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : (type == typeof(string) ? "" : existing);
            }
            if (type == typeof(ObscuredInt)) return (ObscuredInt)(int)ReadValue(node, typeof(int), null, resolve);
            if (type == typeof(ObscuredFloat)) return (ObscuredFloat)(float)ReadValue(node, typeof(float), null, resolve);
            if (type == typeof(ObscuredBool)) return (ObscuredBool)(bool)ReadValue(node, typeof(bool), null, resolve);
            if (node is JsonValue value)
            {
                var e = value.GetValue<JsonElement>();
                if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                if (type == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.ValueKind == JsonValueKind.True;
                if (type.IsEnum)
                {
                    return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
                }
                if (type.IsPrimitive)
                {
                    if (e.ValueKind == JsonValueKind.String)
                    {
                        return Convert.ChangeType(double.Parse(e.GetString(), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                    }
                    if (type == typeof(float)) return (float)e.GetDouble();
                    if (type == typeof(double)) return e.GetDouble();
                    if (type == typeof(ulong)) return e.GetUInt64();
                    if (type == typeof(char)) return (char)e.GetInt32();
                    return Convert.ChangeType(e.TryGetInt64(out long l) ? l : (long)e.GetDouble(), type, CultureInfo.InvariantCulture);
                }
                return existing;
            }
            var element = ElementType(type);
            if (element != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                if (node is JsonArray array)
                {
                    foreach (var item in array)
                    {
                        list.Add(ReadValue(item, element, element.IsValueType ? Activator.CreateInstance(element) : null, resolve));
                    }
                }
                if (!type.IsArray) return list;
                var result = Array.CreateInstance(element, list.Count);
                list.CopyTo(result, 0);
                return result;
            }
            return ReadObject(node, type, existing, resolve);
        }

        #endregion
    }
}
