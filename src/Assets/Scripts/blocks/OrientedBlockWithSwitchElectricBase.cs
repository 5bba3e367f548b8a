/*
 * Drives an oriented block whose activated state follows either a set of matching switches or a
 * tick channel, never both at once: setting a non-None switch ID zeroes TickChannel, and setting a
 * non-zero TickChannel clears the switch ID. OnParamLoaded registers the block for switch
 * notifications or with the tick manager, and the Notify callbacks then write Activated. For
 * switch-driven blocks, a change during play is held back behind a blink whose countdown runs in
 * Update, which writes the pending value again once the countdown expires. Blink state is captured
 * and restored through FrameArchive for rewind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class OrientedBlockWithSwitchElectricBase : BlockSwitchObserver, Observer<BtmTickManager>
{
	public tk2dAnimatedSprite 	m_orientationSprite;
	public tk2dAnimatedSprite 	m_linksCentralSprite;
	public SwitchIcon			m_switchIcon;
	
	// state
	[HideInInspector][SerializeField]bool 					m_bHideSwitchIdIcon;
	[HideInInspector][SerializeField]int 					m_tickChannel;
	[SerializeField][HideInInspector]
	bool[]					m_bTickFrontSignal = new bool[4];
	[HideInInspector][SerializeField]
	protected	string 						m_switchID = BtmBlockSwitch.SwitchIconIDToString[BtmBlockSwitch.SwitchIconID.SquareFill];
	[HideInInspector][SerializeField]
	protected int 							m_switchCount = 1;
	[HideInInspector][SerializeField]
	protected eDirection 					m_direction = eDirection.East;
	[SerializeField][HideInInspector]
	protected bool m_bStartClosed			= false;
	protected bool m_bActivated				= false;
	/// <summary>
	/// Target state of a pending change; while m_bActivationBlink is set, m_bActivated still holds
	/// the old state until the blink ends.
	/// </summary>
	protected bool m_bActivatedDeferred		= false;
	protected bool m_bActivationBlink		= false;
	/// <summary>
	/// m_blinkTimeLeft counts down in Update, and m_blinkTime keeps the starting duration so the
	/// blink phase can be computed as a ratio.
	/// </summary>
	protected float	m_blinkTimeLeft			= 0;
	protected float	m_blinkTime				= 0;
	float			m_timeACtivated			= 0;
	/// <summary>
	/// Distinct switches with this SwitchID that are currently active; Notify compares their count
	/// against SwitchCount.
	/// </summary>
	List<BtmBlockSwitch> m_activatingSwitches = new List<BtmBlockSwitch>();


	[BtmEditorLiveDebugViewData("NumSwitch")]
	public int NumSwitch { get { return m_activatingSwitches.Count; } }

	public bool ReactToSwitch { get { return EnumSwitchID != BtmBlockSwitch.SwitchIconID.None; } }

	[BtmEditorData("EnumSwitchID", "ID of the switch", true)]
	public BtmBlockSwitch.SwitchIconID EnumSwitchID
	{
		// Reading this can write: an m_switchID missing from the lookup is reset to the SquareFill
		// string through SwitchID, which also refreshes the icon, so ReactToSwitch and every other
		// reader can trigger that side effect.
		get 
		{
			// Backward compatibility Fix : si jamais le switch fait reference à une string qui n'est pas un ID, on revient dans la configuration par defaut
			if ( BtmBlockSwitch.StringToSwitchIconID.ContainsKey(m_switchID) )
			{
				return BtmBlockSwitch.StringToSwitchIconID[m_switchID];
			}
			SwitchID = BtmBlockSwitch.SwitchIconIDToString[BtmBlockSwitch.SwitchIconID.SquareFill];
			return BtmBlockSwitch.SwitchIconID.SquareFill;
		}
		set 
		{
			// Unknown enum values fall back to SquareFill. SwitchID's setter already calls
			// _onSwitchIdChanged, so the call below runs it a second time.
			if ( BtmBlockSwitch.SwitchIconIDToString.ContainsKey(value) )
			{
				SwitchID = BtmBlockSwitch.SwitchIconIDToString[value];
			}
			else
			{
				SwitchID = BtmBlockSwitch.SwitchIconIDToString[BtmBlockSwitch.SwitchIconID.SquareFill];
			}
			_onSwitchIdChanged();
		}
	}
	
	[BtmEditorData("SwitchID", "ID of the swicth to react to", "ReactSwitch", false, true)]
	public string SwitchID			
	{
		get {return m_switchID;}
		set { m_switchID = value; _onSwitchIdChanged();}
	}
	[BtmEditorData("HideSwitchIdIcon", "Put ? in place of he Switch Icon")]
	public bool HideSwitchIdIcon	
	{
		get {return m_bHideSwitchIdIcon;}
		set { m_bHideSwitchIdIcon = value; _onSwitchIdChanged(); }
	}
	[BtmEditorData("TickChannel")]
	public int TickChannel
	{ 
		get { return m_tickChannel;} 
		set 
		{	
			// Only a real change is handled. A non-zero channel clears the switch ID; the refresh
			// in _onSwitchIdChanged then leaves TickChannel alone because the ID is None, so the
			// two setters do not loop.
			if ( value != m_tickChannel ){
				m_tickChannel = value;
				if ( m_tickChannel!=0 && EnumSwitchID != BtmBlockSwitch.SwitchIconID.None )
				{
					EnumSwitchID = BtmBlockSwitch.SwitchIconID.None;
				}
			}
		}
	}
	[BtmEditorData("Tick1")]
	public bool Tick1		{ get {_checkAlloc(); return m_bTickFrontSignal[0];} set { _checkAlloc(); m_bTickFrontSignal[0] = value; } }
	[BtmEditorData("Tick2")]
	public bool Tick2		{ get {_checkAlloc(); return m_bTickFrontSignal[1];} set { _checkAlloc(); m_bTickFrontSignal[1] = value; } }
	[BtmEditorData("Tick3")]
	public bool Tick3		{ get {_checkAlloc(); return m_bTickFrontSignal[2];} set { _checkAlloc(); m_bTickFrontSignal[2] = value; } }
	[BtmEditorData("Tick4")]
	public bool Tick4		{ get {_checkAlloc(); return m_bTickFrontSignal[3];} set { _checkAlloc(); m_bTickFrontSignal[3] = value; } }
	
	/// <summary>
	/// Reallocating discards any stored values when the length is wrong, leaving all four signals
	/// false.
	/// </summary>
	void _checkAlloc()
	{
		if ( m_bTickFrontSignal == null || m_bTickFrontSignal.Length != 4 )
		{
			m_bTickFrontSignal = new bool[4];
		}
	}

	/// <summary>
	/// Threshold checked against NumSwitch in Notify: with 2, the block reacts only when the second
	/// matching switch becomes active.
	/// </summary>
	[BtmEditorData("SwitchCount", "Num switch to be activated to trigger reaction")]
	public int SwitchCount
	{
		get {return m_switchCount; }
		set { m_switchCount=value; }
	}
	
	[BtmEditorData("Direction", "Direction of the activation")]
	public eDirection Direction
	{
		get { return m_direction; }
		set { if ( m_direction != value) { m_direction = value; _onDirectionChanged();} }
	}
	public Quaternion rotation
	{
		get
		{
			return ActorBase.getRotation(m_direction);
		}
	}
	public Vector3 transformPos(Vector3 _local)
	{
		return getPos(m_direction, _local);
	}
	public Vector3 getPos(eDirection _dir, Vector3 _offset)
	{
		// East and South negate the local z before rotating, so the same offset lands mirrored for
		// those facings; the result is relative to VisualBase.position.
		switch(_dir)
		{
		case eDirection.East:
		case eDirection.South:
			_offset.z *= -1f;
			break;
		}
		return VisualBase.position + ActorBase.getRotation(_dir) * _offset;
	}

	[BtmEditorData("StartClosed", "Start closed")]
	public bool StartClosed
	{
		get { return m_bStartClosed; }
		set { m_bStartClosed = value; }
	}
	
	public int DeviceDirX	{ get { return ActorBase.Neighbour[(int)m_direction, 0]; } }
	public int DeviceDirY	{ get { return ActorBase.Neighbour[(int)m_direction, 1]; } }
	public bool Activated
	{   
		get { return m_bActivated;}
		set
		{
			// A write passes only when it differs from the current state or a blink is running;
			// the second case lets Update's final write complete the blink even though the value
			// already matches the pending one.
			if ( _allowActivatedChange(value) )
			{
				if ( ReactToSwitch && !Starting )
				{
					// With the level not activated or rewind paused, the change applies at once
					// and no blink is shown.
					if ( (m_level!=null && m_level.Activated==false) || BtmRewind.instance.Paused )
					{
						if ( m_bActivated != value )
						{
							m_bActivatedDeferred = value;
							m_bActivated = value;
							_onActivatedChanged();
							_updateLightActivation();
							return;
						}
					}
					// Starts a blink, or restarts it when the pending value flips mid-blink;
					// requesting the same value again does not reset the timer.
					if ( m_bActivationBlink == false || m_bActivatedDeferred != value)
					{
						m_bActivationBlink = true;
						m_bActivatedDeferred = value;
						m_blinkTimeLeft = BtmMain.Instance.GameplayTable.SwitchActivatedBlockBlinkTime;
						m_blinkTime = m_blinkTimeLeft;
						m_level.SwitchFeedbackLinkManager.AddFeedback(this);
					}
					// While time remains, the visible state is left unchanged. Update calls back
					// here with the pending value once m_blinkTimeLeft reaches zero, and that call
					// takes the else branch.
					if ( m_blinkTimeLeft > 0)
					{
						return;
					}
					else
					{
						m_bActivationBlink = false;
						m_blinkTimeLeft = 0;
						m_bActivatedDeferred = value;
					}      		
				}
				else
				{
					// Blocks not driven by switches, and any write made during Start, change
					// immediately.
					m_bActivatedDeferred = value;
				}
				m_bActivated = m_bActivatedDeferred;
				_onActivatedChanged();
			}
		} 
	}
	
	public override void Init ()
	{
		base.Init ();
		_applyIcon();
	}
	/// <summary>
	/// True only inside Start, so activation set there skips the blink.
	/// </summary>
	protected bool	Starting{get;set;}
	public override void OnParamLoaded ()
	{
		if ( m_level !=null )
		{
			if ( ReactToSwitch )
			{
				m_level.RegisterObserver(this as Observer<BtmBlockSwitch>);
			}
			if ( TickChannel > 0 )
			{
				// Tick registration is skipped in edit mode, so ticks never toggle the block
				// there.
				if (!m_level.IsInEditMode())
				{
					m_level.TickManager.RegisterObserver(this);
				}
			}
		}
	}
	public override void Start ()
	{
		Starting = true;
		base.Start ();
		// Auto activation and StartClosed both set true; when both apply, _allowActivatedChange
		// refuses the second write because the state already matches.
		if ( _needAutoActivate() )
		{
			Activated = true;
		}
		if ( StartClosed )
		{
			Activated = true;
		}

		if ( m_level!=null )
		{
			if ( m_switchIcon!= null)
			{
				m_switchIcon.Visible(ReactToSwitch);
				if ( ReactToSwitch )
				{
					_onSwitchIdChanged();
				}
			}
		}
		Starting = false;
	}
	void _applyIcon()
	{
		if ( m_switchIcon != null)
		{
			m_switchIcon.Type(BtmBlockSwitch.StringToSwitchIconID[SwitchID], true);
		}
	}
	public void Update()
	{
		base.Update();
		if ( m_bActivationBlink )
		{
			m_blinkTimeLeft -= Time.deltaTime;
			if ( m_blinkTimeLeft <= 0)
			{
				Activated = m_bActivatedDeferred;
                _updateLightActivation();
			}
			else
			{
				// The ratio falls from 1 to 0 over the blink, so the sine completes
				// SwitchActivatedBlockBlinkNum periods and the elements show during its positive
				// halves; with 3, they flash three times.
				bool bActivated = Mathf.Sin((m_blinkTimeLeft/m_blinkTime) * BtmMain.Instance.GameplayTable.SwitchActivatedBlockBlinkNum*Mathf.PI*2) > 0;
				_showActivationElements(bActivated);
			}
		}
		if ( Activated && m_linksCentralSprite != null)
		{
			// Pulses the links sprite alpha between 0.5 and 1 with a sine at 5 radians per second
			// of accumulated active time.
			m_linksCentralSprite.color = m_linksCentralSprite.color.a(Mathf.Lerp(0.5f, 1f, Mathf.Sin(m_timeACtivated*5) *0.5f +0.5f));
			m_timeACtivated += Time.deltaTime;
		}
	}
	public override bool IsEditorOrientable ()
	{
		return true;
	}
	public override void OnEditorOrientate (int _dirx, int _diry)
	{
		int dirIndex = ActorBase.DirIdFromDirxDiry(_dirx, _diry);
		Direction = (eDirection)dirIndex;
	}
	
	
	
	void _onSwitchIdChanged()
	{
		if ( EnumSwitchID != BtmBlockSwitch.SwitchIconID.None )
		{
			TickChannel = 0;
		}
		if ( m_switchIcon != null)
		{
			m_switchIcon.InterrogationMark = HideSwitchIdIcon;
			m_switchIcon.Visible(ReactToSwitch);
			if ( ReactToSwitch )
			{ 
				m_switchIcon.Type( BtmBlockSwitch.StringToSwitchIconID[SwitchID], false);
			}
			m_switchIcon.ForceRefreshAnim();
		}
	}
	
	protected virtual bool _needAutoActivate()
	{
		// True only for plain blocks: not switch-driven, no tick channel, a level present and not
		// in edit mode.
		return ReactToSwitch == false && m_level != null && !m_level.IsInEditMode() && TickChannel == 0;
	}

	protected virtual void _onActivatedChanged()
	{
		if ( m_linksCentralSprite != null )
		{
			m_linksCentralSprite.Play(Activated?"On":"Off");
		}
		_updateLightActivation();
	}
    protected void _updateLightActivation()
    {
        if (m_switchIcon != null)
        {
            m_switchIcon.Icon.Visible = true;
            // _setActivated already inverts for StartClosed blocks, so inverting again here makes
            // the light follow whether the switch condition is met rather than the block state.
            if (BtmGameplayTable.Current.SwitchIconFeedbackPlayWhenSwitchActive)
            {
                m_switchIcon.Light(StartClosed ? !Activated : Activated);
            }
            else
            {
                m_switchIcon.Light(Activated);
            }
        }
    }
	protected virtual void _showActivationElements(bool _bActivated)
	{
		if ( m_linksCentralSprite != null)
		{
			m_linksCentralSprite.Visible = _bActivated;
		}
		if ( m_switchIcon != null )
		{
			m_switchIcon.Icon.Visible = _bActivated;
		}
	}
	
	protected virtual void _onDirectionChanged()
	{
		if ( m_orientationSprite != null )
		{
			// The animation table is keyed by one bit per direction: direction index 2 looks up
			// key 4.
			m_orientationSprite.Play(ActorBase.AnimLinkDictionnary[1<<(int)m_direction]);
		}
		if ( m_switchIcon != null )
		{
			m_switchIcon.Direction(m_direction);
		}
	}
	
	
	protected virtual void _onReactToSwitchToSwitchChanged()
	{
		_onSwitchIdChanged();
	}
	
	public override Vector3 GetLinkAnchor()
	{
		return m_switchIcon.Icon.transform.position;
	}

	public override BtmBlockSwitch.SwitchIconID GetSwitchID()
	{
		if(!ReactToSwitch)
			return BtmBlockSwitch.SwitchIconID.None;
		return EnumSwitchID;
	}
	public override void Notify(BtmBlockSwitch _subject)
	{
		if ( ReactToSwitch == false )
			return;
		// Switches are matched by their ID string, so only switches sharing this block's SwitchID
		// count.
		if ( _subject.SwitchID != SwitchID )
			return;

		if ( _subject.IsSwitchActive() )
		{			
			// The Contains check ignores repeated active notifications from the same switch, so
			// each switch counts once toward SwitchCount.
			if ( !m_activatingSwitches.Contains(_subject) )
			{
				m_activatingSwitches.Add(_subject);
				if (SwitchCount <= NumSwitch)
				{
					_setActivated(true);
				}
			}
		}
		else if ( m_activatingSwitches.Contains(_subject))
		{
			m_activatingSwitches.Remove(_subject);
			if (NumSwitch < SwitchCount)
			{
				_setActivated(false);
			}
		}
		// Subclasses hook here for notifications that arrive before the level is activated; this
		// class does nothing.
		if (m_level != null && m_level.Activated == false)
		{
			OnNotifyWhileLevelNotActivated();
		}
	}

	protected virtual void OnNotifyWhileLevelNotActivated()
	{ 
	}

	void _invertActivation()
	{
		// During a blink the pending value is inverted rather than the displayed one, so two quick
		// inversions cancel out.
		if ( m_bActivationBlink )
		{
			Activated = !m_bActivatedDeferred;
		}
		else
		{
			Activated = !Activated;
		}
	}


	public void Notify(BtmTickManager _subject)
	{
		if ( BtmRewind.instance.Paused )
			return;
		// TickChannel is 1-based with 0 meaning none, hence the minus one; the returned tick index
		// selects which of the four configured signals becomes the state.
		Activated = m_bTickFrontSignal[_subject.TickId(TickChannel-1)];
	}

	protected void _setActivated(bool _bActivated)
	{
		// StartClosed blocks invert the requested state, so met switch conditions deactivate them.
		Activated = StartClosed?!_bActivated:_bActivated;
	}

	protected bool _allowActivatedChange(bool nextValue)
	{
		return Activated != nextValue || m_bActivationBlink;
	}

	#region BtmSaveable
	/// <summary>
	/// Per-frame rewind snapshot of the blink state only; m_bActivated itself is not stored here.
	/// </summary>
	public class FrameArchive
	{
		public bool m_bActivationBlink;
		public bool m_bActivatedDeferred		;
		public float	m_blinkTimeLeft			;

		public static int sizeOf
		{
			get { return 11; }
		}
	}

	public override bool useArchive
	{
		get { return true; }
	}
	public override Type archiveType
	{
		get { return typeof(FrameArchive); }
	}
	public override int sizeOf
	{
		get { return FrameArchive.sizeOf; }
	}
	
	public override object Save()
	{
		return new FrameArchive
		{
			m_bActivationBlink = m_bActivationBlink,
			m_bActivatedDeferred = m_bActivatedDeferred,
			m_blinkTimeLeft = m_blinkTimeLeft,
		};
	}
	
	public override void Load(object _frame)
	{
		FrameArchive archive = (FrameArchive)_frame;
		m_bActivationBlink =	archive.m_bActivationBlink	;
		m_bActivatedDeferred =	archive.m_bActivatedDeferred	;
		m_blinkTimeLeft =	archive.m_blinkTimeLeft		;
		// The original blink duration is not archived, so after a load the blink phase is measured
		// against the remaining time.
		m_blinkTime =	m_blinkTimeLeft;
	}
	#endregion

}
