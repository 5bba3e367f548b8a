using UnityEngine;

// Inspector hint: the float is an angle in radians, edited in degrees.
public class AngleAttribute : PropertyAttribute
{
}
