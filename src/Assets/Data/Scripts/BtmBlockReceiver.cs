/*
 * Drives a directional switch block that turns on when a suitable element touches it from the side
 * opposite its facing. OnElementContact only records a pending contact. Each LateUpdate then drops
 * an active state that has no activator and promotes the pending actor once it has settled. It
 * also resets everything if that actor has left the level, and pulses the decoration alpha.
 * Because _updateActivation runs before _updateActivator, an activator promoted in one frame is
 * first tested on the next. The activator reference round-trips through the frame archive.
 */
using System.Collections.Generic;
using UnityEngine;

public class BtmBlockReceiver : BtmBlockSwitch
{
	public class FrameArchiveReceiver : FrameArchive
	{
		public ActorBase m_activator;

		/// <summary>
		/// One reference's worth of bytes, matching the single field above; sizeOf adds it to the
		/// base archive size.
		/// </summary>
		public static int sizeOfFrameArchiveReceiver => global::System.IntPtr.Size;
	}

	public Transform CentralIconPivot;

	public tk2dAnimatedSprite Decoration;

	public tk2dAnimatedSprite m_orientationSprite;

	public tk2dAnimatedSprite m_linksCentralSprite;

	public tk2dSprite m_switchIconSprite;

	protected bool m_bActivated;

	protected ActorBase m_activator;

	[SerializeField]
	[HideInInspector]
	private bool m_reactToAnyElement;

	[SerializeField]
	[HideInInspector]
	private eElement m_reactElement;

	private const float GlowSpeed = 10f;

	/// <summary>
	/// Tints applied to MainColor in AnyElement mode; its keys are exactly the four elements
	/// _elementCompatible accepts there, so the lookup in _updateActivation finds any contact
	/// recorded in that mode.
	/// </summary>
	private static Dictionary<eElement, Color> ElementColor = new Dictionary<eElement, Color>
	{
		{
			eElement.Air,
			Color.white
		},
		{
			eElement.HighVoltageBeam,
			new Color(0.08235294f, 0.78431374f, 0.9254902f)
		},
		{
			eElement.LaserBeam,
			new Color(0.96862745f, 0.02745098f, 0.047058824f)
		},
		{
			eElement.Fire,
			new Color(0.92156863f, 0.21960784f, 0.015686275f)
		}
	};

	/// <summary>
	/// Counts LateUpdates in which a pending block contact stands still; it must exceed one, so two
	/// such frames, and only _unaffect resets it.
	/// </summary>
	private int m_contactFrameCounter;

	private bool m_bCanCheckActivation;

	/// <summary>
	/// Pending contact from OnElementContact; it becomes m_activator once settled, while its
	/// element and offset below feed the direction test.
	/// </summary>
	private ActorBase m_actorContactDeffered;

	private eElement m_actorElementDeffered;

	private int m_activatorDeferredDirx;

	private int m_activatorDeferredDiry;

	[HideInInspector]
	[SerializeField]
	protected eDirection m_direction = eDirection.East;

	[HideInInspector]
	[SerializeField]
	private Color m_mainColor = Color.white;

	[BtmEditorData(BtmEditorDataAttribute.eValueType.Direction, "Direction of the activation")]
	public eDirection Direction
	{
		get
		{
			return m_direction;
		}
		set
		{
			if (m_direction != value)
			{
				_resolveDirectionAndLinksCollision(m_direction, value);
				m_direction = value;
				_onDirectionChanged();
			}
		}
	}

	public Quaternion rotation => ActorBase.getRotation(m_direction);

	public Vector3 transformPos(Vector3 _local)
	{
		return base.transform.position + rotation * _local;
	}

	public bool Activated
	{
		get
		{
			return m_bActivated;
		}
		set
		{
			if (m_bActivated != value)
			{
				m_bActivated = value;
				_onActivatedChanged();
				// The base switch follows this flag through manual activation.
				_setManualActivation(m_bActivated);
			}
		}
	}

	private void _resolveDirectionAndLinksCollision(eDirection _oldDir, eDirection _newDir)
	{
	}

	[BtmEditorData(BtmEditorDataAttribute.eValueType.Bool, "AnyElement")]
	public bool AnyElement
	{
		get
		{
			return m_reactToAnyElement;
		}
		set
		{
			m_reactToAnyElement = value;
		}
	}

	[BtmEditorData(BtmEditorDataAttribute.eValueType.ElementSelector, "ReactionElement")]
	public eElement ReactionElement
	{
		get
		{
			return m_reactElement;
		}
		set
		{
			m_reactElement = value;
		}
	}

	[BtmEditorData(BtmEditorDataAttribute.eValueType.Color, "MainColor")]
	public Color MainColor
	{
		get
		{
			return m_mainColor;
		}
		set
		{
			if (m_mainColor != value)
			{
				m_mainColor = value;
				_onMainColorChanged();
			}
		}
	}

	public override void Start()
	{
		base.Start();
		// The Activated setter only redraws on a change, so the initial state is drawn here once.
		_onActivatedChanged();
	}

	protected void _onMainColorChanged()
	{
		Decoration.color = MainColor;
	}

	public override void Init()
	{
		base.Init();
		_setRequireManualActivation(true);
	}

	private void LateUpdate()
	{
		_updateActivation();
		_updateActivator();
		_checkUnactiveAuto();
		_updateGlowing();
	}

	protected void _onDirectionChanged()
	{
		if (m_orientationSprite != null)
		{
			// Animation names are keyed by a one-bit mask of the direction index; Decoration plays
			// the same name with a _light suffix.
			m_orientationSprite.Play(ActorBase.AnimLinkDictionnary[1 << (int)m_direction]);
		}
		Decoration.Play(ActorBase.AnimLinkDictionnary[1 << (int)m_direction] + "_light");
		CentralIconPivot.localEulerAngles = new Vector3(0f, 0f, ActorBase.DirAngleZ[(int)m_direction]);
		if (m_switchIcon != null)
		{
			m_switchIcon.Direction(m_direction);
		}
	}

	protected void _onActivatedChanged()
	{
		if (m_linksCentralSprite != null)
		{
			m_linksCentralSprite.Play(Activated ? "On" : "Off");
		}
		Decoration.Visible = Activated;
	}

	protected bool _needAutoActivate()
	{
		return false;
	}

	private void _updateGlowing()
	{
		if (Activated && Decoration)
		{
			// Alpha swings between 0.8 and 1: sin*0.5+0.5 spans 0..1, and at GlowSpeed 10 one
			// cycle takes about 0.63 seconds.
			Decoration.color = Decoration.color.a(Mathf.Lerp(0.8f, 1f, Mathf.Sin(Time.time * GlowSpeed) * 0.5f + 0.5f));
		}
	}

	protected void _checkUnactiveAuto()
	{
		// A pending actor whose Level is null has left the level, so all contact state is cleared
		// and the receiver turns off.
		if (m_actorContactDeffered != null && m_actorContactDeffered.Level == null)
		{
			_unactive();
		}
	}

	protected void _updateActivator()
	{
		// Block contacts wait for two standing, non-shaking frames; the counter is not reset while
		// the block moves, only by _unaffect.
		if (m_actorContactDeffered != m_activator && m_actorContactDeffered is BtmBlockBase)
		{
			BtmBlockBase btmBlockBase = (BtmBlockBase)m_actorContactDeffered;
			if (btmBlockBase != null && btmBlockBase.Standing && !btmBlockBase.Shaking)
			{
				m_contactFrameCounter++;
				if (m_contactFrameCounter > 1)
				{
					m_bCanCheckActivation = true;
					m_activator = m_actorContactDeffered;
				}
			}
		}
		else if (m_actorContactDeffered != m_activator && m_actorContactDeffered is Slime)
		{
			Slime slime = (Slime)m_actorContactDeffered;
			if (slime != null && slime.MoveState != Character.eMoveState.Falling)
			{
				m_bCanCheckActivation = true;
				m_activator = m_actorContactDeffered;
			}
		}
	}

	protected void _updateActivation()
	{
		// Any active state without an activator, as after a sourceless contact or _unaffect, is
		// switched off here.
		if (Activated && m_activator == null)
		{
			Activated = false;
		}
		else
		{
			if (!m_bCanCheckActivation)
			{
				return;
			}
			if (!Activated)
			{
				if (AnyElement)
				{
					MainColor = ElementColor[m_actorElementDeffered];
				}
				// The contact offset must match the opposite direction's neighbour offset on one
				// axis and never have opposite sign on either: if that offset were (1,0), a
				// contact of (1,0) passes, (-1,0) fails on the x product -1, and (0,1) matches no
				// axis.
				int oppositeDirId = ActorBase.m_OppositeNSWE[(int)Direction];
				int dirx = ActorBase.Neighbour[oppositeDirId, 0];
				int diry = ActorBase.Neighbour[oppositeDirId, 1];
				if (dirx == m_activatorDeferredDirx || diry == m_activatorDeferredDiry)
				{
					if (dirx * m_activatorDeferredDirx >= 0 && diry * m_activatorDeferredDiry >= 0)
					{
						Activated = true;
					}
				}
				// While the receiver stays off, the activator gets a neutral reaction every frame,
				// whether or not the direction test passed.
				if (m_activator != null)
				{
					m_activator.OnElementContactReaction(this, eElement.Neutral);
				}
			}
		}
	}

	public override bool IsEditorOrientable()
	{
		return true;
	}

	public override void OnEditorOrientate(int _dirx, int _diry)
	{
		Direction = (eDirection)ActorBase.DirIdFromDirxDiry(_dirx, _diry);
	}

	public override void OnElementContact(ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry)
	{
		if (_elementCompatible(_element))
		{
			// Later compatible contacts overwrite the pending one; a null source has nothing to
			// settle, so checking starts at once.
			m_actorContactDeffered = _sourceOrNil;
			m_actorElementDeffered = _element;
			m_activatorDeferredDirx = _dirx;
			m_activatorDeferredDiry = _diry;
			if (_sourceOrNil == null)
			{
				m_bCanCheckActivation = true;
			}
		}
	}

	public override void OnElementContactEnd(ActorBase _sourceOrNil, eElement _element)
	{
		// Only the current activator or the pending actor can end the contact; other sources are
		// ignored.
		if (_elementCompatible(_element) && (m_activator == _sourceOrNil || m_actorContactDeffered == _sourceOrNil))
		{
			_unactive();
		}
	}

	protected void _unactive()
	{
		_unaffect();
		Activated = false;
	}

	protected void _unaffect()
	{
		m_contactFrameCounter = 0;
		m_bCanCheckActivation = false;
		m_actorContactDeffered = null;
		m_actorElementDeffered = eElement.Neutral;
		m_activatorDeferredDirx = 0;
		m_activatorDeferredDiry = 0;
		m_activator = null;
	}

	protected bool _elementCompatible(eElement _element)
	{
		if (AnyElement)
		{
			return _element == eElement.HighVoltageBeam || _element == eElement.LaserBeam || _element == eElement.Air || _element == eElement.Fire;
		}
		return _element == ReactionElement;
	}

	public override bool useArchive => true;

	public override global::System.Type archiveType => typeof(FrameArchiveReceiver);

	public override int sizeOf => FrameArchiveReceiver.sizeOfFrameArchiveReceiver + FrameArchive.sizeOf;

	public override object Save()
	{
		FrameArchiveReceiver frameArchiveReceiver = new FrameArchiveReceiver();
		SaveCommon(frameArchiveReceiver);
		frameArchiveReceiver.m_activator = m_activator;
		return frameArchiveReceiver;
	}

	public override void Load(object _frame)
	{
		FrameArchiveReceiver frameArchiveReceiver = (FrameArchiveReceiver)_frame;
		// The activator is restored before the base load, then Activated is recomputed from the
		// restored switch state so flag and visuals agree.
		m_activator = frameArchiveReceiver.m_activator;
		base.Load(_frame);
		Activated = IsSwitchActive();
	}
}
