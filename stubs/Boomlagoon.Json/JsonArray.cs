// Stand-in for Boomlagoon.Json's JsonArray (the JSON plug-in the level files use): an ordered list of JSON values.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.Json
{
    public class JsonArray : IEnumerable<JsonValue>
    {
        readonly List<JsonValue> m_values = new List<JsonValue>();

        public int Length { get { return m_values.Count; } }
        public JsonValue this[int _index] { get { return m_values[_index]; } set { m_values[_index] = value; } }
        public void Add(JsonValue _value) { m_values.Add(_value); }

        public IEnumerator<JsonValue> GetEnumerator() { return m_values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal void Write(StringBuilder _sb)
        {
            _sb.Append('[');
            for (int i = 0; i < m_values.Count; ++i)
            {
                if (i > 0) _sb.Append(',');
                m_values[i].Write(_sb);
            }
            _sb.Append(']');
        }
    }
}
