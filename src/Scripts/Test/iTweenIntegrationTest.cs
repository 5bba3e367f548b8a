/*
 * Replays an iTween scale animation whenever a live-tweak property is written. Each setter stores
 * its value and raises m_bDo. The next Update clears the flag, resets the scale to one and scales
 * from Scale over Speed seconds with EaseType. The up arrow key instead starts looping animations:
 * a ping-pong scale from a size stretched along x, and a repeating move from (5, 5, 5).
 */
using UnityEngine;

public class iTweenIntegrationTest : MonoBehaviour
{
	protected bool	m_bDo = false;

	public float	_Scale = 1.5f;
	public iTween.EaseType _EaseType = iTween.EaseType.linear;
	public float	_Speed = 1.0f;

	[BtmEditorLiveTweakData("Speed")]
	public float Speed { get { return _Speed; } set { _Speed = value; m_bDo = true; } }
	[BtmEditorLiveTweakData("Scale")]
	public float Scale { get { return _Scale; } set { _Scale = value; m_bDo = true; } }
	[BtmEditorLiveTweakData("EaseType")]
	public iTween.EaseType EaseType { get { return _EaseType; } set { _EaseType = value; m_bDo = true; } }
	[BtmEditorLiveTweakData("DoTween")]
	public bool Do { get { return false; } set { m_bDo = true; } }

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_bDo)
		{
			m_bDo = false;

			// Resetting to Vector3.one first makes ScaleFrom end at unit scale: with Scale 1.5 the
			// object shrinks from 1.5 back to 1.
			this.gameObject.transform.localScale = Vector3.one;

			iTween.ScaleFrom(this.gameObject,
							iTween.Hash(
										"scale", new Vector3(Scale, Scale, Scale),
										"easetype", EaseType,
										"time", Speed));
		}

		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			// With Scale 1.5 this scales from (7.5, 1.5, 1.5) and ping-pongs back and forth.
			iTween.ScaleFrom(this.gameObject,
							iTween.Hash(
										"scale", new Vector3(Scale * 5, Scale, Scale),
										"easetype", EaseType,
										"time", Speed,
										"looptype", iTween.LoopType.pingPong));

			iTween.MoveFrom(this.gameObject,
							iTween.Hash(
										"position", new Vector3(5, 5, 5),
										"easetype", EaseType,
										"time", Speed,
										"looptype", iTween.LoopType.loop));
		}
	}
}
