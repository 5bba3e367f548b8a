// Stand-in for Boomlagoon.Json's JsonObject (the JSON plug-in the level files use): a JSON object keeping its keys
// in the order they were added; Parse reads JSON text (null when the text is not a JSON object), ToString writes it.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.Json
{
    public class JsonObject : IEnumerable<KeyValuePair<string, JsonValue>>
    {
        readonly Dictionary<string, JsonValue> m_values = new Dictionary<string, JsonValue>();
        readonly List<string> m_keys = new List<string>();

        public JsonValue this[string _key]
        {
            get { return GetValue(_key); }
            set { if (!m_values.ContainsKey(_key)) m_keys.Add(_key); m_values[_key] = value; }
        }


        public void Add(string _key, JsonValue _value) { this[_key] = _value; }
        public bool ContainsKey(string _key) { return m_values.ContainsKey(_key); }
        public bool TryGetValue(string _key, out JsonValue _value) { return m_values.TryGetValue(_key, out _value); }

        public JsonValue GetValue(string _key) { JsonValue v; return m_values.TryGetValue(_key, out v) ? v : null; }
        public int GetInt(string _key) { return (int)GetValue(_key); }
        public double GetNumber(string _key) { return GetValue(_key).Number; }
        public string GetString(string _key) { return GetValue(_key).Str; }
        public bool GetBoolean(string _key) { return GetValue(_key).Boolean; }
        public JsonObject GetObject(string _key) { return GetValue(_key).Obj; }
        public JsonArray GetArray(string _key) { return GetValue(_key).Array; }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            foreach (string key in m_keys) yield return new KeyValuePair<string, JsonValue>(key, m_values[key]);
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public static JsonObject Parse(string _text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(_text))
                    return doc.RootElement.ValueKind == JsonValueKind.Object ? FromElement(doc.RootElement).Obj : null;
            }
            catch (JsonException) { return null; }
        }

        static JsonValue FromElement(JsonElement _e)
        {
            switch (_e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty p in _e.EnumerateObject()) obj[p.Name] = FromElement(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    JsonArray array = new JsonArray();
                    foreach (JsonElement item in _e.EnumerateArray()) array.Add(FromElement(item));
                    return array;
                case JsonValueKind.String: return _e.GetString();
                case JsonValueKind.Number: return _e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return JsonValue.Null;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal void Write(StringBuilder _sb)
        {
            _sb.Append('{');
            for (int i = 0; i < m_keys.Count; ++i)
            {
                if (i > 0) _sb.Append(',');
                JsonValue.WriteString(_sb, m_keys[i]);
                _sb.Append(':');
                m_values[m_keys[i]].Write(_sb);
            }
            _sb.Append('}');
        }
    }
}
