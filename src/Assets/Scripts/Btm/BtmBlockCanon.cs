/*
 * Implements a grid cannon block that pulls an actor in from the cell it faces, holds it hidden,
 * and fires it out in a chosen direction. Contacts, block moves and orientation changes call
 * _attract, which only queues the actor. LateUpdateManaged then runs the queued attract, grab
 * check and reject once per frame. State changes go through _goToState, whose enter and leave
 * handlers drive animations, arrows and the trail shown in front of the canon. m_orientationTarget
 * changes at once when a rotation starts, while m_orientationInput catches up only when the
 * rotation finishes. Save and Load snapshot the actor inside, the state and the facing for rewind.
 */
using System.Collections;
using UnityEngine;

public class BtmBlockCanon : BtmBlockBase, IAttractor, IBlockMoveHandler {
	public enum eCanonState {
		Unknown = 0,
		Empty,
		Loaded,
		Attracting,
		Rejecting
	};

	public enum eCanonType {
		ManualFourDir = 0,
		ManualOneDir,
		AutoOneDir
	};

	/// <summary>
	/// Actors whose ID equals this value are cast to Psychobot and follow the player paths in
	/// _attract, _realAttract and LateUpdateManaged.
	/// </summary>
	private const int	PsychobotID = 16;
	public	CircleTrailItem	CircleTrailItemPrefab;
	public	GameObject		CanonPrefab;
	private	static	Vector3	CanonPrefabScale = new Vector3(2f, 2f, 0.01f);
	private	static	Vector3	CanonPrefabOriantion = new Vector3(0f, 0f, -90f);

	/// <summary>
	/// Rewind snapshot written by Save and restored by Load; it holds only the actor reference, the
	/// state and the facing.
	/// </summary>
	public class FrameArchive {
		public ActorBase	m_actorInside;
		public eCanonState	m_canonState;
		public eDirection	m_orientationTarget;

		/// <summary>
		/// Counted as one pointer for the actor reference plus two ints for the enum fields.
		/// </summary>
		public static int	sizeOf { get { return 0
				+ System.IntPtr.Size	//m_actorInside
				+ sizeof(int)			//m_canonState
				+ sizeof(int);			//m_orientationTarget
		} }
	}

	protected ActorBase				m_actorInside;
	protected eCanonState			m_canonState;

	[HideInInspector][SerializeField]
	private eDirection				m_startDirection;
	/// <summary>
	/// Direction the next _tryReject fires toward; it is read only when m_bTryRejectThisFrame is
	/// set.
	/// </summary>
	protected eDirection			m_tryRejectOrientation	= eDirection.Unknown;

	[HideInInspector][SerializeField]
	private eCanonType				m_canonType;

	/// <summary>
	/// Facing the visual has reached; it differs from m_orientationTarget only while a rotation
	/// tween is running.
	/// </summary>
	protected eDirection			m_orientationInput		= eDirection.Unknown;
	protected eDirection			m_orientationTarget		= eDirection.Unknown;

	private Vector2					m_collectOrigin			= Vector2.zero;
	/// <summary>
	/// Actor queued by _attract and consumed by _realAttract in the next LateUpdateManaged; null
	/// means nothing is pending.
	/// </summary>
	private ActorBase				m_attractDeferred;
	protected bool					m_bCheckManualGrabThisFrame = false;
	protected bool					m_bTryRejectThisFrame	= false;
	/// <summary>
	/// True while the press began on the canon's own cell; while it is set, the pointer steers
	/// orientation and the reject arrows are shown.
	/// </summary>
	protected bool					m_bRejectFocus			= false;

	protected	GameObject			m_prefabInstance;
	protected	Canon				m_prefabCanon;
	protected	Animation			m_prefabAnim;

	private	FeedbackManager.LoopInstance	m_arrowFeedback = null;

	private	CircleTrail						m_circleTrailFeedback = null;

	private CanonAnimationPlayer			m_animationPlayer;

	[HideInInspector][SerializeField]
	protected float					m_rotationSpeed = 2;

	[HideInInspector][SerializeField]
	protected float					m_shakeSpeed = 0.1f;
	[SerializeField][HideInInspector]
	protected Vector3				m_shakeScale = Vector3.one;
	[HideInInspector][SerializeField]
	protected iTween.EaseType		m_shakeEaseType = iTween.EaseType.linear;

	#region anchors
	float IAttractor.GetAnchorX( ActorBase _requester ) {
		return	m_prefabCanon.AttractionPoint.positionX();
	}

	float IAttractor.GetAnchorY( ActorBase _requester ) {
		return	m_prefabCanon.AttractionPoint.positionY();
	}

	void IAttractor.SetAttractionSource( float _x, float _y ) {
		m_collectOrigin.x = _x;
		m_collectOrigin.y = _y;
	}

	float IAttractor.GetAttractionSourceX() {
		return	m_collectOrigin.x;
	}

	float IAttractor.GetAttractionSourceY() {
		return	m_collectOrigin.y;
	}

	/// <summary>
	/// An actor delivered while it is already recorded as inside only has its queued reject
	/// cancelled, because _setActorInside(null) does not clear m_actorInside. It is then loaded
	/// again through HandleEnter.
	/// </summary>
	void IAttractor.Collect( ActorBase _actor, int _dirx, int _diry ) {
		if ( m_actorInside == _actor )
		{
			_setActorInside(null);
		}
		HandleEnter(_actor);
	}
	#endregion

	#region block move handler
	void IBlockMoveHandler.UpdateHandleBlockMoveArea() {
	}

	/// <summary>
	/// Accepts a moving block only while Empty, only if the block is player-collectable, and only
	/// if it lies within one cell on each axis in the direction the canon targets. For example, a
	/// block one column over on the same line gives DirIdFromDirxDiry(1, 0), which must equal
	/// m_orientationTarget.
	/// </summary>
	bool IBlockMoveHandler.CanHandleBlockMove(BtmBlockBase _block, MoveInfo _moveInfo, out int _dirx, out int _diry) {
		_dirx = 0;
		_diry = 0;
		if ( _block.IsPlayerCollectable() == false )
		{
			return	false;
		}
		if ( m_canonState == eCanonState.Empty )
		{
			int	deltaCoID = _block.GlobalCoID - GlobalCoID;
			int deltaLiID = _block.GlobalLiID - GlobalLiID;
			if ( deltaCoID * deltaCoID <= 1 && deltaLiID * deltaLiID <= 1 ) {
				if ( (int)m_orientationTarget == ActorBase.DirIdFromDirxDiry( deltaCoID, deltaLiID ) ) {
					return	true;
				}
			}
		}
		return	false;
	}

	/// <summary>
	/// The move is only queued; the real attract happens in LateUpdateManaged.
	/// </summary>
	void IBlockMoveHandler.HandleBlockMove(BtmBlockBase _block, int _dirx, int _diry) {
		_attract(_block, false);
	}
	#endregion

	#region debug
	[BtmEditorLiveDebugViewData("Inside Actor")]
	public string DBG_InsideActor { get {
		return	m_actorInside == null ? "none" : m_actorInside.name;
	} }

	[BtmEditorLiveDebugViewData("Canon State")]
	public string DBG_CanonState{ get {
		return	m_canonState.ToString();
	} }

	#endregion

	#region tweaks

	[BtmEditorLiveTweakData("RotationSpeed")]
	public float RotationSpeed
	{
		get { return m_rotationSpeed; }
		set { m_rotationSpeed = value; }
	}

	[BtmEditorLiveTweakData("ShakeSpeed")]
	public float Speed
	{
		get { return m_shakeSpeed; }
		set { m_shakeSpeed = value; }
	}

	[BtmEditorLiveTweakData("ShakeScale")]
	public Vector3 Scale
	{
		get { return m_shakeScale; }
		set { m_shakeScale = value; }
	}

	[BtmEditorLiveTweakData("ShakeEaseType")]
	public iTween.EaseType EaseType
	{
		get { return m_shakeEaseType; }
		set { m_shakeEaseType = value; }
	}

	[BtmEditorLiveTweakData("TestShakeTween")]
	public bool Do
	{
		// Editor trigger: reading always gives false, and assigning any value plays the shake
		// tween.
		get { return false; }
		set { _shakeTween(); }
	}
	#endregion
	#region interface

	[BtmEditorData("StartDirection")]
	public eDirection StartDirection { get { return m_startDirection; } set {
			if ( value != m_startDirection
				&& value != eDirection.Any
				&&  value != eDirection.Unknown )
			{
				m_startDirection = value;
				_onStartDirectionChanged();
			}
		} }

	[BtmEditorData("CanonType")]
	public eCanonType CanonType { get { return m_canonType; } set {
			eCanonType	valueFinal = value;
			if ( valueFinal == eCanonType.AutoOneDir )
			{
				valueFinal = eCanonType.ManualOneDir;
			}
			if ( valueFinal != m_canonType )
			{
				m_canonType = valueFinal;
				_onCanonTypeChanged();
			}
		} }
	#endregion

	/// <summary>
	/// Builds the canon visual under VisualBase with a fixed scale and a -90 degree roll. It is
	/// marked DontSave so the scene does not persist it. The animation bridge is pointed back at
	/// this block and its automatic playback is turned off.
	/// </summary>
	public override void Awake () {
		base.Awake();
		m_prefabInstance = Instantiate(CanonPrefab) as GameObject;
		m_prefabCanon = m_prefabInstance.GetComponent<Canon>();

		m_animationPlayer = m_prefabCanon.AnimationPlayer;
		m_animationPlayer.enabled = false;

		m_prefabInstance.hideFlags = HideFlags.DontSave;
		Transform	trans = m_prefabInstance.transform;
		trans.parent = VisualBase;
		trans.localScale = CanonPrefabScale;
		trans.localEulerAngles = CanonPrefabOriantion;

		PsychobotAnimationBridge	bridge = m_prefabInstance.GetComponentInChildren<PsychobotAnimationBridge>();
		bridge.m_actor = this;
		bridge.animation.playAutomatically = false;
		m_prefabAnim = bridge.animation;
	}

	/// <summary>
	/// Applies the start direction without a tween, then copies it into m_orientationInput so the
	/// trail does not read the canon as rotating. Outside edit mode it also registers for block
	/// moves and managed late updates and builds the circle trail.
	/// </summary>
	override public void	Start() {
		base.Start();
		if ( CanonType == eCanonType.AutoOneDir ) {
			CanonType = eCanonType.ManualOneDir;
		}

		_onStartDirectionChanged();
		_onCanonTypeChanged();
		// force orient to start
		m_orientationInput	= m_orientationTarget;
		m_orientationTarget	= m_startDirection;
		m_animationPlayer.Play( m_animationPlayer.nodeUnloaded );
		_manualAttractCheck();
		if ( m_level != null && m_level.IsInEditMode() == false ) {
			m_level.BlockManager.AddBlockMoveHandler( this );
			m_circleTrailFeedback = new CircleTrail(this, CircleTrailItemPrefab);
			_updateCircleTrailParams();
			_updateCircleTrailFeedback();
			m_level.BlockManager.AddToLateUpdateManaged( this );
		}
	}

	void _updateCircleTrailParams() {
		if ( m_circleTrailFeedback != null ) {
			m_circleTrailFeedback.SetParams(BtmGameplayTable.Current.CanonNumTrailItemPerCell,
				BtmGameplayTable.Current.CanonShiftSpeed,
				BtmGameplayTable.Current.CanonMinMaxScale,
				BtmGameplayTable.Current.CanonMinMaxScaleOffset,
				BtmGameplayTable.Current.CanonMinMaxScaleOffsetSpeeds,
				BtmGameplayTable.Current.CanonFadeCurve);
		}
	}

	/// <summary>
	/// The steps run in a fixed order: auto reject, keeping a non-player actor attracting, the
	/// queued grab check, the queued reject, the deferred attract, and the trail update. Each flag
	/// is cleared before its action runs, so an action can queue itself again for the next frame.
	/// </summary>
	public override	void	LateUpdateManaged() {
		base.LateUpdateManaged();
		if ( m_canonState == eCanonState.Loaded && CanonType == eCanonType.AutoOneDir ) {
			_orientateAndTryReject(m_startDirection);
		}

		if ( m_canonState == eCanonState.Attracting && m_actorInside != null && m_actorInside.ID != PsychobotID ) {
			BtmBlockBase	tmpBlock = (BtmBlockBase)m_actorInside;
			// A block that leaves the mouth-attracting state while the canon is still Attracting
			// is told to attract again.
			if ( tmpBlock.State != BtmBlockBase.eBlockState.BS_MouthAttracting ) {
				tmpBlock.DirectAttrack(this);
			}
		}

		if ( m_bCheckManualGrabThisFrame ) {
			m_bCheckManualGrabThisFrame = false;
			_manualAttractCheck();
		}

		if ( m_bTryRejectThisFrame ) {
			m_bTryRejectThisFrame = false;
			_tryReject();
		}

		if ( m_attractDeferred != null ) {
			_realAttract(m_attractDeferred);
			m_attractDeferred = null;
		}

		if ( m_circleTrailFeedback != null ) {
			m_circleTrailFeedback.Update();
		}

	}

	/// <summary>
	/// Only a successful DirectAttrack moves to Attracting and records the actor. The attraction
	/// source is set to the actor's current position even when the attract fails.
	/// </summary>
	protected void	_realAttract( ActorBase _actor ) {
		BtmBlockBase	blockActor = _actor as BtmBlockBase;
		if ( blockActor != null ) {
			if ( blockActor.DirectAttrack( this ) == true ) {
				_goToState( eCanonState.Attracting );
				_setActorInside( _actor );
			}
		} else {
			Psychobot	psychoActor = _actor as Psychobot;
			if ( psychoActor != null ) {
				if ( psychoActor.DirectAttrack( this ) ) {
					_goToState(eCanonState.Attracting);
					_setActorInside(_actor);
				}
			}
		}
		((IAttractor)this).SetAttractionSource(_actor.x, _actor.y);
	}

	/// <summary>
	/// Runs only outside edit mode and only while Empty. A repeat of the actor already queued is
	/// skipped. The player needs IsCanonCollectable unless _bAllowPsychobot is set, and any other
	/// actor must be player-collectable.
	/// </summary>
	protected void	_attract( ActorBase _actor, bool _bAllowPsychobot ) {
		if ( m_level.IsInEditMode() ) {
			return;
		}
		if ( m_canonState != eCanonState.Empty ) {
			return;
		}
		if ( m_attractDeferred == _actor ) {
			return;
		}

		bool	bIsPsycho = _actor.ID == PsychobotID;
		if ( !_bAllowPsychobot && bIsPsycho && ((Psychobot)_actor).IsCanonCollectable() == false ) {
			return;
		}

		if ( bIsPsycho == false && _actor.IsPlayerCollectable() == false ) {
			return;
		}

		m_attractDeferred = _actor;
	}

	protected	override bool	ConsideredAsStaticOverride() {
		return	true;
	}

	public	override bool	IsEditorOrientable() {
		return	true;
	}

	public	override void	OnEditorOrientate(int _dirx, int _diry) {
		this.StartDirection = (eDirection) ActorBase.DirIdFromDirxDiry(_dirx, _diry);
	}

	/// <summary>
	/// Regular contact does not allow the player; custom contact passes true instead.
	/// </summary>
	public override	void	OnContact( ActorBase _actorContact, int _dirx, int _diry ) {
		base.OnContact(_actorContact, _dirx, _diry);
		_onContact(_actorContact, _dirx, _diry, false);
	}

	public	override void	OnContactEnd( ActorBase _actorContactEnd ) {
		base.OnContactEnd(_actorContactEnd);
		_updateCircleTrailFeedback();
	}

	public	override void	OnCustomContact( ActorBase _actorContact, int _dirx, int _diry ) {
		base.OnCustomContact(_actorContact, _dirx, _diry);
		_onContact(_actorContact, _dirx, _diry, true);
	}

	/// <summary>
	/// Only a contact from the cell the canon targets starts an attract. The trail is refreshed for
	/// every contact received while Empty.
	/// </summary>
	protected void _onContact(ActorBase _actorContact, int _dirx, int _diry, bool _bAllowPsychobot) {
		if ( m_canonState == eCanonState.Empty ) {
			int	deltaCoID = _actorContact.GlobalCoID - GlobalCoID;
			int deltaLiID = _actorContact.GlobalLiID - GlobalLiID;
			int deltaDir  = ActorBase.DirIdFromDirxDiry(deltaCoID, deltaLiID);
			if ( (int)m_orientationTarget == deltaDir ) {
				_attract( _actorContact, _bAllowPsychobot );
			}
			_updateCircleTrailFeedback();
		}
	}

	public	override bool	NeedInputFocus() {
		return	true;
	}

	/// <summary>
	/// A press that lands on the canon's own cell arms reject focus. The four-direction type pauses
	/// classic input so the tap is not also handled there.
	/// </summary>
	public	override void	OnInputFocusBegin() {
		int			idLi, idCo;
		BtmGridUtil.GetCellID(Manager.input.InputWorldPositionX, Manager.input.InputWorldPositionY, out idLi, out idCo);
		// same LiID and CoID as Canon so we are over the central button
		bool	bInCentralButton = Manager.input.InputDown && idLi == GlobalLiID && idCo == GlobalCoID;
		if ( bInCentralButton ) {
			_setRejectFocus(true);
		} else {
			_setRejectFocus(false);
		}
		// need to store input because classic controls react to taps
		if ( m_canonType == eCanonType.ManualFourDir ) {
			Manager.input.classicPaused = true;
		}
	}

	public	override void	OnInputFocusEnd() {
		_setRejectFocus(false);
		_updateCentralButton(GlobalLiID, GlobalCoID);
		if ( m_canonType == eCanonType.ManualFourDir ) {
			Manager.input.classicPaused = false;
		}
	}

	private bool	_canReactToInput() {
		return	m_canonState == eCanonState.Empty || m_canonState == eCanonState.Loaded;
	}

	/// <summary>
	/// Input is ignored while Attracting or Rejecting. With classic controls on a four-direction
	/// canon, the held move key steers the canon and releasing the key fires it.
	/// </summary>
	public	override void	OnInputFocusUpdate() {
		if ( _canReactToInput() == false ) {
			return;
		}

		// classic controls
		if ( Manager.input.controlScheme == ControlScheme.Classic && m_canonType == eCanonType.ManualFourDir ) {
			if ( Manager.input.InputDown ) {
				if ( Manager.action.isMoveLeft ) {
					m_tryRejectOrientation = eDirection.West;
				} else if ( Manager.action.isMoveRight ) {
					m_tryRejectOrientation = eDirection.East;
				} else if ( Manager.action.isMoveDown ) {
					m_tryRejectOrientation = eDirection.South;
				} else if ( Manager.action.isMoveUp ) {
					m_tryRejectOrientation = eDirection.North;
				} else {
					m_tryRejectOrientation = eDirection.Unknown;
				}
				orientWhileFocused(m_tryRejectOrientation);
			} else {
				// The direction from the last held frame is kept, so releasing the key fires that
				// way unless no key was pressed.
				if ( m_tryRejectOrientation != eDirection.Unknown ) {
					m_bTryRejectThisFrame = true;
				}
				if ( m_level.IsInputFocus(this) ) {
					m_level.ReleaseInputFocus(this);
				}
			}
			return;
		}

		int			idLi, idCo;
		BtmGridUtil.GetCellID(Manager.input.InputWorldPositionX, Manager.input.InputWorldPositionY, out idLi, out idCo);
		_updateCentralButton(idLi, idCo, true);
		// same algo as block selector
		if ( m_bRejectFocus == false && Manager.input.InputJustDown && idLi == GlobalLiID && idCo == GlobalCoID ) {
			_setRejectFocus(true);
		}

		int deltaCoID = idCo - GlobalCoID;
		int deltaLiID = idLi - GlobalLiID;
		// On release over the canon's own cell, only single-direction types fire, in their current
		// target. Released elsewhere, the dominant axis picks the direction, and the shot is
		// queued only if that arrow is active and its trail is showing.
		if ( Manager.input.InputUp ) {
			if ( idLi == GlobalLiID && idCo == GlobalCoID )
			{
				if ( CanonType != eCanonType.ManualFourDir ) {// tap center = reject with side-depending style
					m_bTryRejectThisFrame = true;
					m_tryRejectOrientation = m_orientationTarget;
				}
			} else {
				eDirection	dir;
				// Ties go to the vertical axis. For example, deltaCo 2 and deltaLi -1 gives East,
				// while deltaCo 1 and deltaLi 1 gives North.
				if ( Mathf.Abs(deltaCoID) > Mathf.Abs(deltaLiID) ) {
					dir = deltaCoID > 0 ? eDirection.East : eDirection.West;
				} else {
					dir = deltaLiID > 0 ? eDirection.North : eDirection.South;
				}
				// check if thr is something to reject before doing so
				if ( m_level.Main.TempRejectArrows.IsBaseArrowActivated((int)dir) && m_level.Main.TempRejectArrows.IsTrailVisible((int)dir) ) {
					m_bTryRejectThisFrame = true;
					m_tryRejectOrientation = dir;
				}
			}
			if ( m_level.IsInputFocus(this) ) {
				m_level.ReleaseInputFocus(this);
			}
		} else if ( m_bRejectFocus ) { // same as block selector
			eDirection	bestOrientation = eDirection.Unknown;
			// A single-direction canon falls back to its start direction while the pointer stays
			// on its own cell. A four-direction canon keeps Unknown there, which _setOrientation
			// ignores.
			if ( m_canonType == eCanonType.ManualOneDir ) {
				bestOrientation = m_startDirection;
			}
			if ( deltaCoID != 0 || deltaLiID != 0 ) {
				if ( Mathf.Abs(deltaCoID) > Mathf.Abs(deltaLiID) ) {
					bestOrientation = deltaCoID > 0 ? eDirection.East : eDirection.West;
				} else {
					bestOrientation = deltaLiID > 0 ? eDirection.North : eDirection.South;
				}
			}
			orientWhileFocused(bestOrientation);
		}
	}

	/// <summary>
	/// Turns the canon with a tween that does not fire on completion, then lights only that
	/// direction's arrow.
	/// </summary>
	private void	orientWhileFocused(eDirection _dir) {

		_setOrientation(_dir, false, false);
		_updateArrowAlpha((int)_dir);

	}

	public override void Init() {
		base.Init();
		_goToState(eCanonState.Empty);
	}

	/// <summary>
	/// Nothing enters by moving into the cell; actors are loaded only through HandleEnter, which
	/// Collect and other blocks call.
	/// </summary>
	public override bool IsActorCanEnter(ActorBase _actor, int _dirMove) {
		return	false;
	}

	public override eDirection EnterDirection() {
		return	eDirection.Unknown;
	}

	/// <summary>
	/// Accepts from any state except Loaded: it records the actor, starts handling on it, hides it,
	/// and enters Loaded. A null actor still switches the canon to Loaded.
	/// </summary>
	public override bool HandleEnter( ActorBase _actor ) {
		if ( m_canonState != eCanonState.Loaded ) {
			_setActorInside( _actor );
			if ( _actor != null ) {
				IActorHandler actorHandler = _actor.GetIActorHandler();
				actorHandler.OnHandlingBegin();
				actorHandler.OnHandlingHide();
			} 
			_goToState( eCanonState.Loaded );
			return	true;
		}
		return	false;
	}

	/// <summary>
	/// Looks at the neighbour cell the canon targets. An actor on the canon's own layer takes
	/// priority over the player there, and only the player path allows Psychobot.
	/// </summary>
	protected	void	_manualAttractCheck() {
		if ( m_canonState == eCanonState.Empty ) {
			int newLiID = GlobalLiID + ActorBase.Neighbour[(int)m_orientationTarget, 1];
			int newCoID = GlobalCoID + ActorBase.Neighbour[(int)m_orientationTarget, 0];
			ActorBase	actorTarget = m_level.GetActorAt( m_layer, newLiID, newCoID );
			if ( actorTarget != null ) {
				_attract(actorTarget, false);
			} else {
				Psychobot	player = m_level.GetPlayerAt( newLiID, newCoID );
				if ( player != null ) {
					_attract(player, true);
				}
			}
		}
	}

	/// <summary>
	/// Applies the start direction instantly, with no tween and no reject.
	/// </summary>
	protected	void	_onStartDirectionChanged() {
		_setOrientation(m_startDirection, false, true);
	}

	/// <summary>
	/// The four-direction center animation also receives whether the canon is empty.
	/// </summary>
	protected	void	_onCanonTypeChanged() {
		bool	bIsEmpty = m_canonState == eCanonState.Empty;
		switch ( m_canonType ) {
			case eCanonType.AutoOneDir:
				m_prefabCanon.PlayCenterAnim(Canon.eMode.Auto);
				break;
			case eCanonType.ManualFourDir:
				m_prefabCanon.PlayCenterAnim(Canon.eMode.Multi, bIsEmpty);
				break;
			case eCanonType.ManualOneDir:
				m_prefabCanon.PlayCenterAnim(Canon.eMode.Manu);
				break;
		}
	}

	/// <summary>
	/// Only single-direction canons change here. Without pointer input the normal center animation
	/// is restored; with pointer input the center is highlighted while the pointer is on the
	/// canon's cell.
	/// </summary>
	protected	void	_updateCentralButton(int _li, int _co, bool _bHasFocusInput = false) {
		if ( m_canonType == eCanonType.ManualOneDir ) {
			if ( _bHasFocusInput == false ) {
				_onCanonTypeChanged();
			} else {
				m_prefabCanon.PlayCenterAnim(Canon.eMode.Manu, _li == GlobalLiID && _co == GlobalCoID);// canon is oriented at startdirection.
			}
		}
	}

	/// <summary>
	/// Acts only when the value changes, so repeated calls do not replay the focus feedback or
	/// reset the arrows.
	/// </summary>
	protected	void	_setRejectFocus( bool _bValue ) {
		if ( m_bRejectFocus != _bValue ) {
			m_bRejectFocus = _bValue;
			if ( m_bRejectFocus ) {
				Manager.feedback.play(FeedbackBank.block.canonFocusOn, getScreen(), position, this);
				m_level.Main.TempRejectArrows.ShowBaseArrows(this);
				m_level.Main.TempRejectArrows.Hide(true, true);
				_updateArrowVisibility();
				_updateArrowAlpha((int)eDirection.Unknown);
			} else {
				_updateArrowVisibility();
				m_level.Main.TempRejectArrows.Hide(true, true);
			}
		}
	}

	/// <summary>
	/// If the canon already faces _dir, the shot is queued at once. Otherwise it rotates, and
	/// _onOrientationDoneReject queues the shot when the tween ends.
	/// </summary>
	protected	void	_orientateAndTryReject( eDirection _dir ) {
		if ( _dir == m_orientationTarget ) {
			m_bTryRejectThisFrame = true;
			m_tryRejectOrientation = _dir;
		} else {
			_setOrientation(_dir, true, false);
		}
	}

	/// <summary>
	/// Called by iTween by name through oncomplete, so renaming it stops the shot after rotation.
	/// </summary>
	protected	void	_onOrientationDoneReject() {
		_onOrientationDone();
		m_bTryRejectThisFrame = true;
		m_tryRejectOrientation = this.m_orientationTarget;
	}

	/// <summary>
	/// Also called by name from the rotation tween. It queues a grab check so an actor waiting in
	/// the new facing cell is attracted.
	/// </summary>
	protected	void	_onOrientationDone() {
		m_orientationInput = m_orientationTarget;
		_updateCircleTrailFeedback();
		m_bCheckManualGrabThisFrame = true;
	}

	/// <summary>
	/// The trail shows only when the canon is not rotating, is Empty, and has a free physics-layer
	/// cell in front of it. In every other case it is hidden.
	/// </summary>
	protected	void	_updateCircleTrailFeedback() {
		if ( m_circleTrailFeedback == null ) {
			return;
		}
		bool	bIsVisible = m_orientationInput != m_orientationTarget;
		if ( m_level != null && !bIsVisible && m_canonState == eCanonState.Empty ) {
			int	canonDir = (int)m_orientationInput;
			int	dirBlockerLi = ActorBase.Neighbour[canonDir, 1];
			int	dirBlockerCo = ActorBase.Neighbour[canonDir, 0];
			ActorBase	blocker = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, GlobalLiID + dirBlockerLi, GlobalCoID + dirBlockerCo);
			if ( blocker != null ) {
				m_circleTrailFeedback.Hide();
			} else {
				m_circleTrailFeedback.Show();
				m_circleTrailFeedback.SetTarget(this, dirBlockerLi, dirBlockerCo);
				m_circleTrailFeedback.FirstCircleAlwaysOverOwner = true;
			}
		} else {
			m_circleTrailFeedback.Hide();
		}
	}

	/// <summary>
	/// An AutoOneDir canon fires only along its start direction. A missing target, or one that does
	/// not retain projectiles, gets a full exit with impulse. A target that accepts the actor
	/// receives it without an exit. If neither holds, the canon stays Loaded.
	/// </summary>
	protected	void	_tryReject() {
		if ( m_canonType == eCanonType.AutoOneDir && m_startDirection != m_tryRejectOrientation ) {
			return; // unexpected orientation
		}
		int	idDir		= (int) m_tryRejectOrientation;
		int	amountLi	= ActorBase.Neighbour[idDir,1];
		int	amountCo	= ActorBase.Neighbour[idDir,0];
		int	targetLiID	= amountLi + GlobalLiID;
		int	targetCoID	= amountCo + GlobalCoID;

		ActorBase	target	= m_level.GetActorAt( m_layer, targetLiID, targetCoID );
		if ( target == null ) {
			target = m_level.GetPlayerAt( targetLiID, targetCoID );
		}
		if ( target == null || target.RetainCanonProjectile() == false ) {
			if ( target != null && target.Material == eMaterial.Cloud ) {
				//	cloud should collect canon actor (jelly blocks should'nt)
				target.SlideDestroy( this );
			}
			_reject( idDir, targetLiID, targetCoID, true, true );
		} else if ( target.IsActorCanEnter( m_actorInside, idDir ) ) {
			// m_actorInside still holds the actor after this call, because entering Empty only
			// cancels the queued reject. That is why target.HandleEnter still receives it.
			_reject( idDir, targetLiID, targetCoID, false, false );
			target.HandleEnter( m_actorInside );
		}
	}

	/// <summary>
	/// With _bHandleExit, the actor is moved to the target cell, shown, and released with the
	/// direction's deltas, and only then is the impulse of 5 applied. Registration is turned off
	/// during the move and restored afterwards. Without it, only the state drops to Empty.
	/// </summary>
	protected	void	_reject( int _dir, int _li, int _co, bool _bImpulse, bool _bHandleExit ) {
		if ( _bHandleExit && m_actorInside != null ) {
			BtmRewind.instance.MarkLastFrameAsKeyFrame();
			ActorBase	inside = m_actorInside;
			m_actorInside = null;
			float	posX;
			float	posY;
			BtmGridUtil.SnapToGrid(_li, _co, out posX, out posY);

			IActorHandler		insideHandler = inside.GetIActorHandler();
			bool				bAllowRegister = inside.IsAllowRegister();
			inside.AllowRegister(false);
			insideHandler.OnHandlingMove(posX, posY);
			insideHandler.OnHandlingShow();
			insideHandler.OnHandlingEnd( ActorBase.Neighbour[_dir, 0], ActorBase.Neighbour[_dir, 1] );

			// The last rejected actor is recorded for every type except AutoOneDir.
			if ( CanonType != eCanonType.AutoOneDir ) {
				m_level.BlockManager.LastCanonRejectActor = inside;
			}

			_goToState(eCanonState.Empty);
			inside.AllowRegister(bAllowRegister);
			if ( _bImpulse ) {
				insideHandler.OnHandlingImpulse( (eDirection)_dir, 5 );
			}
			inside.AllowRegister(bAllowRegister);
		} else {
			_goToState(eCanonState.Empty);
		}
	}

	/// <summary>
	/// Null never clears m_actorInside; it only cancels a queued reject.
	/// </summary>
	protected	void	_setActorInside( ActorBase _actor ) {
		if ( _actor == this ) {
			UnityEngine.Debug.LogError("self inside!");
		}
		if ( _actor != null ) {
			m_actorInside = _actor;
		} else {
			m_bTryRejectThisFrame = false;
		}
	}

	/// <summary>
	/// Activates only the arrow for _dir, and only if that base arrow is visible. Its trail appears
	/// only while Loaded and when the target cell is free or accepting. A cloud cell is checked for
	/// the player instead of the cloud. Every other direction is turned off.
	/// </summary>
	protected	void	_updateArrowAlpha( int _dir ) {
		for ( int dirIterator = 0; dirIterator < 4; ++dirIterator ) {
			if ( dirIterator == _dir ) {
				if ( m_level.Main.TempRejectArrows.IsBaseArrowVisible(dirIterator) ) {
					m_level.Main.TempRejectArrows.ActivateBaseArrow(dirIterator, true);
					bool	bHandleEnter;
					ActorBase target = m_level.GetActorAt(
						m_layer,
						this.GlobalLiID + ActorBase.Neighbour[dirIterator, 1],
						this.GlobalCoID + ActorBase.Neighbour[dirIterator, 0]);
					if ( target == null || target.Material == eMaterial.Cloud ) {
						target = m_level.GetPlayerAt( this.GlobalLiID + ActorBase.Neighbour[dirIterator, 1], this.GlobalCoID + ActorBase.Neighbour[dirIterator, 0] );
					}
					bHandleEnter = target == null || target.IsActorCanEnter(null, dirIterator) || target.RetainCanonProjectile() == false;
					m_level.Main.TempRejectArrows.ShowTrail(dirIterator, m_canonState == eCanonState.Loaded && bHandleEnter, true);
				} else {
					m_level.Main.TempRejectArrows.ActivateBaseArrow(dirIterator, false);
					m_level.Main.TempRejectArrows.ShowTrail(dirIterator, false, true);
				}
			} else {
				m_level.Main.TempRejectArrows.ActivateBaseArrow(dirIterator, false);
				m_level.Main.TempRejectArrows.ShowTrail(dirIterator, false, true);
			}
		}
		_updateArrowTrailFeedback();
	}

	/// <summary>
	/// m_arrowFeedback being non-null means the looping feedback is playing; it starts once when
	/// any trail shows and stops when none is visible.
	/// </summary>
	protected	void	_updateArrowTrailFeedback() {
		if ( m_level.Main.TempRejectArrows.IsAnyTrailVisible() ) {
			if ( m_arrowFeedback == null ) {
				m_arrowFeedback = Manager.feedback.play(FeedbackBank.block.canonDirectionActivated, getScreen(), position, this);
			}
		} else {
			if ( m_arrowFeedback != null ) {
				Manager.feedback.stop(ref m_arrowFeedback);
			}
		}
	}

	protected	bool	_oneDirection() {
		return	m_canonType == eCanonType.ManualOneDir || m_canonType == eCanonType.AutoOneDir;
	}

	/// <summary>
	/// Single-direction types refuse any direction but the start one unless _bForce is set. Unknown
	/// and the current target are ignored. The angles are East 0, North 90, West 180 and South -90.
	/// </summary>
	protected	void	_setOrientation( eDirection _dir, bool _bLaunchRejectAfter, bool _bInstant, bool _bForce = false ) {
		if ( ! _bForce && _oneDirection() && _dir != m_startDirection ) {
			return;
		}
		if ( _dir != eDirection.Unknown && m_orientationTarget != _dir ) {
			// The target changes before any rotation, so m_orientationInput lags behind it and the
			// trail stays hidden until the oncomplete callback syncs them.
			m_orientationTarget = _dir;
			bool bValid = true;
			float	fAngle = 0.0f;
			switch ( m_orientationTarget ) {
				case eDirection.North:
					fAngle = 90.0f;
					break;
				case eDirection.South:
					fAngle = -90.0f;
					break;
				case eDirection.East:
					fAngle = 0.0f;
					break;
				case eDirection.West:
					fAngle = 180.0f;
					break;
				default:
					bValid = false;
					break;
			}
			if ( bValid ) {
				if ( _bInstant ) {
					Vector3	newEuler = this.VisualBase.gameObject.transform.localEulerAngles;
					newEuler.z = fAngle;
					this.VisualBase.gameObject.transform.localEulerAngles = newEuler;
				} else {
					Vector3	finalEuler = VisualBase.localEulerAngles;
					// The shake scale is reset and the rotation tween is skipped when the visual
					// already sits at the angle. In that case no oncomplete runs, so
					// m_orientationInput is not synced here.
					if ( finalEuler.z != fAngle ) {
						Manager.feedback.play(FeedbackBank.block.canonRotate, getScreen(), position, this);
						VisualBase.localScale = Vector3.one;

						iTween.RotateTo(VisualBase.gameObject, new Hashtable() {
							{ "z", fAngle },
							{ "islocal", true },
							{ "time", 0.2f},
							{ "easetype", iTween.EaseType.easeOutBounce },
							{ "oncomplete", _bLaunchRejectAfter ? "_onOrientationDoneReject" : "_onOrientationDone" },
							{ "oncompletetarget", this.gameObject }
						});
					}
				}
				_updateCircleTrailFeedback();
			}
		}
	}

	/// <summary>
	/// Acts only while this canon holds input focus with reject focus on. A single-direction canon
	/// shows only its start arrow and hides and deactivates the other three.
	/// </summary>
	protected	void	_updateArrowVisibility() {
		if ( m_canonType == eCanonType.AutoOneDir ) {
			return;
		}
		bool	bShouldBeVisible = m_level != null && m_level.IsInputFocus(this) && m_bRejectFocus;
		if ( !bShouldBeVisible ) {
			return;
		}
		int idAvailableDir = -1;
		if ( m_canonType == eCanonType.ManualOneDir ) {
			idAvailableDir = (int)m_startDirection;
		}
		for ( int iteDir = 0; iteDir < 4; ++iteDir ) {
			if ( idAvailableDir < 0 || idAvailableDir == iteDir ) {
				m_level.Main.TempRejectArrows.ShowBaseArrow(iteDir, true, false);
			} else {
				m_level.Main.TempRejectArrows.ShowBaseArrow(iteDir, false, false);
				m_level.Main.TempRejectArrows.ActivateBaseArrow(iteDir, false);
			}
		}
	}

	/// <summary>
	/// Repeated requests for the same state are ignored. The field is updated before the leave and
	/// enter handlers run, so both handlers see the new state.
	/// </summary>
	protected	void	_goToState( eCanonState _state ) {
		if ( _state != m_canonState ) {
			eCanonState leaveState = m_canonState;
			m_canonState = _state;
			_onLeaveState( leaveState );
			_onEnterState( _state );
		}
	}

	/// <summary>
	/// Skips the leave handler and the same-state check, so restoring a rewind frame does not play
	/// the unloading shake or animations.
	/// </summary>
	protected	void	_goToStateForced( eCanonState _state ) {
		m_canonState = _state;
		_onEnterState( _state );
	}

	protected	void	_onLeaveState( eCanonState _state ) {
		switch( _state ) {
		case	eCanonState.Loaded:
			_shakeTween();
			m_animationPlayer.Play( m_animationPlayer.nodeUnloading );
			m_animationPlayer.PlayQueued( m_animationPlayer.nodeUnloadingReturn );
			break;
		}
		
	}

	/// <summary>
	/// Entering Empty releases input focus and clears the arrows. After every entry, the arrows and
	/// trail are refreshed whenever a level is set.
	/// </summary>
	protected	void	_onEnterState( eCanonState _state ) {
		switch( _state ) {
			case	eCanonState.Empty:
				if ( m_level != null && m_level.InputFocusAllowed(this) ) {
					m_level.ReleaseInputFocus(this);
					_updateArrowAlpha((int)eDirection.Unknown);
				}
				_setActorInside(null);
				if ( CanonType == eCanonType.ManualOneDir ) {
					_onCanonTypeChanged();
				}
				break;
			case	eCanonState.Rejecting:
				_setActorInside(null);
				break;
			case	eCanonState.Loaded:
				_shakeTween();
				m_animationPlayer.Play( m_animationPlayer.nodeLoading );
				m_animationPlayer.PlayQueued( m_animationPlayer.nodeIdleFull );
				if ( CanonType == eCanonType.ManualOneDir ) {
					_onCanonTypeChanged();
				}
				break;
			case	eCanonState.Attracting:
				Manager.feedback.play(FeedbackBank.block.canonStartAttract, getScreen(), position, this);
				break;
		}
		if ( m_level != null ) {
			_updateArrowVisibility();
			_updateCircleTrailFeedback();
		}
	}

	protected	void	_shakeTween() {
		VisualBase.localScale = Vector3.one;
		iTween.ScaleFrom(VisualBase.gameObject,
			new Hashtable() {	{"scale", m_shakeScale },
			{"easetype", m_shakeEaseType },
			{"time", m_shakeSpeed },}
		);
	}

	/// <summary>
	/// Only canons that are not always static record rewind frames.
	/// </summary>
	public override	bool		useArchive { get { return !AlwaysStatic; } }
	public override	System.Type	archiveType { get { return typeof(BtmBlockCanon.FrameArchive); } }
	public override int			sizeOf { get { return BtmBlockCanon.FrameArchive.sizeOf; } }
	public override	object		Save() {
		return	new BtmBlockCanon.FrameArchive() {
			m_actorInside = this.m_actorInside,
			m_canonState = this.m_canonState,
			m_orientationTarget = this.m_orientationTarget
		};
	}

	/// <summary>
	/// Forces the saved facing instantly, even for single-direction types, then restores the fields
	/// and enters the state without leave effects. Setting m_orientationInput to the target
	/// afterwards keeps the trail from reading the canon as mid-rotation.
	/// </summary>
	public	override	void		Load( object _frame ) {
		BtmBlockCanon.FrameArchive	archive = (BtmBlockCanon.FrameArchive)_frame;
		_setOrientation(archive.m_orientationTarget, false, true, true);
		m_actorInside           = archive.m_actorInside;
		m_orientationTarget     = archive.m_orientationTarget;
		_goToStateForced(archive.m_canonState);
		if ( m_canonState == eCanonState.Empty ) {
			m_animationPlayer.Play( m_animationPlayer.nodeUnloaded );
		}
		m_orientationInput      = m_orientationTarget;
		_updateCircleTrailFeedback();
	}
}
