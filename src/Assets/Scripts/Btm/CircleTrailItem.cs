using UnityEngine;

// A circle of a CircleTrail (and the halo of the HUD's selected slot): a sprite drawn wherever it is asked, each frame.
public class CircleTrailItem : MonoBehaviour
{
	public tk2dSprite Sprite;

	public void DrawAt(Vector3 _position, Quaternion _rotation, Vector3 _scale, MaterialPropertyBlock _properties, int _layer)
	{
		Sprite.DrawAt(Matrix4x4.TRS(_position, _rotation, _scale), _properties, null, _layer);
	}
}
