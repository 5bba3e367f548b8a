using UnityEngine;

// Inspector hint: the field is a set of flags of enumType, edited as a mask.
public class BitMaskAttribute : PropertyAttribute
{
	public readonly System.Type enumType;

	public BitMaskAttribute(System.Type _enumType)
	{
		enumType = _enumType;
	}
}
