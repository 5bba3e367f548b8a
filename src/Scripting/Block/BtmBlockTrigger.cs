/*
 * Fires a game-wide event when a player lands on this invisible block's cell. Outside edit mode
 * the block registers with the level as a grid-alignment listener. An alignment on exactly its row
 * and column invokes the static onPlayerTrigger callback with the configured event type.
 */
using UnityEngine;


public class BtmBlockTrigger : InvisibleBlockBase, IPlayerGridAlignedListerner
{
	public delegate void TriggerCallback (TriggerEventType _eventType, Psychobot _player);
	public static TriggerCallback onPlayerTrigger = null;

	[HideInInspector]
	[SerializeField]
	private TriggerEventType eventType;

	[BtmEditorData("eventType", "")]
	public TriggerEventType EventType
	{
		get
		{
			return eventType;
		}
		set
		{
			eventType = value;
		}
	}

	public override void Start()
	{
		base.Start();
		if (m_level != null && !m_level.IsInEditMode())
		{
			m_level.Register(this);
		}
	}

	public void OnPlayerGridAlign(Psychobot _player, int _li, int _co)
	{
		if (_li != GlobalLiID || _co != GlobalCoID)
		{
			return;
		}
		if (BtmBlockTrigger.onPlayerTrigger != null)
		{
			BtmBlockTrigger.onPlayerTrigger(eventType, _player);
		}
	}
}
