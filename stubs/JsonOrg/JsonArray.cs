// Stand-in for JsonOrg (the org.json port that ships with the Kii cloud SDK): a JSON array with
// org.json's getters and chained Put, parsed and written with System.Text.Json.
// An index out of range or a value of the wrong kind throws, as org.json does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace JsonOrg
{
    /// <summary>An ordered list of JSON values (see JsonObject for the kinds kept).</summary>
    public class JsonArray
    {
        readonly List<object> items = new List<object>();

        public JsonArray() { }

        /// <summary>Parses JSON text; text that is not a JSON array throws.</summary>
        public JsonArray(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            JsonDocument doc;
            try { doc = JsonDocument.Parse(text); }
            catch (System.Text.Json.JsonException e) { throw new FormatException("Invalid JSON text: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Array)
                    throw new FormatException("JSON text is not an array: " + text);
                Fill(this, doc.RootElement);
            }
        }

        public int Length => items.Count;

        public JsonArray Put(string value) => Add(value);
        public JsonArray Put(int value) => Add((long)value);
        public JsonArray Put(JsonObject value) => Add(value);

        public string GetString(int index) => JsonValue.AsString(Get(index), index);
        public int GetInt(int index) => checked((int)JsonValue.AsLong(Get(index), index));

        public JsonObject GetJsonObject(int index)
        {
            var v = Get(index);
            if (v is JsonObject o) return o;
            throw new FormatException("JsonArray[" + index + "] is not a JSON object.");
        }

        /// <summary>Compact JSON text, which JsonArray(string) parses back.</summary>
        public override string ToString()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, JsonObject.WriterOptions))
                    Write(writer);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        // ---- internals ----

        object Get(int index)
        {
            if (index < 0 || index >= items.Count)
                throw new IndexOutOfRangeException("JsonArray[" + index + "] not found (length " + items.Count + ").");
            return items[index];
        }

        JsonArray Add(object value)
        {
            items.Add(value);
            return this;
        }

        internal void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (var v in items) JsonValue.Write(writer, v);
            writer.WriteEndArray();
        }

        internal static void Fill(JsonArray target, JsonElement element)
        {
            foreach (var e in element.EnumerateArray()) target.items.Add(JsonValue.Read(e));
        }
    }
}
