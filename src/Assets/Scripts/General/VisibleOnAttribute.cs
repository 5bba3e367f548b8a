using UnityEngine;

// Inspector hint: the field is shown only while the bool member named propertyName is true (false when inverted).
public class VisibleOnAttribute : PropertyAttribute
{
	public readonly string propertyName;
	public readonly bool inverted;

	/// <summary>
	/// Unlike DependsOn, the inverted flag is public here, so either form can be built directly.
	/// </summary>
	public VisibleOnAttribute(string _propertyName, bool _bInverted)
	{
		propertyName = _propertyName;
		inverted = _bInverted;
	}
}
