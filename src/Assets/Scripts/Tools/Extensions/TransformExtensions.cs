using UnityEngine;

// Shortcuts on a Transform: set one coordinate of its position, its 2D angle, its layer down the hierarchy, remove its children.
public static class TransformExtensions
{
	public static float positionX(this Transform _transform)
	{
		return _transform.position.x;
	}

	public static void positionX(this Transform _transform, float _x)
	{
		Vector3 position = _transform.position;
		position.x = _x;
		_transform.position = position;
	}

	public static float positionY(this Transform _transform)
	{
		return _transform.position.y;
	}

	public static void positionY(this Transform _transform, float _y)
	{
		Vector3 position = _transform.position;
		position.y = _y;
		_transform.position = position;
	}

	// moves in the XY plane, keeps the depth
	public static void position2d(this Transform _transform, Vector2 _position)
	{
		_transform.position = new Vector3(_position.x, _position.y, _transform.position.z);
	}

	// the rotation in the XY plane (around Z), in degrees
	public static void localAngle(this Transform _transform, float _angle)
	{
		Vector3 angles = _transform.localEulerAngles;
		angles.z = _angle;
		_transform.localEulerAngles = angles;
	}

	public static void setLayerRecursively(this Transform _transform, int _layer)
	{
		_transform.gameObject.layer = _layer;
		for (int i = 0; i < _transform.childCount; i++)
			_transform.GetChild(i).setLayerRecursively(_layer);
	}

	public static void destroyChildren(this Transform _transform)
	{
		for (int i = _transform.childCount - 1; i >= 0; i--)
			Object.Destroy(_transform.GetChild(i).gameObject);
	}

	public static void destroyChildrenImmediate(this Transform _transform)
	{
		for (int i = _transform.childCount - 1; i >= 0; i--)
			Object.DestroyImmediate(_transform.GetChild(i).gameObject);
	}
}
