// Stand-in for JsonOrg (the org.json port that ships with the Kii cloud SDK): a JSON object with
// org.json's getters and chained Put, parsed and written with System.Text.Json.
// Missing keys and values of the wrong kind throw, as org.json does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonOrg
{
    /// <summary>
    /// An ordered set of name/value pairs. Values are string, long, double, bool, JsonObject,
    /// JsonArray or null (JSON null); nested objects are kept by reference, as in org.json.
    /// </summary>
    public class JsonObject
    {
        readonly OrderedDictionary<string, object> values = new OrderedDictionary<string, object>();

        public JsonObject() { }

        /// <summary>Parses JSON text; text that is not a JSON object throws.</summary>
        public JsonObject(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            JsonDocument doc;
            try { doc = JsonDocument.Parse(text); }
            catch (System.Text.Json.JsonException e) { throw new FormatException("Invalid JSON text: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new FormatException("JSON text is not an object: " + text);
                Fill(this, doc.RootElement);
            }
        }

        public bool Has(string key) => key != null && values.ContainsKey(key);

        /// <summary>The value's text: a string as is, a number, bool or nested value as JSON text.</summary>
        public string GetString(string key) => JsonValue.AsString(Get(key), key);

        /// <summary>
        /// An integer outside int range throws OverflowException here, whereas org.json's getInt
        /// narrows the number without a check.
        /// </summary>
        public int GetInt(string key) => checked((int)JsonValue.AsLong(Get(key), key));


        public bool GetBool(string key) => JsonValue.AsBool(Get(key), key);

        public JsonObject GetJsonObject(string key)
        {
            var v = Get(key);
            if (v is JsonObject o) return o;
            // A string value is parsed as JSON text here, whereas org.json's getJSONObject throws
            // for any value that is not already a JSON object.
            if (v is string s) return new JsonObject(s);
            throw new FormatException("JsonObject[" + Quote(key) + "] is not a JSON object.");
        }

        public JsonArray GetJsonArray(string key)
        {
            var v = Get(key);
            if (v is JsonArray a) return a;
            // A string value is parsed as JSON text here, whereas org.json's getJSONArray throws
            // for any value that is not already a JSON array.
            if (v is string s) return new JsonArray(s);
            throw new FormatException("JsonObject[" + Quote(key) + "] is not a JSON array.");
        }

        /// <summary>True when the key is missing or holds JSON null.</summary>
        public bool IsNull(string key) => !Has(key) || values[key] == null;

        public JsonObject Put(string key, string value) => Set(key, value);
        public JsonObject Put(string key, int value) => Set(key, (long)value);
        public JsonObject Put(string key, bool value) => Set(key, value);
        public JsonObject Put(string key, JsonObject value) => Set(key, value);
        public JsonObject Put(string key, JsonArray value) => Set(key, value);

        /// <summary>Compact JSON text, which JsonObject(string) parses back.</summary>
        public override string ToString()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, WriterOptions))
                    Write(writer);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        // ---- internals ----

        internal static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        object Get(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (!values.TryGetValue(key, out var v))
                throw new KeyNotFoundException("JsonObject[" + Quote(key) + "] not found.");
            return v;
        }

        /// <summary>A null string removes the key, as org.json's put does.</summary>
        JsonObject Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (value == null) values.Remove(key);
            else values[key] = value;
            return this;
        }

        internal void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var pair in values)
            {
                writer.WritePropertyName(pair.Key);
                JsonValue.Write(writer, pair.Value);
            }
            writer.WriteEndObject();
        }

        internal static void Fill(JsonObject target, JsonElement element)
        {
            foreach (var property in element.EnumerateObject())
                target.values[property.Name] = JsonValue.Read(property.Value);
        }

        static string Quote(string key) => "\"" + key + "\"";
    }

    /// <summary>Conversions shared by JsonObject and JsonArray.</summary>
    static class JsonValue
    {
        internal static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt64(out var l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Object:
                    var o = new JsonObject();
                    JsonObject.Fill(o, e);
                    return o;
                case JsonValueKind.Array:
                    var a = new JsonArray();
                    JsonArray.Fill(a, e);
                    return a;
                default: return null;
            }
        }

        internal static void Write(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case long l: w.WriteNumberValue(l); break;
                case double d: w.WriteNumberValue(d); break;
                case bool b: w.WriteBooleanValue(b); break;
                case JsonObject o: o.Write(w); break;
                case JsonArray a: a.Write(w); break;
                default: throw new InvalidOperationException("Unexpected JSON value " + v.GetType());
            }
        }

        internal static string AsString(object v, object where)
        {
            switch (v)
            {
                case null: return "null";
                case string s: return s;
                case long l: return l.ToString(CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case bool b: return b ? "true" : "false";
                default: return v.ToString();
            }
        }

        internal static long AsLong(object v, object where)
        {
            switch (v)
            {
                case long l: return l;
                case double d: return checked((long)d);
                case string s:
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l2)) return l2;
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d2)) return checked((long)d2);
                    break;
            }
            throw new FormatException("JSON value at " + where + " is not a number.");
        }

        internal static bool AsBool(object v, object where)
        {
            if (v is bool b) return b;
            if (v is string s)
            {
                if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) return true;
                if (string.Equals(s, "false", StringComparison.OrdinalIgnoreCase)) return false;
            }
            throw new FormatException("JSON value at " + where + " is not a Boolean.");
        }
    }
}
