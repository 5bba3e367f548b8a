using UnityEngine;

// Gives the game's shaders their timers (scrolling, glow...): a game time that stops while the game is frozen,
// and a real time; BtmMain updates them every frame.
public class ShaderTweaker : MonoBehaviour
{
	public string m_gameTimeProperty = "_BtmGameTime";
	public string m_realTimeProperty = "_BtmRealTime";
	public float m_timeScale = 1.0f;

	private float m_gameTime = 0.0f;
	private float m_realTime = 0.0f;

	public void UpdateTimers()
	{
		m_gameTime += BtmTime.frozenDeltaTime * m_timeScale;
		m_realTime += Time.deltaTime * m_timeScale;
		Shader.SetGlobalFloat(m_gameTimeProperty, m_gameTime);
		Shader.SetGlobalFloat(m_realTimeProperty, m_realTime);
	}
}
