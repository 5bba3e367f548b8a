// Stand-in for Boomlagoon.Json's JsonValue (the JSON plug-in the level files use): one JSON value, with the
// conversions the game's savers and loaders use. Enums are stored as their int; a Color as an object {r,g,b,a}.
using System;
using System.Globalization;
using System.Text;

namespace Boomlagoon.Json
{
    public enum JsonValueType { String, Number, Object, Array, Boolean, Null }

    public class JsonValue
    {
        public JsonValueType Type { get; private set; }
        public string Str { get; private set; }
        public double Number { get; private set; }
        public JsonObject Obj { get; private set; }
        public JsonArray Array { get; private set; }
        public bool Boolean { get; private set; }
        public JsonObject Object { get { return Obj; } }

        public JsonValue(string _str) { Type = _str == null ? JsonValueType.Null : JsonValueType.String; Str = _str; }
        public JsonValue(double _number) { Type = JsonValueType.Number; Number = _number; }
        public JsonValue(JsonObject _obj) { Type = _obj == null ? JsonValueType.Null : JsonValueType.Object; Obj = _obj; }
        public JsonValue(JsonArray _array) { Type = _array == null ? JsonValueType.Null : JsonValueType.Array; Array = _array; }
        public JsonValue(bool _boolean) { Type = JsonValueType.Boolean; Boolean = _boolean; }
        JsonValue() { Type = JsonValueType.Null; }
        public static readonly JsonValue Null = new JsonValue();

        public static implicit operator JsonValue(string _v) { return new JsonValue(_v); }
        public static implicit operator JsonValue(int _v) { return new JsonValue(_v); }
        public static implicit operator JsonValue(float _v) { return new JsonValue(_v); }
        public static implicit operator JsonValue(double _v) { return new JsonValue(_v); }
        public static implicit operator JsonValue(bool _v) { return new JsonValue(_v); }
        public static implicit operator JsonValue(Enum _v) { return new JsonValue(Convert.ToInt32(_v)); }
        public static implicit operator JsonValue(JsonObject _v) { return new JsonValue(_v); }
        public static implicit operator JsonValue(JsonArray _v) { return new JsonValue(_v); }
        public static implicit operator JsonValue(UnityEngine.Color _c)
        {
            JsonObject obj = new JsonObject();
            obj.Add("r", _c.r); obj.Add("g", _c.g); obj.Add("b", _c.b); obj.Add("a", _c.a);
            return new JsonValue(obj);
        }

        public static explicit operator string(JsonValue _v) { return _v.Str; }
        public static explicit operator int(JsonValue _v) { return (int)_v.Number; }
        public static explicit operator float(JsonValue _v) { return (float)_v.Number; }
        public static explicit operator bool(JsonValue _v) { return _v.Boolean; }
        public static explicit operator UnityEngine.Color(JsonValue _v)
        {
            JsonObject o = _v.Obj;
            return new UnityEngine.Color((float)o.GetNumber("r"), (float)o.GetNumber("g"), (float)o.GetNumber("b"), (float)o.GetNumber("a"));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal void Write(StringBuilder _sb)
        {
            switch (Type)
            {
                case JsonValueType.String: WriteString(_sb, Str); break;
                case JsonValueType.Number: _sb.Append(FormatNumber(Number)); break;
                case JsonValueType.Object: Obj.Write(_sb); break;
                case JsonValueType.Array: Array.Write(_sb); break;
                case JsonValueType.Boolean: _sb.Append(Boolean ? "true" : "false"); break;
                default: _sb.Append("null"); break;
            }
        }

        // Whole numbers as integers; a number that came from a float with the shortest text giving back that float.
        static string FormatNumber(double _d)
        {
            if (_d == Math.Floor(_d) && Math.Abs(_d) < 1e15)
                return ((long)_d).ToString(CultureInfo.InvariantCulture);
            if ((double)(float)_d == _d)
                return ((float)_d).ToString("R", CultureInfo.InvariantCulture);
            return _d.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static void WriteString(StringBuilder _sb, string _s)
        {
            _sb.Append('"');
            foreach (char c in _s)
            {
                switch (c)
                {
                    case '"': _sb.Append("\\\""); break;
                    case '\\': _sb.Append("\\\\"); break;
                    case '\n': _sb.Append("\\n"); break;
                    case '\r': _sb.Append("\\r"); break;
                    case '\t': _sb.Append("\\t"); break;
                    default:
                        if (c < 0x20 || c > 0x7e) _sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else _sb.Append(c);
                        break;
                }
            }
            _sb.Append('"');
        }
    }
}
