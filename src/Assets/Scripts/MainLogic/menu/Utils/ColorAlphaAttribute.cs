using UnityEngine;

// Inspector hint: the colour is edited with its alpha.
public class ColorAlphaAttribute : PropertyAttribute
{
}
