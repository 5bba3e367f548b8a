/*
 * Sways a sibling tk2dSprite horizontally in a sine wave. Start finds the first tk2dSprite under
 * this object's parent and snapshots its vertices as a base. Update offsets only vertices 0 and 2
 * from that base, so the sway never accumulates drift. The phase adds the time, scaled by speed,
 * to the object's y plus the vertex's y times the wave factor, so vertices at different heights
 * sway out of step.
 */
using UnityEngine;

public class VertexModifier : MonoBehaviour
{
	protected tk2dSprite Sprite;
	protected Vector3[] m_vertexBase;
	protected Vector3[] m_vertex;
	protected float m_time = 0.0f;
	protected Vector3 m_pos;

	[SerializeField]
	[HideInInspector]
	protected float m_amplitude = _Amplitude;
	
	[SerializeField]
	[HideInInspector]
	protected float m_wave = _Wave;

	[HideInInspector]
	[SerializeField]
	protected float m_speed = _Speed;

	/// <summary>
	/// The property setters also write these statics, and the serialized fields use them as initial
	/// values, so a component created later starts with the last values that were set.
	/// </summary>
	private static float _Amplitude = 0.1f;
	private static float _Speed = 1f;
	private static float _Wave = 1.0f;

	[BtmEditorData("Amplitude")]
	public float Amplitude { get { return m_amplitude; } set { m_amplitude = value; VertexModifier._Amplitude = value; } }
	[BtmEditorData("Wave")]
	public float Wave { get { return m_wave; } set { m_wave = value; VertexModifier._Wave = value; } }
	[BtmEditorData("Speed")]
	public float Speed { get { return m_speed; } set { m_speed = value; VertexModifier._Speed = value; } }

	// Use this for initialization
	void Start()
	{
		Sprite = gameObject.transform.parent.GetComponentInChildren<tk2dSprite>();
		int vertexNum = Sprite.GetVertexNum();
		m_vertexBase = new Vector3[vertexNum];
		m_vertex = new Vector3[vertexNum];
		for (int i = 0; i < vertexNum; ++i)
		{
			m_vertexBase[i] = Sprite.GetVertex(i);
		}
		m_pos = transform.position;
		System.Array.Copy(m_vertexBase, m_vertex, m_vertex.Length);
	}
	
	// Update is called once per frame
	void Update()
	{
		m_vertex[0].x = (m_vertexBase[0].x + Mathf.Sin(m_time + ((m_pos.y + m_vertexBase[0].y) * m_wave)) * m_amplitude);
		m_vertex[2].x = (m_vertexBase[2].x + Mathf.Sin(m_time + ((m_pos.y + m_vertexBase[2].y) * m_wave)) * m_amplitude);

		Sprite.SetVertex(0, m_vertex[0]);
		Sprite.SetVertex(2, m_vertex[2]);

		m_time += (Time.deltaTime * m_speed);
	}
}
