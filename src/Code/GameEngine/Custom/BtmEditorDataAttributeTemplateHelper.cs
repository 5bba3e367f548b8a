/*
 * Draws runtime IMGUI controls for a target's properties tagged with BtmEditorDataAttribute or
 * BtmEditorLiveTweakDataAttribute, found by reflection, and writes back values the user changes.
 * CustomAttributeOnInspectorGUI runs each GUI pass: it resets the slider counter, gathers the
 * properties, and optionally matches them against a prefab's. It then hands them to
 * _displayCustomAttributes, which picks a control helper by value type. Sliders keep their
 * positions in a pool indexed by draw order, so controls must be drawn in the same order each
 * pass. With _bEditor true, every helper returns its input unchanged.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;

public class BtmEditorDataAttributeTemplateHelper<T> where T : class {


	protected T m_target;
	/// <summary>
	/// Prefab counterpart of the target, or null when there is none.
	/// </summary>
	protected Object m_prefabVersion;

	private const float FieldWidth = 300f;

	public BtmEditorDataAttributeTemplateHelper(T _target, Object _prefabVersion)
	{
		m_target = _target;
		m_prefabVersion = _prefabVersion;
	}

	public BtmEditorDataAttributeTemplateHelper(T _target)
	{
		m_target = _target;
		this._autoDetermintePrefab();
	}

	/// <summary>
	/// Scroll position of the non-editor list, kept across GUI passes.
	/// </summary>
	private Vector2 scrollPosition = Vector2.zero;

	public bool CustomAttributeOnInspectorGUI(bool _bEditor)
	{
		bool dirty = false;
		// Restarting the count lets each slider reclaim the same pool slot it used on the previous
		// pass.
		m_sliderCounter = 0;

		if (!_bEditor)
		{
			GUI.color = Color.white;
		}

		PropertyInfo[] properties = m_target.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		PropertyInfo[] prefabPropertiesOrNil = null;

		if (m_prefabVersion != null)
		{
			prefabPropertiesOrNil = m_prefabVersion.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

			// The prefab's property list is kept only when it has the same count and the same
			// names in the same order; otherwise it is dropped to null.
			bool fullmatch = true;
			if (prefabPropertiesOrNil.Length == properties.Length)
			{
				for (int i=0; i < prefabPropertiesOrNil.Length; i++)
				{
					if (prefabPropertiesOrNil[i].Name != properties[i].Name)
					{
						fullmatch = false;
						break;
					}
				}
			}
			else
			{
				fullmatch = false;
			}

			if (!fullmatch)
			{
				prefabPropertiesOrNil = null;
			}
		}

		if (_bEditor)
		{
			// In editor mode the live-tweak properties are listed first, but with _bEditor true
			// their helpers hand values back unchanged.
			dirty |= this._displayCustomAttributes<BtmEditorLiveTweakDataAttribute>(properties, prefabPropertiesOrNil, true, false);
		}

		if (properties.Length > 0)
		{
			if (!_bEditor)
			{
				GUILayout.Label("Custom Attributes:");
			}
		}

		// Returns true when any property was written during this pass.
		dirty |= this._displayCustomAttributes<BtmEditorDataAttribute>(properties, prefabPropertiesOrNil, _bEditor, false);

		return dirty;
	}

	protected void _autoDetermintePrefab()
	{
		// Only an ActorBase target supplies a prefab, taken from its Prefab member; any other
		// target gets none.
		var actor = m_target as ActorBase;
		if (actor != null)
		{
			m_prefabVersion = actor.Prefab;
		}
		else
		{
			m_prefabVersion = null;
		}
	}

	protected bool _displayCustomAttributes<TAttrib>(PropertyInfo[] properties, PropertyInfo[] prefabPropertiesOrNil, bool _bEditor, bool _bReadOnly) where TAttrib : System.Attribute, IAttributeProperty
	{
		bool dirty = false;
		int nbDisplayedElems = 0;
		if (!_bEditor)
		{
			GUILayout.BeginVertical();
			scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		}
		for (int i=0; i < properties.Length; i++)
		{
			PropertyInfo info = properties[i];
			// Unless read-only, a property lacking a getter or a setter is skipped, because its
			// value is both read and written back.
			if (!_bReadOnly && (!info.CanRead || !info.CanWrite))
			{
				continue;
			}

			// Inherited attributes count; only the first match is used, and one whose Visible is
			// false hides the property.
			object[] objs = info.GetCustomAttributes(typeof(TAttrib), true);

			if (objs.Length >= 1)
			{
				TAttrib attrib = (TAttrib)objs[0];

				if (!attrib.Visible)
				{
					continue;
				}

				nbDisplayedElems++;

				string text = attrib.FriendlyEditor; ;
				if (!string.IsNullOrEmpty(attrib.Desc))
				{
					// The label becomes "Friendly (Desc)" when a description is present.
					text += " (" + attrib.Desc + ")";
				}

				object val = info.GetValue(m_target, null);

				// Dispatch uses the runtime type of the value and falls back to the declared type
				// when the value is null.
				System.Type t = val != null ? val.GetType() : info.PropertyType;

				GUILayout.BeginHorizontal();


				if (t.IsEnum)
				{
					System.Enum current = (System.Enum)val;
					System.Enum newenum  = _enumGUILayout(text, current, _bEditor);
					// Each branch writes the property and marks dirty only when the helper returns
					// a value different from the current one.
					if (!current.Equals(newenum))
					{
						dirty = true;
						info.SetValue(m_target, newenum, null);
					}
				}
				else if (t == typeof(bool))
				{
					bool current = (bool)val;
					bool newBool = _toggleGUILayout(text, current, _bEditor);
					if (current != newBool)
					{
						dirty = true;
						info.SetValue(m_target, newBool, null);
					}
				}
				else if (t == typeof(int))
				{
					int current = (int)val;
					int newInt = _intGUILaout(text, current, _bEditor);
					if (current != newInt)
					{
						dirty = true;
						info.SetValue(m_target, newInt, null);
					}
				}
				else if (t == typeof(float))
				{
					float current = (float)val;
					float newFloat = _floatGUILaout(text, current, _bEditor);
					if (current != newFloat)
					{
						dirty = true;
						info.SetValue(m_target, newFloat, null);
					}
				}
				else if (t == typeof(Vector2))
				{
					Vector2 current = (Vector2)val;
					Vector2 newvec = _vector2GUILayout(text, current, _bEditor);
					if (current != newvec)
					{
						dirty = true;
						info.SetValue(m_target, newvec, null);
					}
				}
				else if (t == typeof(Vector3))
				{
					Vector3 current = (Vector3)val;
					Vector3 newvec = _vector3GUILayout(text, current, _bEditor);
					if (current != newvec)
					{
						info.SetValue(m_target, newvec, null);
						dirty = true;
					}
				}
				else if (t == typeof(Vector4))
				{
					Vector4 current = (Vector4)val;
					Vector4 newvec = _vector4GUILayout(text, current, _bEditor);
					if (current != newvec)
					{
						dirty = true;
						info.SetValue(m_target, newvec, null);
					}
				}
				else if (t == typeof(Color))
				{
					Color current = (Color)val;
					Color newvec = _colorGUILayout(text, current, _bEditor);
					if (current != newvec)
					{
						dirty = true;
						info.SetValue(m_target, newvec, null);
					}
				}
				else if (t == typeof(string))
				{
					string current = (string)val;
					string newstring = _stringGUILayout(text, current, _bEditor);
					if (current != newstring)
					{
						info.SetValue(m_target, newstring, null);
						dirty = true;;
					}
				}
				else
				{
					// An unsupported type shows a label naming the property and its type instead
					// of a control.
					GUILayout.Label("Unknown property \"" + info.Name + "\" (type \"" +  t + "\"), please warn the dumb guy who made this shit");
				}

				GUILayout.EndHorizontal();
			}
		}

		// The scroll view is opened only in non-editor mode, so it is closed only in that mode.
		if (!_bEditor)
		{
			GUILayout.EndScrollView();
			GUILayout.EndVertical();
		}
		if (nbDisplayedElems == 0)
		{
			if (!_bEditor)
			{
			GUILayout.Label("None!");
			}
		}

		return dirty;
	}
	protected float _floatGUILaout(string _name, float _selected, bool _bEditor)
	{
		if (_bEditor)
		{
			return _selected;
		}
		else
		{
			GUILayout.BeginVertical();
			GUILayout.Label(_name);
			float val = _selected;
			GUILayout.BeginHorizontal();
			_horizontalSlider(ref val);
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			// The text field only displays the value and its result isn't read back, so the slider
			// alone changes the value.
			GUILayout.TextField(val.ToString());
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();

			return val;
		}
	}


	protected int _intGUILaout(string _name, int _selected, bool _bEditor)
	{
		if (_bEditor)
		{
			return _selected;
		}
		else
		{
			GUILayout.BeginVertical();
			GUILayout.Label(_name);

			int val = _selected;

			GUILayout.BeginHorizontal();
			// The minus and plus buttons each step the value by one.
			if (GUILayout.Button("-"))
			{
				val--;
			}
			GUILayout.TextField(val.ToString());
			if (GUILayout.Button("+"))
			{
				val++;
			}
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();

			return val;
		}
	}

	protected bool _toggleGUILayout(string _name, bool _selected, bool _bEditor)
	{
		if (_bEditor)
		{
			return _selected;
		}
		else
		{
			return GUILayout.Toggle(_selected, _name);
		}
	}

	protected string _stringGUILayout(string _name, string _current, bool _bEditor)
	{
		if (_bEditor)
		{
			 return _current;
		}
		else
		{
			GUILayout.BeginVertical();
			GUILayout.Label(_name);
			string newValue =  GUILayout.TextField(_current);
			GUILayout.EndVertical();
			return newValue;
		}
	}

	protected Color _colorGUILayout(string _name, Color _current, bool _bEditor)
	{
		if (_bEditor)
		{
			return _current;
		}
		else
		{
			Color newVal = _current;
			GUILayout.BeginVertical();
			GUILayout.Label(_name + " (r/g/b/a)");
			GUILayout.BeginHorizontal();
			_horizontalSlider(ref newVal.r);
			_horizontalSlider(ref newVal.g);
			_horizontalSlider(ref newVal.b);
			_horizontalSlider(ref newVal.a);
			GUILayout.EndHorizontal();

			// Each channel is clamped to the range 0 to 1 after the sliders run; the vector
			// helpers apply no clamp.
			newVal.r = Mathf.Clamp(newVal.r,0f,1f);
			newVal.g = Mathf.Clamp(newVal.g,0f,1f);
			newVal.b = Mathf.Clamp(newVal.b,0f,1f);
			newVal.a = Mathf.Clamp(newVal.a,0f,1f);

			GUILayout.BeginHorizontal();
			GUILayout.TextField(newVal.r.ToString());
			GUILayout.TextField(newVal.g.ToString());
			GUILayout.TextField(newVal.b.ToString());
			GUILayout.TextField(newVal.a.ToString());
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			return newVal;
		}
	}

	protected Vector4 _vector4GUILayout(string _name, Vector4 _current, bool _bEditor)
	{
		if (_bEditor)
		{
			return _current;
		}
		else
		{
			Vector4 newVal = _current;
			GUILayout.BeginVertical();
			GUILayout.Label(_name + " (x/y/z/w)");
			GUILayout.BeginHorizontal();
			_horizontalSlider(ref newVal.x);
			_horizontalSlider(ref newVal.y);
			_horizontalSlider(ref newVal.z);
			_horizontalSlider(ref newVal.w);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.TextField(newVal.x.ToString());
			GUILayout.TextField(newVal.y.ToString());
			GUILayout.TextField(newVal.z.ToString());
			GUILayout.TextField(newVal.w.ToString());
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			return newVal;
		}
	}

	protected Vector3 _vector3GUILayout(string _name, Vector3 _current, bool _bEditor)
	{
		if (_bEditor)
		{
			return _current;
		}
		else
		{
			Vector3 newVal = _current;
			GUILayout.BeginVertical();
			GUILayout.Label(_name + " (x/y/z)");
			GUILayout.BeginHorizontal();
			_horizontalSlider(ref newVal.x);
			_horizontalSlider(ref newVal.y);
			_horizontalSlider(ref newVal.z);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.TextField(newVal.x.ToString());
			GUILayout.TextField(newVal.y.ToString());
			GUILayout.TextField(newVal.z.ToString());
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			return newVal;
		}
	}

	/// <summary>
	/// Relative slider: the knob position is stored in m_sliderValuesPool at this slider's draw
	/// index, and only its movement is added to _value. Example: a knob at 0 dragged to 0.3 adds
	/// 0.3; dragged on to 1, it adds 0.7 and the knob resets to 0.5 so dragging can continue.
	/// </summary>
	protected void _horizontalSlider(ref float _value)
	{
		m_sliderCounter++;
		// A new slot starting at 0 is added the first time this draw index is reached.
		if (m_sliderValuesPool.Count < m_sliderCounter)
		{
			m_sliderValuesPool.Add(0f);
		}

		float newValue = GUILayout.HorizontalSlider(m_sliderValuesPool[m_sliderCounter-1], -1f, 1f);
		if (newValue != m_sliderValuesPool[m_sliderCounter-1])
		{
			float delta = newValue - m_sliderValuesPool[m_sliderCounter-1];
			_value += delta;

			if (newValue >= 1 || newValue <= -1)
			{
				newValue = 0.5f;
			}

			m_sliderValuesPool[m_sliderCounter-1] = newValue;
		}
	}

	/// <summary>
	/// Number of sliders drawn so far in the current pass; reset at the start of
	/// CustomAttributeOnInspectorGUI.
	/// </summary>
	protected int m_sliderCounter = 0;
	protected List<float> m_sliderValuesPool = new List<float>(20);

	protected Vector2 _vector2GUILayout(string _name, Vector2 _current, bool _bEditor)
	{
		if (_bEditor)
		{
			return _current;
		}
		else
		{
			Vector2 newVal = _current;
			GUILayout.BeginVertical();
			GUILayout.Label(_name + " (x/y)");
			GUILayout.BeginHorizontal();
			_horizontalSlider(ref newVal.x);
			_horizontalSlider(ref newVal.y);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.TextField(newVal.x.ToString());
			GUILayout.TextField(newVal.y.ToString());
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			return newVal;
		}
	}

	protected System.Enum _enumGUILayout(string _name, System.Enum _selected, bool _bEditor)
	{
		if (_bEditor)
		{
			return _selected;
		}
		else
		{
			GUILayout.BeginVertical();
			GUILayout.Label(_name + ": " + _selected);

			string[] names = System.Enum.GetNames(_selected.GetType());

			int name_id = -1;

			// One button per enum name; the first one clicked ends the loop, and its name is
			// parsed back into a value of the same enum type.
			for (int i=0; i < names.Length; i++)
			{
				if (GUILayout.Button(names[i]))
				{
					name_id = i;
					break;
				}
			}
			GUILayout.EndVertical();

			if (name_id > -1)
			{
				return (System.Enum)System.Enum.Parse(_selected.GetType(), names[name_id]);
			}
			else
			{
				return _selected;
			}
		}
	}

	/// <summary>
	/// Does nothing when either curve is null; otherwise copies the wrap modes and replaces every
	/// key of _dst with those of _src.
	/// </summary>
	protected void _copyCurveContent(AnimationCurve _src, AnimationCurve _dst)
	{
		if (_src == null || _dst == null)
		{
			return;
		}

		_dst.preWrapMode = _src.preWrapMode;
		_dst.postWrapMode = _src.postWrapMode;

		int nbKeys = _dst.keys.Length;
		// Removing from the last index down keeps the lower indices valid as the keys shift.
		for (int i = (nbKeys - 1); i >= 0; i--)
		{
			_dst.RemoveKey(i);
		}

		for (int i = 0; i < _src.keys.Length; i++)
		{                    
			_dst.AddKey(_src.keys[i]);
		}
	}

	/// <summary>
	/// True only when both curves are non-null, share wrap modes and key count, and every keyframe
	/// pair is equal by Equals; two null curves give false.
	/// </summary>
	protected bool _isCurveContentEqual(AnimationCurve _curve1, AnimationCurve _curve2)
	{
		// lots of sanity checks
		if (_curve1 == null || _curve2 == null)
		{
			return false;
		}

		if (_curve1.keys == null || _curve2.keys == null)
		{
			return false;
		}

		if (_curve1.keys.Length != _curve2.keys.Length)
		{
			return false;
		}

		if (_curve1.postWrapMode != _curve2.postWrapMode)
		{
			return false;
		}
		if (_curve1.preWrapMode != _curve2.preWrapMode)
		{
			return false;
		}

		for(int i = 0; i < _curve1.keys.Length; i++)
		{
			Keyframe key1 = _curve1.keys[i];
			Keyframe key2 = _curve2.keys[i];

			if (!key1.Equals(key2))
			{
				return false;
			}
		}
		return true;
	}
}
