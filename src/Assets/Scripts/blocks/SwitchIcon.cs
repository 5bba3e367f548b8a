using UnityEngine;

// The icon of a switch ID shown on a switch and on the blocks that react to it: its shape (a clip per ID,
// or a question mark when the ID is hidden), its direction, its offset, and the blink while the switch is on
// (the icon's glow or a circle, as the gameplay table says; the icons of one ID blink together).
public class SwitchIcon : MonoBehaviour
{
	public const string InterrogationMarkAnim = "Interrogation";

	public tk2dAnimatedSprite Icon;
	public tk2dSprite Circle;

	private BtmBlockSwitch.SwitchIconID m_id = BtmBlockSwitch.SwitchIconID.None;
	private bool m_bInterrogationMark = false;
	private bool m_bLight = false;
	private Vector3 m_iconBasePosition;

	public bool InterrogationMark
	{
		get { return m_bInterrogationMark; }
		set { m_bInterrogationMark = value; }
	}

	void Awake()
	{
		// Kept so OffsetizeIcon offsets from the placed position instead of adding up offsets.
		m_iconBasePosition = Icon.transform.localPosition;
	}

	public void Visible(bool _bVisible)
	{
		gameObject.SetActive(_bVisible);
	}

	// Shows the switch ID _id (_bRefresh: plays its clip now; else on ForceRefreshAnim).
	public void Type(BtmBlockSwitch.SwitchIconID _id, bool _bRefresh = true)
	{
		m_id = _id;
		if (_bRefresh)
		{
			ForceRefreshAnim();
		}
	}

	public void ForceRefreshAnim()
	{
		// m_id must have a clip in SwitchIconIDToAnimName unless the question mark shows.
		Icon.Play(m_bInterrogationMark ? InterrogationMarkAnim : BtmBlockSwitch.SwitchIconIDToAnimName[m_id]);
	}

	public void Direction(eDirection _direction)
	{
		Icon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, ActorBase.DirAngleZ[(int)_direction]);
	}

	public void OffsetizeIcon(float _x, float _y)
	{
		Icon.transform.localPosition = m_iconBasePosition + new Vector3(_x, _y, 0.0f);
	}

	public void Light(bool _bLight)
	{
		m_bLight = _bLight;
		_applyBlink();
	}

	void Update()
	{
		// Only a lit icon keeps animating; Light(false) has already reset the alpha to 1 and
		// hidden the circle.
		if (m_bLight)
		{
			_applyBlink();
		}
	}

	private void _applyBlink()
	{
		BtmGameplayTable table = BtmGameplayTable.Current;
		bool bGlow = table.SwitchIconBlinkType == BtmGameplayTable.eSwitchIconBlinkType.Glow;
		// Icons of one ID share a phase and blink together; each ID is shifted by the table's
		// offset. t stays in 0 to 1.
		float t = Mathf.Sin(Time.time * table.SwitchIconGlowSpeed + (int)m_id * table.SwitchIconGlowOffsetBetweenIDs) * 0.5f + 0.5f;
		float alpha = Mathf.Lerp(table.SwitchIconGlowMinMaxAlpha.x, table.SwitchIconGlowMinMaxAlpha.y, t);

		Color iconColor = Icon.color;
		iconColor.a = (m_bLight && bGlow) ? alpha : 1.0f;
		Icon.color = iconColor;

		if (Circle != null)
		{
			Circle.Visible = m_bLight && !bGlow;
			Color circleColor = Circle.color;
			circleColor.a = alpha;
			Circle.color = circleColor;
		}
	}
}
