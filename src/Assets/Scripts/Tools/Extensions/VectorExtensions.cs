using UnityEngine;

public static class VectorExtensions
{
	// true when both coordinates are within _epsilon of _other's (a thumb stick inside its dead zone...)
	public static bool approx(this Vector2 _vector, Vector2 _other, float _epsilon)
	{
		return Mathf.Abs(_vector.x - _other.x) <= _epsilon && Mathf.Abs(_vector.y - _other.y) <= _epsilon;
	}

	// coordinate by coordinate product
	public static Vector3 mult(this Vector3 _vector, Vector3 _other)
	{
		return new Vector3(_vector.x * _other.x, _vector.y * _other.y, _vector.z * _other.z);
	}
}
