// Stand-in for the Unity engine (UnityEngine.JsonUtility): Unity's serializer rules, written on Newtonsoft.Json.
// Public or [SerializeField] fields, [Serializable] nested types, no dictionaries/properties/polymorphism, callbacks.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10; // Unity's serialization depth limit for nested objects
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        enum Kind { Bool, Int, Float, Double, Char, Str, Enum, Ref, Obj }

        sealed class Field
        {
            public FieldInfo Info;
            public Kind Kind;
            public Type Type; // the value type, or the element type of a list or array
            public bool List, Array;
        }

        static readonly ConcurrentDictionary<Type, Field[]> fields = new ConcurrentDictionary<Type, Field[]>();

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            CheckEngineType(obj, "JsonUtility.ToJson");
            var sw = new StringWriter(Inv);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                WriteObject(w, obj, obj.GetType(), 0);
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            object o = FromJson(json, typeof(T));
            return o == null ? default : (T)o;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var j = Parse(json);
            return ReadObject(j, Create(type), type);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            CheckEngineType(objectToOverwrite, "JsonUtility.FromJsonOverwrite");
            ReadObject(Parse(json), objectToOverwrite, objectToOverwrite.GetType());
        }

        static void CheckEngineType(object o, string what)
        {
            if (o is Object && !(o is MonoBehaviour) && !(o is ScriptableObject))
                throw new ArgumentException(what + " only supports plain classes and structures, and classes derived from MonoBehaviour or ScriptableObject.");
        }

        static JObject Parse(string json)
        {
            JToken t;
            try
            {
                using (var r = new RawFloatReader(json)) t = JToken.ReadFrom(r);
            }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            return t as JObject ?? throw new ArgumentException("JSON must represent an object type.");
        }

        // Hands non-integer numbers on as their source text, so a float is parsed once, straight from its digits
        // (parsing through double first rounds twice and misses some floats by one bit).
        sealed class RawFloatReader : JsonTextReader
        {
            readonly string src;
            readonly List<int> lineStarts = new List<int> { 0 };

            public RawFloatReader(string json) : base(new StringReader(json))
            {
                src = json;
                DateParseHandling = DateParseHandling.None;
                for (int i = 0; i < json.Length; i++)
                    if (json[i] == '\n' || (json[i] == '\r' && (i + 1 == json.Length || json[i + 1] != '\n'))) lineStarts.Add(i + 1);
            }

            public override bool Read()
            {
                if (!base.Read()) return false;
                if (TokenType == JsonToken.Float && LineNumber >= 1 && LineNumber <= lineStarts.Count)
                {
                    int end = lineStarts[LineNumber - 1] + LinePosition, start = end;
                    while (start > 0 && start <= src.Length && "0123456789+-.eE".IndexOf(src[start - 1]) >= 0) start--;
                    if (end <= src.Length && start < end) SetToken(JsonToken.String, src.Substring(start, end - start), false);
                }
                return true;
            }
        }

        // ---- field selection (cached per type) ----

        static Field[] Fields(Type t) => fields.GetOrAdd(t, Build);

        static Field[] Build(Type t)
        {
            var chain = new List<Type>();
            for (var b = t; b != null && !IsStop(b); b = b.BaseType) chain.Insert(0, b);
            var list = new List<Field>();
            foreach (var c in chain)
                foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    var fld = new Field { Info = f, Type = f.FieldType };
                    if (fld.Type.IsArray) { if (fld.Type.GetArrayRank() != 1) continue; fld.Type = fld.Type.GetElementType(); fld.Array = true; }
                    else if (fld.Type.IsGenericType && fld.Type.GetGenericTypeDefinition() == typeof(List<>)) { fld.Type = fld.Type.GetGenericArguments()[0]; fld.List = true; }
                    if (!Classify(fld.Type, out fld.Kind)) continue;
                    list.Add(fld);
                }
            return list.ToArray();
        }

        static bool IsStop(Type b) => b == typeof(object) || b == typeof(ValueType) || b == typeof(Object) || b == typeof(Component)
            || b == typeof(Behaviour) || b == typeof(MonoBehaviour) || b == typeof(ScriptableObject) || IsSystem(b);

        static bool IsSystem(Type t)
        {
            string ns = t.Namespace ?? "";
            return t.Assembly == typeof(object).Assembly || ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Microsoft.");
        }

        // Supported value or element types; everything else (dictionaries, nullables, abstract, interfaces, object,
        // non-[Serializable] or generic classes, nested collections) is skipped silently, as Unity does.
        static bool Classify(Type t, out Kind k)
        {
            k = Kind.Obj;
            if (t == typeof(string)) k = Kind.Str;
            else if (t.IsEnum) k = Kind.Enum;
            else if (t.IsPrimitive)
            {
                if (t == typeof(IntPtr) || t == typeof(UIntPtr)) return false;
                k = t == typeof(bool) ? Kind.Bool : t == typeof(float) ? Kind.Float : t == typeof(double) ? Kind.Double : t == typeof(char) ? Kind.Char : Kind.Int;
            }
            else if (typeof(Object).IsAssignableFrom(t)) k = Kind.Ref;
            else if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || t.IsPointer || t.IsByRef || IsSystem(t)
                     || typeof(Delegate).IsAssignableFrom(t) || (t.Attributes & TypeAttributes.Serializable) == 0) return false;
            return true;
        }

        static object Create(Type t)
        {
            if (t == typeof(string)) return "";
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        // ---- writing ----

        static void WriteObject(JsonWriter w, object o, Type t, int depth)
        {
            (o as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (var f in Fields(t))
            {
                if (f.Kind == Kind.Obj && depth >= MaxDepth) continue;
                w.WritePropertyName(f.Info.Name);
                object v = f.Info.GetValue(o);
                if (f.List || f.Array)
                {
                    w.WriteStartArray();
                    if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, f, e, depth);
                    w.WriteEndArray();
                }
                else WriteValue(w, f, v, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(JsonWriter w, Field f, object v, int depth)
        {
            switch (f.Kind)
            {
                case Kind.Bool: w.WriteValue((bool)v); break;
                case Kind.Float: w.WriteValue((float)v); break;   // shortest round-trip form ("R")
                case Kind.Double: w.WriteValue((double)v); break;
                case Kind.Char: w.WriteValue((int)(char)v); break;
                case Kind.Int: if (v is ulong u) w.WriteValue(u); else w.WriteValue(Convert.ToInt64(v, Inv)); break;
                case Kind.Enum: w.WriteValue(Convert.ToInt64(v, Inv)); break;
                case Kind.Str: w.WriteValue((string)v ?? ""); break;
                case Kind.Ref:
                    w.WriteStartObject();
                    w.WritePropertyName("instanceID");
                    w.WriteValue(v is Object uo ? uo.GetInstanceID() : 0);
                    w.WriteEndObject();
                    break;
                default: WriteObject(w, v ?? Create(f.Type), f.Type, depth + 1); break;
            }
        }

        // ---- reading: fields present in the JSON are set, absent ones are left as they are ----

        static object ReadObject(JObject j, object o, Type t)
        {
            foreach (var f in Fields(t))
            {
                if (!j.TryGetValue(f.Info.Name, out var tok)) continue;
                if (f.List || f.Array)
                {
                    if (!(tok is JArray a)) continue;
                    var arr = System.Array.CreateInstance(f.Type, a.Count);
                    // Elements present before are overwritten in place, as Unity does; the rest are new.
                    var old = f.Kind == Kind.Obj ? f.Info.GetValue(o) as IList : null;
                    for (int i = 0; i < a.Count; i++) arr.SetValue(ReadElement(f, a[i], old != null && i < old.Count ? old[i] : null), i);
                    if (f.Array) f.Info.SetValue(o, arr);
                    else
                    {
                        var l = (IList)Activator.CreateInstance(f.Info.FieldType, a.Count);
                        foreach (var e in arr) l.Add(e);
                        f.Info.SetValue(o, l);
                    }
                }
                else if (f.Kind == Kind.Obj)
                {
                    if (tok is JObject jo) f.Info.SetValue(o, ReadObject(jo, f.Info.GetValue(o) ?? Create(f.Type), f.Type));
                }
                else if (TryScalar(f, tok, out object v)) f.Info.SetValue(o, v);
            }
            (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return o;
        }

        static object ReadElement(Field f, JToken tok, object existing)
        {
            if (f.Kind == Kind.Obj) return tok is JObject jo ? ReadObject(jo, existing?.GetType() == f.Type ? existing : Create(f.Type), f.Type) : Create(f.Type);
            if (TryScalar(f, tok, out object v)) return v;
            return f.Kind == Kind.Str ? "" : f.Type.IsValueType ? Activator.CreateInstance(f.Type) : null;
        }

        static bool TryScalar(Field f, JToken tok, out object v)
        {
            v = null;
            if (f.Kind == Kind.Ref)
            {
                int id = tok is JObject jo && jo["instanceID"] is JValue iv && iv.Value != null ? Convert.ToInt32(iv.Value, Inv) : 0;
                Object found = id == 0 ? null : EngineHost.FindObjectByInstanceID(id);
                v = (object)found != null && f.Type.IsInstanceOfType(found) ? found : null;
                return true;
            }
            if (!(tok is JValue jv) || jv.Value == null) return false;
            object x = jv.Value;
            string s = x as string;
            try
            {
                switch (f.Kind)
                {
                    case Kind.Str: v = s ?? Convert.ToString(x, Inv); break;
                    case Kind.Bool: v = x is bool b ? b : s != null ? bool.Parse(s) : Convert.ToDouble(x, Inv) != 0; break;
                    case Kind.Float: v = s != null ? float.Parse(s, NumberStyles.Float, Inv) : Convert.ToSingle(x, Inv); break;
                    case Kind.Double: v = s != null ? double.Parse(s, NumberStyles.Float, Inv) : Convert.ToDouble(x, Inv); break;
                    case Kind.Char: v = s != null && s.Length == 1 ? s[0] : (char)Convert.ToInt32(x, Inv); break;
                    case Kind.Int: v = Convert.ChangeType(s != null ? decimal.Parse(s, NumberStyles.Float, Inv) : x, f.Type, Inv); break;
                    case Kind.Enum: v = Enum.ToObject(f.Type, s != null ? Convert.ToInt64(Enum.Parse(f.Type, s), Inv) : Convert.ToInt64(x, Inv)); break;
                }
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { return false; }
        }
    }
}
