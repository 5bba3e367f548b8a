/*
 * Drives a level switch block: its state is on when every direction marked activable has been
 * activated, or, in manual mode, when a manual flag is set. Subclasses feed input through
 * _setActivatedDir and _setManualActivation, and each change of the combined state goes through
 * _switchActiveChanged. That method updates the center sprite, notifies the level's observers and
 * runs _onSwitchActiveChanged, which lights the icon, plays feedback and starts a blink that
 * Update plays out. The switch ID is stored as a string and kept valid against static lookup
 * tables. Save and Load snapshot the runtime activation state in a FrameArchive.
 */
using UnityEngine;
using System.Collections.Generic;
using System;




public class BtmBlockSwitch : BtmBlockBase
{
    /// <summary>
    /// Each value is a key in the static tables below, and None also turns off manual activation in
    /// _setManualActivation.
    /// </summary>
    public enum SwitchIconID
    {
        None = 0,
        TriangleFill,
        SquareFill,
        MoonFill,
        DiamondFill,
        SunFill,
        CircleFill,
        CrossFill,
        CirclesFill
    }

	/// <summary>
	/// When set, this animated sprite plays "On" or "Off" on each state change and takes priority
	/// over the color sprite below.
	/// </summary>
	public tk2dAnimatedSprite	m_spriteIconCenter;
	public tk2dSprite			m_colorSpriteIconCenterOrNil;
	public SwitchIcon			m_switchIcon;
	public Color				m_colorSpriteIconCenterOn = Color.white;
	public Color				m_colorSpriteIconCenterOff = Color.white;

	
	/// <summary>
	/// The first two tables are inverses of each other, and the properties convert through both, so
	/// any entry added to one must also be added to the other.
	/// </summary>
	static public Dictionary<string, SwitchIconID>	StringToSwitchIconID;
	static public Dictionary<SwitchIconID, string>	SwitchIconIDToString;
	static public Dictionary<SwitchIconID, string>	SwitchIconIDToAnimName;
	/// <summary>
	/// The static constructor runs before any instance field initializer, so m_switchID's
	/// initializer can read SwitchIconIDToString safely.
	/// </summary>
	static BtmBlockSwitch()
	{
		StringToSwitchIconID = new Dictionary<string, SwitchIconID>();
		StringToSwitchIconID.Add("None",		SwitchIconID.None);
		StringToSwitchIconID.Add("Red",			SwitchIconID.TriangleFill);
		StringToSwitchIconID.Add("Blu",			SwitchIconID.SquareFill);
		StringToSwitchIconID.Add("Yellow",		SwitchIconID.MoonFill);
		StringToSwitchIconID.Add("Black",		SwitchIconID.DiamondFill);
		StringToSwitchIconID.Add("Green",		SwitchIconID.SunFill);
		StringToSwitchIconID.Add("DiamondFill",	SwitchIconID.CircleFill);
		StringToSwitchIconID.Add("CircleFill",	SwitchIconID.CrossFill);
		StringToSwitchIconID.Add("CrossFill",	SwitchIconID.CirclesFill);

		
		SwitchIconIDToString = new Dictionary<SwitchIconID, string>();
		SwitchIconIDToString.Add(SwitchIconID.None,			"None");
		SwitchIconIDToString.Add(SwitchIconID.TriangleFill,	"Red");
		SwitchIconIDToString.Add(SwitchIconID.SquareFill,	"Blu");
		SwitchIconIDToString.Add(SwitchIconID.MoonFill,		"Yellow");
		SwitchIconIDToString.Add(SwitchIconID.DiamondFill,	"Black");
		SwitchIconIDToString.Add(SwitchIconID.SunFill,		"Green");
		SwitchIconIDToString.Add(SwitchIconID.CircleFill,	"DiamondFill");
		SwitchIconIDToString.Add(SwitchIconID.CrossFill,	"CircleFill");
		SwitchIconIDToString.Add(SwitchIconID.CirclesFill,	"CrossFill");
		
		SwitchIconIDToAnimName = new Dictionary<SwitchIconID,string>();
		SwitchIconIDToAnimName.Add(SwitchIconID.None,			"0");
		SwitchIconIDToAnimName.Add(SwitchIconID.TriangleFill,	"0");
		SwitchIconIDToAnimName.Add(SwitchIconID.SquareFill,		"1");
		SwitchIconIDToAnimName.Add(SwitchIconID.MoonFill,		"2");
		SwitchIconIDToAnimName.Add(SwitchIconID.DiamondFill,	"3");
		SwitchIconIDToAnimName.Add(SwitchIconID.SunFill,		"4");
		SwitchIconIDToAnimName.Add(SwitchIconID.CircleFill,		"5");
		SwitchIconIDToAnimName.Add(SwitchIconID.CrossFill,		"6");
		SwitchIconIDToAnimName.Add(SwitchIconID.CirclesFill,	"7");
	}
	

	[SerializeField]
	private string			m_switchID							= SwitchIconIDToString[SwitchIconID.TriangleFill];
	[BtmEditorData("EnumSwitchID", "ID of the switch", true, false)]
	public SwitchIconID EnumSwitchID
	{
		get
		{
			// A serialized string unknown to the table is repaired through the SwitchID setter,
			// which also refreshes the icon, before the lookup.
			if (!StringToSwitchIconID.ContainsKey(m_switchID))
				SwitchID = SwitchIconIDToString[SwitchIconID.TriangleFill];
			return StringToSwitchIconID[m_switchID];
		}
		set
		{
			// Any enum value missing from the table falls back to TriangleFill's string rather
			// than throwing.
			if (SwitchIconIDToString.ContainsKey(value))
				SwitchID = SwitchIconIDToString[value];
			else 
				SwitchID = SwitchIconIDToString[SwitchIconID.TriangleFill];
		}
	}
	
	[BtmEditorData("SwitchID", false, true)]
	public string			SwitchID
	{
		get
		{
			return m_switchID;
		}
		set
		{
			// An unknown string is replaced with TriangleFill's string, so m_switchID always stays
			// a key of StringToSwitchIconID after this setter.
			m_switchID = value;
			if (!StringToSwitchIconID.ContainsKey(m_switchID))
				m_switchID = SwitchIconIDToString[SwitchIconID.TriangleFill];
			_applyIcon();
		}
	}

	[HideInInspector]
	[SerializeField]
	private bool			m_bHideSwitchIdIcon					= false;
	[BtmEditorData("HideSwitchIdIcon", "Put ? in place of he Switch Icon")]
	public bool				HideSwitchIdIcon					
	{
		get { return m_bHideSwitchIdIcon; }
		set 
		{ 
			m_bHideSwitchIdIcon = value; 
			_applyIcon();
		}
	}

	
	/// <summary>
	/// Pushes the hide flag and the ID to the icon and forces its animation to refresh, and does
	/// nothing when no icon is assigned.
	/// </summary>
	private void _applyIcon()
	{
		if (m_switchIcon != null)
		{
			m_switchIcon.InterrogationMark = HideSwitchIdIcon;
			m_switchIcon.Type(StringToSwitchIconID[SwitchID]);
			m_switchIcon.ForceRefreshAnim();
		}
	}
#region Activation
	[SerializeField]
	[HideInInspector]
	private bool			m_bToggleActivation					= false;
	/// <summary>
	/// Per-direction latches for one-shot mode, indexed like the direction arrays, saved in
	/// FrameArchive and cleared in Start.
	/// </summary>
	bool[]					m_bActivatedAtLeastOneTime			= new bool[4];

	[BtmEditorData("ToggleActivation","The switch will instant toggle each time you pass an element throught it")]
	public bool				ToggleActivation
	{
		get { return m_bToggleActivation; }
		set 
		{ 
			m_bToggleActivation = value;
			_onToggleActivationChanged();
		}
	}
	

	[HideInInspector]
	[SerializeField]
	private bool			m_bAllowLinkFeedback				= true;
	[BtmEditorData("AllowLinkFeedback","The switch will send a feedback that link it to the device it activates")]
	public bool AllowLinkFeedback
	{
		get { return m_bAllowLinkFeedback; }
		set { m_bAllowLinkFeedback = value; }
	}
	
	[SerializeField]
	[HideInInspector]
	private bool			m_bOneShotActivation				= false;
	[BtmEditorData("OneShot")]
	public bool				OneShotActivation
	{
		get { return m_bOneShotActivation; }
		set { m_bOneShotActivation = value; }
	}


	/// <summary>
	/// Index layout: 0 north, 1 south, 2 west, 3 east; note that the E and W properties use indices
	/// 3 and 2.
	/// </summary>
	[SerializeField]
	private bool[]			m_activableDirs						= new bool[4];
	[BtmEditorData("N", "North activation")]
	public bool				ActivableN
	{
		get { _checkAlloc(); return m_activableDirs[0]; }
		set { _checkAlloc(); m_activableDirs[0] = value; _onActivableDirChanged(0); }
	}
	[BtmEditorData("S", "South activation")]
	public bool				ActivableS
	{
		get { _checkAlloc(); return m_activableDirs[1]; }
		set { _checkAlloc(); m_activableDirs[1] = value; _onActivableDirChanged(1); }
	}
	[BtmEditorData("E", "East activation")]
	public bool				ActivableE
	{
		get { _checkAlloc(); return m_activableDirs[3]; }
		set { _checkAlloc(); m_activableDirs[3] = value; _onActivableDirChanged(3); }
	}
	[BtmEditorData("W", "West activation")]
	public bool				ActivableW
	{
		get { _checkAlloc(); return m_activableDirs[2]; }
		set { _checkAlloc(); m_activableDirs[2] = value; _onActivableDirChanged(2); }
	}
	private void _checkAlloc()
	{
		// A serialized array may come back null or with another length, so this step restores
		// exactly four entries while keeping the existing values.
		if (m_activableDirs == null)
			m_activableDirs = new bool[4];
		else if (m_activableDirs.Length != 4)
			Array.Resize(ref m_activableDirs, 4);
	}

	


	/// <summary>
	/// Runtime-only activation state per direction, using the same index layout as m_activableDirs.
	/// </summary>
	private bool[]			m_activatedDirs						= new bool[4];
	public override void Init()
	{
		base.Init();
		_applyIcon();
	}

	// Use this for initialization
	public override void Start ()
	{
		base.Start();
		// set sprite according
		if (m_colorSpriteIconCenterOrNil != null)
			m_colorSpriteIconCenterOrNil.color = (IsSwitchActive() ? m_colorSpriteIconCenterOn : m_colorSpriteIconCenterOff);
		
		// Only switches in play mode register with the level.
		if (m_level != null && !m_level.IsInEditMode())
			m_level.AddSwitch(this);
		
		
		System.Array.Clear(m_bActivatedAtLeastOneTime, 0, m_bActivatedAtLeastOneTime.Length);
	}
#endregion
	
	/// <summary>
	/// When true, IsSwitchActive ignores directions and returns only m_bManuallyActivated.
	/// </summary>
	private bool			m_bRequireManualActivation			= false;
	private bool			m_bManuallyActivated				= false;

	
	protected bool			m_bActivatedDeferred				= false;
	
	
	protected bool			m_bActivationBlink					= false;
	protected float			m_blinkTimeLeft						= 0.0f;
	protected float			m_blinkTime							= 0.0f;
	
	protected override void Update()
	{
		base.Update();
	
		// During a blink, icon visibility follows the sign of a sine of the remaining fraction, so
		// the blink runs SwitchActivatedBlockBlinkNum full periods, each half shown and half
		// hidden. With 3 periods over 1.5 s, each period lasts 0.5 s. The icon is shown for good
		// at the end.
		if (m_bActivationBlink)
		{
			m_blinkTimeLeft -= Time.deltaTime;
			if (m_blinkTimeLeft <= 0)
			{
				_showActivationElements(true);
				m_bActivationBlink = false;
			}
			else
			{
				_showActivationElements((Mathf.Sin(m_blinkTimeLeft / m_blinkTime * BtmMain.Instance.GameplayTable.SwitchActivatedBlockBlinkNum * 2 * Mathf.PI) > 0));
			}
		}
	}

	protected virtual void _showActivationElements(bool _bActivated)
	{
		if (m_switchIcon != null)
		{
			m_switchIcon.Icon.Visible = _bActivated;
		}
	}

	
	protected bool _getActivableDir(int _dirId)
	{
		_checkAlloc();
		return m_activableDirs[_dirId];
	}
	protected bool _getActivatedDir(int _dirId)
	{
		return m_activatedDirs[_dirId];
	}
	
	protected void _setRequireManualActivation(bool _bRequireManualActivation)
	{
		m_bRequireManualActivation = _bRequireManualActivation;
	}
	
	/// <summary>
	/// Ignored when the ID is None, in edit mode, outside manual mode, or when the value is
	/// unchanged.
	/// </summary>
	protected void _setManualActivation(bool _bActivated)
	{
		if (EnumSwitchID == SwitchIconID.None)
			return;
		if (m_level != null && !m_level.IsInEditMode() && m_bRequireManualActivation)
			if (_bActivated != m_bManuallyActivated)
			{
				m_bManuallyActivated = _bActivated;
				_switchActiveChanged(_bActivated);
			}
	}
	
	protected void _setActivatedDir(int _dirId, bool _bActivate, bool _bForce)
	{
		// In one-shot mode, the first unforced call per direction sets the latch even if it
		// changes nothing, and later unforced calls for that direction are dropped.
		if (!_bForce && OneShotActivation)
		{
			if (m_bActivatedAtLeastOneTime[_dirId])
				return;
			m_bActivatedAtLeastOneTime[_dirId] = true;
		}
				
		// Forcing reapplies the value and reruns the hook even when it is unchanged. Observers are
		// notified only if the combined state actually flips, and never in edit mode.
		if (_bForce || m_activatedDirs[_dirId] != _bActivate)
		{
		
			bool bSwitchActiveOld = IsSwitchActive();
			m_activatedDirs[_dirId] = _bActivate;
			bool bSwitchActiveNew = IsSwitchActive();
			
			_onActivatedDirChanged(_dirId);
			
			if (bSwitchActiveNew != bSwitchActiveOld && m_level != null && !m_level.IsInEditMode())
				_switchActiveChanged(bSwitchActiveNew);
		}
	}

	protected virtual void _onToggleActivationChanged()
	{
	}
	protected virtual void _onActivableDirChanged(int _dir)
	{
	}
	protected virtual void _onActivatedDirChanged(int _dir)
	{
	}
	protected virtual void _onSwitchActiveChanged(bool _isActive)
	{
		if (m_switchIcon != null)
			m_switchIcon.Light(_isActive);
		
		_playActivationFeedback(_isActive);
		
		// Restarts the blink unless one is already running toward the same state. If the
		// configured blink time is zero or less, the code below clears the blink at once. For
		// example, with a time of 0, m_blinkTimeLeft stays 0, so no blink is shown.
		if (!m_bActivationBlink || m_bActivatedDeferred != _isActive)
		{
			m_bActivationBlink		= true;
			m_bActivatedDeferred	= _isActive;
			m_blinkTimeLeft			= BtmMain.Instance.GameplayTable.SwitchActivatedBlockBlinkTime;
			m_blinkTime				= m_blinkTimeLeft;
		}
		
		if (m_blinkTimeLeft > 0)
			return;
		
		m_bActivationBlink		= false;
		m_blinkTimeLeft			= 0.0f;
		m_bActivatedDeferred	= _isActive;
	}
	
	protected virtual void _playActivationFeedback(bool _isActive)
	{
		FeedbackOneshot feedback = (_isActive ? FeedbackBank.block.switchOn : FeedbackBank.block.switchOff);
		Manager.feedback.play(feedback, getScreen(),transform.position, this);
	}

	/// <summary>
	/// Expects m_level to be non-null because it notifies the level's observers. The virtual hook
	/// runs last, after the sprite update.
	/// </summary>
	private void _switchActiveChanged(bool _isActive)
	{
		if (m_spriteIconCenter != null)
		{
			m_spriteIconCenter.Play(_isActive ? "On" : "Off");
		}
		else if (m_colorSpriteIconCenterOrNil != null)
		{
			m_colorSpriteIconCenterOrNil.color = _isActive ? m_colorSpriteIconCenterOn : m_colorSpriteIconCenterOff;
		}
		
		m_level.NotifyObservers(this);

		_onSwitchActiveChanged(_isActive);
	}
	
	public bool IsSwitchActive()
	{
		// In direction mode the switch is active when no activable direction is left unactivated.
		// With none activable it is active, and with N and E activable but only N activated it is
		// inactive.
		if (m_bRequireManualActivation)
			return m_bManuallyActivated;
		
		for (int i = 0; i < 4; ++i)
		{
			if (m_activableDirs[i] && !m_activatedDirs[i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the icon's position when there is one, and otherwise the block's own position.
	/// </summary>
	public Vector3 GetLinkAnchor()
	{
		if (m_switchIcon == null || m_switchIcon.Icon == null)
			return position;
		return m_switchIcon.Icon.transform.position;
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
		FrameArchive archive = new FrameArchive();
		SaveCommon(archive);
		return archive;
	}

	protected void SaveCommon(FrameArchive frame)
	{
		// Copies into the archive's own preallocated arrays, so the snapshot does not share arrays
		// with the live block.
		Array.Copy(m_activatedDirs, frame.m_activatedDirs, 4);
		frame.m_bManuallyActivated = m_bManuallyActivated;
		Array.Copy(m_bActivatedAtLeastOneTime, frame.m_bActivatedAtLeastOneTime, 4);
	}

	public override void Load(object _frame)
	{
		FrameArchive frame = (FrameArchive)_frame;
		// The state is compared before and after restore. A flip runs the full change path,
		// including feedback and blink, while no flip only notifies observers.
		bool wasActive = IsSwitchActive();
		Array.Copy(frame.m_activatedDirs, m_activatedDirs, 4);
		m_bManuallyActivated = frame.m_bManuallyActivated;
		Array.Copy(frame.m_bActivatedAtLeastOneTime, m_bActivatedAtLeastOneTime, 4);
		bool isActive = IsSwitchActive();
		if (wasActive != isActive)
			_switchActiveChanged(IsSwitchActive());
		else
			m_level.NotifyObservers(this);
		
		// Calls the hook for all four direction indices so that subclasses refresh every
		// direction's visuals after a restore.
		_onActivatedDirChanged(0);
		_onActivatedDirChanged(3);
		_onActivatedDirChanged(1);
		_onActivatedDirChanged(2);
	}

	public class FrameArchive
	{
		public bool m_bManuallyActivated;
		public bool[] m_activatedDirs = new bool[4];
		public bool[] m_bActivatedAtLeastOneTime = new bool[4];

		public static int sizeOf
		{
			// Counts one manual flag plus four entries in each of the two direction arrays.
			get { return 1 + 4 + 4; }
		}
	}
}
