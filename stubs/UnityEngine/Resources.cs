// Stand-in for UnityEngine.Resources (Unity is not on this machine): assets read from a folder (Resources.root).
// `path.txt`, `path.json` or `path.bytes` is a TextAsset; `path.asset.json` is a ScriptableObject or a prefab GameObject
// (format in README-assets.md). Loaded assets are cached by path until unloaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_root = "Resources";
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		// the folder read; changing it forgets what was loaded
		internal static string root { get { return s_root; } set { s_root = value; s_cache.Clear(); } }

		public static Object Load(string _path) { return Load(_path, typeof(Object)); }
		public static T Load<T>(string _path) where T : Object { return Load(_path, typeof(T)) as T; }

		public static Object Load(string _path, Type _type)
		{
			Object asset = null;
			if (_type != typeof(TextAsset) && File.Exists(Path.Combine(s_root, _path + ".asset.json")))
				asset = Cached(_path + ".asset.json", () => ReadAsset(_path));
			else if (_type.IsAssignableFrom(typeof(TextAsset)))
			{
				// Only these three extensions are tried for a text asset, whereas Unity also
				// imports files such as .xml, .csv, .html, .htm, .yaml and .fnt as TextAssets.
				string file = new[] { ".txt", ".json", ".bytes" }.Select(_ext => _path + _ext).FirstOrDefault(_f => File.Exists(Path.Combine(s_root, _f)));
				if (file != null)
					asset = Cached(file, () => new TextAsset(Path.GetFileName(_path), File.ReadAllBytes(Path.Combine(s_root, file))));
			}
			// a component type asks for that component of the prefab
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(_type))
				return go.GetComponent(_type);
			return asset != null && _type.IsInstanceOfType(asset) ? asset : null;
		}

		public static void UnloadAsset(Object _asset)
		{
			// Any asset, a prefab GameObject or a component too, is only dropped from the cache
			// and is not destroyed. Unity instead refuses UnloadAsset on GameObjects and
			// components. A later Load of the same path builds a new object.
			foreach (string key in s_cache.Where(_p => _p.Value == _asset).Select(_p => _p.Key).ToList())
				s_cache.Remove(key);
		}

		static Object Cached(string _key, Func<Object> _load)
		{
			Object asset;
			if (!s_cache.TryGetValue(_key, out asset) || asset == null)
				s_cache[_key] = asset = _load();
			return asset;
		}

		// ---- the asset format ----

		static Object ReadAsset(string _path)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(s_root, _path + ".asset.json"))))
			{
				JsonElement json = doc.RootElement;
				if (json.TryGetProperty("components", out _) || !json.TryGetProperty("type", out _))
				{
					List<Action> links = new List<Action>();
					Host.s_prefabBuilding++;
					try
					{
						GameObject prefab = ReadGameObject(json, null, links);
						foreach (Action link in links)
							link();
						return prefab;
					}
					finally
					{
						Host.s_prefabBuilding--;
					}
				}
				Type type = FindType(json.GetProperty("type").GetString());
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = Path.GetFileName(_path);
				Host.FillSerialized(so);
				SetFields(so, json, null, null);
				Host.Enable(so);
				return so;
			}
		}

		static GameObject ReadGameObject(JsonElement _json, Transform _parent, List<Action> _links)
		{
			JsonElement v;
			GameObject go = new GameObject(_json.TryGetProperty("name", out v) ? v.GetString() : "GameObject", _parent);
			if (_json.TryGetProperty("layer", out v))
				go.layer = v.GetInt32();
			if (_json.TryGetProperty("active", out v))
				go.SetActive(v.GetBoolean());
			Transform root = _parent != null ? _parent.root : go.transform;
			if (_json.TryGetProperty("components", out v))
				foreach (JsonElement c in v.EnumerateArray())
				{
					Type type = FindType(c.GetProperty("type").GetString());
					Component component = go.GetComponent(type) ?? go.AddComponent(type);
					SetFields(component, c, root, _links);
				}
			if (_json.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray())
					ReadGameObject(child, go.transform, _links);
			return go;
		}

		// "fields" of _json into _target's fields (any visibility), else its settable properties
		static void SetFields(object _target, JsonElement _json, Transform _root, List<Action> _links)
		{
			JsonElement fields;
			if (!_json.TryGetProperty("fields", out fields))
				return;
			foreach (JsonProperty p in fields.EnumerateObject())
				SetMember(_target, p.Name, p.Value, _root, _links);
		}

		static void SetMember(object _target, string _name, JsonElement _value, Transform _root, List<Action> _links)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = _target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(_name, all | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(_target, Convert(_value, f.FieldType, _root, _links, _v => f.SetValue(_target, _v)));
					return;
				}
				PropertyInfo p = t.GetProperty(_name, all | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite)
				{
					p.SetValue(_target, Convert(_value, p.PropertyType, _root, _links, _v => p.SetValue(_target, _v)));
					return;
				}
			}
			throw new InvalidDataException("no field " + _name + " in " + _target.GetType().Name);
		}

		// a JSON value as a _type; a "#path" reference inside the prefab is set later through _set, once the prefab is whole
		static object Convert(JsonElement _value, Type _type, Transform _root, List<Action> _links, Action<object> _set)
		{
			if (_value.ValueKind == JsonValueKind.Null)
				return null;
			if (_value.ValueKind == JsonValueKind.String && typeof(Object).IsAssignableFrom(_type))
			{
				string s = _value.GetString();
				if (s.StartsWith("@"))
					return Load(s.Substring(1), _type);
				if (s.StartsWith("#") && _root != null)
				{
					_links.Add(() => _set(Find(_root, s.Substring(1), _type)));
					return null;
				}
			}
			if (_type.IsEnum)
				return _value.ValueKind == JsonValueKind.String ? Enum.Parse(_type, _value.GetString()) : Enum.ToObject(_type, _value.GetInt64());
			if (_type == typeof(string))
				return _value.GetString();
			if (_type.IsPrimitive || _type == typeof(decimal))
				return System.Convert.ChangeType(_value.ValueKind == JsonValueKind.Number ? _value.GetDouble() : _value.ValueKind == JsonValueKind.String ? (object)_value.GetString() : _value.GetBoolean(), _type, System.Globalization.CultureInfo.InvariantCulture);
			if (_type.IsArray)
			{
				JsonElement[] items = _value.EnumerateArray().ToArray();
				Array array = Array.CreateInstance(_type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++)
				{
					int index = i;
					array.SetValue(Convert(items[i], _type.GetElementType(), _root, _links, _v => array.SetValue(_v, index)), i);
				}
				return array;
			}
			if (typeof(IList).IsAssignableFrom(_type) && _type.IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(_type);
				Type item = _type.GetGenericArguments()[0];
				foreach (JsonElement e in _value.EnumerateArray())
				{
					int index = list.Count;
					list.Add(Convert(e, item, _root, _links, _v => list[index] = _v));
				}
				return list;
			}
			// a [Serializable] class or struct: its fields by name (as Unity, without a constructor when it has no parameterless one)
			object o = _type.IsValueType || _type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(_type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(_type);
			Host.FillSerialized(o);
			foreach (JsonProperty p in _value.EnumerateObject())
				SetMember(o, p.Name, p.Value, _root, _links);
			return o;
		}

		// "Child/Grandchild" under _root ("" for the root itself): that GameObject, or its component of _type
		static Object Find(Transform _root, string _path, Type _type)
		{
			Transform t = _root;
			foreach (string name in _path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				Transform next = null;
				for (int i = 0; i < t.childCount && next == null; i++)
					if (t.GetChild(i).name == name)
						next = t.GetChild(i);
				t = next ?? throw new InvalidDataException("no child " + _path + " in " + _root.name);
			}
			return _type.IsAssignableFrom(typeof(GameObject)) ? t.gameObject : t.GetComponent(_type);
		}

		// a class by name (or full name) in any loaded assembly
		internal static Type FindType(string _name)
		{
			Type type;
			if (!s_types.TryGetValue(_name, out type))
			{
				Type[] all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(_a => { try { return _a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(_t => _t != null).ToArray(); } }).ToArray();
				s_types[_name] = type = all.FirstOrDefault(_t => _t.FullName == _name) ?? all.FirstOrDefault(_t => _t.FullName == "UnityEngine." + _name) ?? all.FirstOrDefault(_t => _t.Name == _name) ?? throw new InvalidDataException("no type " + _name);
			}
			return type;
		}
	}
}
