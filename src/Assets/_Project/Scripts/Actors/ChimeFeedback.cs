using UnityEngine;

// The blink that goes with the golden chimes of a memory block or a key, on the chime's sprite: while enabled,
// the sprite's alpha pulses between min and max; when disabled it goes back to min.
[RequireComponent(typeof(tk2dSprite))]
public class ChimeFeedback : MonoBehaviour
{
	public float period = 1.0f;
	public float minAlpha = 0.0f;
	public float maxAlpha = 1.0f;

	private tk2dSprite m_sprite;
	private float m_time = 0.0f;

	void Awake()
	{
		m_sprite = GetComponent<tk2dSprite>();
	}

	void OnEnable()
	{
		m_time = 0.0f;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		float t = Mathf.Sin(m_time / period * 2.0f * Mathf.PI) * 0.5f + 0.5f;
		_setAlpha(Mathf.Lerp(minAlpha, maxAlpha, t));
	}

	void OnDisable()
	{
		_setAlpha(minAlpha);
	}

	private void _setAlpha(float _alpha)
	{
		Color c = m_sprite.color;
		c.a = _alpha;
		m_sprite.color = c;
	}
}
