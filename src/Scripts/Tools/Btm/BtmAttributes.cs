/*
 * Defines three attribute types that tag classes, enums, constructors, fields, properties and
 * methods, each at most once per target, with names and flags for editor and in-game tooling. All
 * three implement IAttributeProperty through the same members: a friendly name, an editor name, a
 * description, a visibility flag and a save flag. BtmEditorDataAttribute takes these values from
 * its constructors, which default the description and dependency to empty and both flags to true.
 * The two live attributes carry only names and return an empty description, with both flags true.
 */
using UnityEngine;
using System;

// Custom attribute used to flag editor properties
[AttributeUsage(
	  AttributeTargets.Class
	| AttributeTargets.Enum
	| AttributeTargets.Constructor
	| AttributeTargets.Field
	| AttributeTargets.Property
	| AttributeTargets.Method
	, AllowMultiple = false
	)]
public class BtmEditorDataAttribute : Attribute, IAttributeProperty
{
	/// <summary>
	/// Has no initializer, but every constructor, including the eValueType one through its chained
	/// call, goes through _constructor, which sets it.
	/// </summary>
	private string m_friendlyName;
	private string m_desc = string.Empty;
	private string m_dependsOn = string.Empty;
	private bool m_bVisible = true;
	private bool m_bSave = true;

	/// <summary>
	/// This value type is accepted by one constructor but not stored, so no property depends on it.
	/// </summary>
	public enum eValueType { Bool, Color, Direction, ElementSelector }

	// the editor picks the control by the property's own type
	public BtmEditorDataAttribute(eValueType _valueType, string _friendlyName) : this(_friendlyName) {}

	public BtmEditorDataAttribute(string _friendlyName, string _desc, string _dependsOn)
	{
		_constructor(_friendlyName, _desc, _dependsOn, true, true);
	}

	public BtmEditorDataAttribute(string _friendlyName, string _desc, string _dependsOn, bool _bVisible, bool _bSave)
	{
		_constructor(_friendlyName, _desc, _dependsOn, _bVisible, _bSave);
	}

	public BtmEditorDataAttribute(string _friendlyName, string _desc)
	{
		_constructor(_friendlyName, _desc, string.Empty, true, true);
	}

	/// <summary>
	/// With only three arguments, _bSave falls back to false here, unlike the other constructors:
	/// ("Name", "Desc", true) gives Visible true and Save false.
	/// </summary>
	public BtmEditorDataAttribute(string _friendlyName, string _desc, bool _bVisible, bool _bSave = false)
	{
		_constructor(_friendlyName, _desc, string.Empty, _bVisible, _bSave);
	}

	public BtmEditorDataAttribute(string _friendlyName)
	{
		_constructor(_friendlyName, string.Empty, string.Empty, true, true);
	}

	/// <summary>
	/// Leaves the description and dependency empty and sets both flags explicitly.
	/// </summary>
	public BtmEditorDataAttribute(string _friendlyName, bool _bVisible, bool _bSave)
	{
		_constructor(_friendlyName, string.Empty, string.Empty, _bVisible, _bSave);
	}

	/// <summary>
	/// Every constructor stores its arguments only here, so the field initializers above are always
	/// overwritten.
	/// </summary>
	protected void _constructor(string _friendlyName, string _desc, string _dependsOn, bool _bVisible, bool _bSave)
	{
		m_friendlyName = _friendlyName;
		m_desc = _desc;
		m_dependsOn = _dependsOn;
		m_bVisible = _bVisible;
		m_bSave = _bSave;
	}

	public string Friendly { get { return m_friendlyName; } }
	/// <summary>
	/// This attribute has no separate editor name, so FriendlyEditor returns the same string as
	/// Friendly.
	/// </summary>
	public string FriendlyEditor { get { return m_friendlyName; } }
	public string Desc { get { return m_desc; } }
	public bool Visible { get { return m_bVisible; } }
	public bool Save { get { return m_bSave; } }
	/// <summary>
	/// Only this attribute has a dependency; it stays empty unless a constructor taking _dependsOn
	/// was used.
	/// </summary>
	public string DependsOn { get { return m_dependsOn; } }
}

// For tweakable values
[AttributeUsage(
	  AttributeTargets.Class
	| AttributeTargets.Enum
	| AttributeTargets.Constructor
	| AttributeTargets.Field 
	| AttributeTargets.Property
	| AttributeTargets.Method
	, AllowMultiple = false )]
public class BtmEditorLiveTweakDataAttribute : Attribute, IAttributeProperty
{
	// In-game
	private string m_friendlyName = string.Empty;
	/// <summary>
	/// Holds the name used in the editor; the one-argument constructor copies the in-game name into
	/// it.
	/// </summary>
	private string m_friendlyNameEditor = string.Empty;

	public BtmEditorLiveTweakDataAttribute(string _friendlyName) { m_friendlyName = _friendlyName; m_friendlyNameEditor = _friendlyName; }

	public BtmEditorLiveTweakDataAttribute(string _friendlyName, string _friendlyNameEditor) { m_friendlyName = _friendlyName; m_friendlyNameEditor = _friendlyNameEditor; }

	public string Friendly { get { return m_friendlyName; } }
	public string FriendlyEditor { get { return m_friendlyNameEditor; } }
	/// <summary>
	/// These values are fixed: live tweak data has no description and is always visible and saved.
	/// </summary>
	public string Desc { get { return string.Empty; } }
	public bool Visible { get { return true; } }
	public bool Save { get { return true; } }
}

// For debug vars values
[AttributeUsage(
	  AttributeTargets.Class
	| AttributeTargets.Enum
	| AttributeTargets.Constructor
	| AttributeTargets.Field
	| AttributeTargets.Property
	| AttributeTargets.Method
	, AllowMultiple = false)]
public class BtmEditorLiveDebugViewDataAttribute : Attribute, IAttributeProperty
{
	private string m_friendlyName = string.Empty;

	/// <summary>
	/// A single name serves as both Friendly and FriendlyEditor.
	/// </summary>
	public BtmEditorLiveDebugViewDataAttribute(string _friendlyName) { m_friendlyName = _friendlyName; }

	public string Friendly { get { return m_friendlyName; } }
	public string FriendlyEditor { get { return m_friendlyName; } }
	public string Desc { get { return string.Empty; } }
	public bool Visible { get { return true; } }
	public bool Save { get { return true; } }
}
