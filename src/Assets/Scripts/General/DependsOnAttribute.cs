using UnityEngine;

// Inspector hint: the field can be edited only while the bool member named propertyName is true (false when inverted).
public class DependsOnAttribute : PropertyAttribute
{
	public readonly string propertyName;
	public readonly bool inverted;

	public DependsOnAttribute(string _propertyName) : this(_propertyName, false) {}

	/// <summary>
	/// Protected, so inverted can be set only through DependsOnNotAttribute.
	/// </summary>
	protected DependsOnAttribute(string _propertyName, bool _bInverted)
	{
		propertyName = _propertyName;
		inverted = _bInverted;
	}
}
