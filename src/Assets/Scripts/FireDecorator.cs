/*
 * Drives a three-layer fire effect from one progress value. UpdateCursor splits t into three
 * consecutive thirds, and each sprite S1, S2 and S3 fades in and grows to scale 1 during its own
 * third. The Visible property toggles the game object only when the value actually changes.
 */
using UnityEngine;

public class FireDecorator : MonoBehaviour 
{

	protected bool m_bVisible = true;
	public Transform Tr;
	public float RotSpeed = 100.0f;
	public Vector2 ScaleAmplitude = new Vector2(1f, 1f);

	public float S1startScale = 0;
	public float S2startScale = 1.0f/3.0f;
	public float S3startScale = 2.0f/3.0f;

	public float S2startAlpha = 0.1f;
	public float S3startAlpha = 0.3f;

	private const float _1over3 = 1.0f/3.0f;
	private const float _2over3 = 2.0f/3.0f;

	public Transform T1;
	public Transform T2;
	public Transform T3;
	
	public tk2dSprite S1;
	public tk2dSprite S2;
	public tk2dSprite S3;

	public float duration1 = 15;

	public bool Visible
	{
		get { return m_bVisible; }
		set
		{
			if (m_bVisible != value)
			{
				gameObject.SetActive(value);
				m_bVisible = value;
			}
		}
	}

	public void UpdateCursor(float t)
	{
		float p1 = Mathf.Clamp(t * 3, 0, 1);
		float p2 = Mathf.Clamp((t-_1over3)*3, 0.0f, 1.0f);
		float p3 = Mathf.Clamp((t-_2over3)*3, 0.0f, 1.0f);

		Color alpha = S1.color;
		alpha.a = p1;
		S1.color = alpha;

		alpha = S2.color;
		// For t = 0.5, p2 = 0.5 and alpha = lerp(0.1, 1, 0.5) = 0.55. The extra factor keeps the
		// sprite at alpha 0 until its third begins, instead of showing S2startAlpha.
		alpha.a = Mathf.Lerp(S2startAlpha, 1.0f, p2) * (p2 > 0 ? 1.0f : 0);
		S2.color = alpha;

		alpha = S3.color;
		alpha.a = Mathf.Lerp(S3startAlpha, 1.0f, p3) * (p3 > 0 ? 1.0f : 0);
		S3.color = alpha;

		Vector3 s;
		s = S1.scale;
		s.x = Mathf.Lerp(S1startScale, 1.0f, p1);
		s.y = s.x;
		S1.scale = s;

		s = S2.scale;
		s.x = Mathf.Lerp(S2startScale, 1.0f, p2);
		s.y = s.x;
		S2.scale = s;

		s = S3.scale;
		s.x = Mathf.Lerp(S3startScale, 1.0f, p3);
		s.y = s.x;
		S3.scale = s;
	}
}
