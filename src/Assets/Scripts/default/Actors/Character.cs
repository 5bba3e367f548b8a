//
// Changelog  ---------------------
//
//  1/12/2013: created
//
// --------------------------------
// status : 70~%
//

using UnityEngine;

//
// Autorize/Make actor something basic
//

public abstract class Character : ActorBase
{
	//
	// Modular overload sections

	public delegate void UpdateMoveStateDelegate(float _dt);
	//
	// Enums & Const Section
	//
	public enum eMoveState
	{
		/// <summary>
		/// Jumping and Attracted have no case in _onEnterState, so entering either leaves
		/// m_updateMoveDelegate null and nothing runs per frame until the next state change.
		/// </summary>
		Idle,
		Walking,
		Jumping,
		ShakeFalling,
		Falling,
		FallingReception,
		Pivoting, //turnBack
		Transported,
		Attracting,
		Attracted,
	};


	//
	// Public Members section
	//
	[BtmEditorLiveDebugViewData("Move State")]
	public eMoveState DebugMoveState { get { return m_moveState; } }

	//
	// Editor data section
	//
	public tk2dAnimatedSprite m_AnimSprite = null;
	public GameObject m_animatedModelPrefab = null;

	/// <summary>
	/// Serialized but hidden from the inspector; changes go through StartLeft so that direction and
	/// scale are updated with it.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected bool m_bStartLeft;

	//
	// Protected Members section

	protected Vector2 m_velocity = Vector2.zero;
	protected Vector2 m_velocityMove = Vector2.zero;
	protected Vector2 m_factorMoves = Vector2.up;
	/// <summary>
	/// Only x is used here: +1 faces right and -1 faces left. It starts at +1, and this class only
	/// sets it to ±1 or negates it.
	/// </summary>
	protected Vector2 m_factorDirectionMoves = Vector2.right;

	protected BtmLevelScreen m_lastRegisteredScreen = null;

	protected eMoveState m_moveState = eMoveState.Idle;
	/// <summary>
	/// Seconds spent in the current state: reset to 0 on each state entry and advanced in
	/// _updateDependingState.
	/// </summary>
	protected float m_helperTimeState = 0f;

	protected GameObject m_animatedModelInstance = null;
	protected Animation m_animation = null;

	protected UpdateMoveStateDelegate m_updateMoveDelegate;

	/// <summary>
	/// Set by DirectAttrack and cast to IAttractor on every attracting frame, so the attractor
	/// passed there must implement IAttractor.
	/// </summary>
	private ActorBase m_actorHelper = null;

	//
	// Accessors section
	//
	
	#region Accessor
	public eMoveState MoveState { get { return m_moveState; } }

	[BtmEditorData("StartLeft", "The slime will go to the left when starting")]
	public bool StartLeft
	{
		get
		{
			return m_bStartLeft;
		}
		set
		{
			if (m_bStartLeft != value)
			{
				m_bStartLeft = value;
				_onStartleftChanged();
			}
		}
	}

	public void forceFacingRight(bool _bRight)
	{
		m_factorDirectionMoves.x = _bRight ? 1.0f : -1.0f;

		_checkOrientationScale();
	}

	public bool facingRight
	{

		get
		{
			return m_factorDirectionMoves.x > 0f;
		}
		set
		{
			// Flips only when the requested side disagrees with the current sign, so asking for
			// the side already faced does nothing.
			if ((value && m_factorDirectionMoves.x < 0f)
					|| (!value && m_factorDirectionMoves.x > 0f))
			{
				forceFacingRight(value);
			}
		}
	}

	#endregion

	//
	// private/protected methods section

	protected void _onStartleftChanged()
	{
		if (StartLeft)
		{
			m_factorDirectionMoves.x = -1.0f;
		}
		else
		{
			m_factorDirectionMoves.x = 1.0f;
		}

		_checkOrientationScale();
	}

	protected virtual void _onStateChange(eMoveState _previousState, eMoveState _nextState) { }

	public void GoToState(eMoveState _state)
	{
		_goToState(_state);
	}

	/// <summary>
	/// Leaving clears the delegate and stops state effects, entering installs the new delegate, and
	/// only then is the state stored and _onStateChange called. Requesting the current state is a
	/// no-op, so the state timer is not reset.
	/// </summary>
	protected void _goToState(eMoveState _state)
	{
		if (m_moveState != _state)
		{
			eMoveState previousState = m_moveState;

			_onLeaveState(previousState);

			_onEnterState(_state);

			m_moveState = _state;

			_onStateChange(previousState, m_moveState);
		}
	}

	protected void _onEnterState(eMoveState _state)
	{
		m_helperTimeState = 0f;
		// Resetting sx to 1 drops any left-facing flip; here only Walking restores it through
		// _checkOrientationScale.
		sx = 1f;
		sy = 1f;

		switch (_state)
		{
			case eMoveState.Attracting:
				{
					m_updateMoveDelegate = _attractingDelegate;
				}
				break;


			case eMoveState.Transported:
				{
					m_factorMoves = Vector2.up;
					m_updateMoveDelegate = _transportedDelegate;
				}
				break;
			case eMoveState.Idle:
				{
					m_factorMoves = Vector2.up;
					m_updateMoveDelegate = _idleDelegate;
				}
				break;

			case eMoveState.ShakeFalling:
				{
					m_factorMoves = Vector2.up;
					m_updateMoveDelegate = _shakeFallDelegate;
				}
				break;

			case eMoveState.FallingReception:
				{
					m_factorMoves = Vector2.up;
					m_updateMoveDelegate = _fallReceptionDelegate;
				}
				break;

			case eMoveState.Falling:
				{
					m_factorMoves = Vector2.up;
					m_updateMoveDelegate = _fallDelegate;
				}
				break;

			case eMoveState.Pivoting:
				{
					m_factorMoves = Vector2.up;

					if(m_AnimSprite != null)
					{
						m_AnimSprite.transform.eulerAngles = Vector3.zero;
					}
					else
					{
						gameObject.transform.eulerAngles = Vector3.zero;
					}

					// The stored direction turns round on entry, but sx is not reflipped until the
					// next _checkOrientationScale, for example on entering Walking.
					m_factorDirectionMoves.x *= -1f;

					m_updateMoveDelegate = _pivotingDelegate;
				}
				break;

			case eMoveState.Walking:
				{
					m_factorMoves = Vector2.one;

					_checkOrientationScale();

					m_updateMoveDelegate = _walkDelegate;
				}
				break;

			default:
				{
					m_updateMoveDelegate = null;
				}
				break;
		}
	}

	public void ChangeWalkingDir(int _dir)
	{
		if (_dir != 0)
		{
			m_factorMoves = Vector2.one;
			m_factorDirectionMoves.x = _dir > 0 ? 1.0f : -1.0f;
			
			_checkOrientationScale();
		}
	}

	protected void _onLeaveState(eMoveState _state)
	{
		m_updateMoveDelegate = null;

		switch (_state)
		{
			// stop shield
			case eMoveState.Attracting:
				{
					BtmMain.Instance.RejectCanonShieldManager.StopAttractionShield(this, false);
				}
				break;

			case eMoveState.Pivoting:
				{
					if(m_AnimSprite != null)
					{
						m_AnimSprite.transform.eulerAngles = Vector3.zero;
					}
					else
					{
						gameObject.transform.eulerAngles = Vector3.zero;
					}
				}
				break;

		}
	}

	protected virtual void _checkOrientationScale()
	{
		// Flips sx when its sign disagrees with the direction and keeps its magnitude: sx 1 with
		// direction -1 gives a product of -1, so sx becomes -1. A zero sx is left alone.
		if (sx * m_factorDirectionMoves.x < 0)
		{
			sx *= -1.0f;
		}
	}

	protected void _checkRegister()
	{

	}

	protected void _checkFall()
	{
		if (m_velocityMove.y != 0)
		{
			_goToState(eMoveState.ShakeFalling);
		}
	}

	protected void _checkReception()
	{
		if (m_velocityMove.y == 0)
		{
			_goToState(eMoveState.FallingReception);
		}
	}

	protected virtual void _checkReceptionWalk()
	{
		if (m_velocityMove.y == 0)
		{
			_goToState(eMoveState.Walking);
		}
	}

	/// <summary>
	/// Acceleration takes priority, and drag applies only when acceleration is 0, pulling toward
	/// zero without crossing it: V 3, Drag 5 and dt 0.1 give 2.5, while V 0.3 gives 0. The result
	/// is then clamped to ±Max, except that a Max of exactly 10000 skips the clamp.
	/// </summary>
	protected float _computeVelocity(float Elasped, float Velocity, float Acceleration, float Drag, float Max)
	{
		if (Acceleration != 0f)
		{
			Velocity += Acceleration * Elasped;
		}
		else if (Drag != 0f)
		{
			float drag = Drag * Elasped;

			if (Velocity - drag > 0f)
			{
				Velocity -= drag;
			}
			else if (Velocity + drag < 0f)
			{
				Velocity += drag;
			}
			else
			{
				Velocity = 0f;
			}
		}

		if (Velocity != 0f && Max != 10000f)
		{
			if (Velocity > Max)
			{
				Velocity = Max;
			}
			else if (Velocity < -Max)
			{
				Velocity = -Max;
			}
		}

		return Velocity;
	}

	protected override void _register()
	{
		if (m_bAllowRegister && !m_bRegistered)
		{
			// The screen is looked up by row, then column, of the actor's global cell. The actor
			// is marked registered even when no screen is found, so it does not retry until
			// _unregister runs.
			m_lastRegisteredScreen = m_level.GetScreenAtSafe(GlobalCellIDy, GlobalCellIDx);

			if (m_lastRegisteredScreen != null)
			{
				m_lastRegisteredScreen.RegisterActorAA(this);
			}

			m_bRegistered = true;
		}
	}

	protected override void _unregister()
	{
		if (m_bAllowRegister && m_bRegistered)
		{
			if (m_lastRegisteredScreen != null)
			{
				m_lastRegisteredScreen.UnregisterActorAA(this);
				m_lastRegisteredScreen = null;
			}

			m_bRegistered = false;
		}
	}

	public override bool DirectAttrack(ActorBase _attractor)
	{
		// stop particle rejection shield
		BtmMain.Instance.RejectCanonShieldManager.StopShield(this);

		// start shield attraction
		m_actorHelper = _attractor;
		BtmMain.Instance.RejectCanonShieldManager.StartAttractionShield(0.1f, this, m_actorHelper);

		_goToState(eMoveState.Attracting);
		return true;
	}

	protected virtual void _attractingDelegate(float _dt)
	{
		float timeAttract = BtmGameplayTable.Current.BlockTimeAttrackMouth;
		// Counts down from BlockTimeAttrackMouth, so lerp runs from 1 to 0. Example: 0.5 s in
		// total, after 0.2 s, leaves 0.3 and gives lerp 0.6.
		float timeCondition = timeAttract - m_helperTimeState;

		if (timeCondition < 0)
		{
			timeCondition = 0;
		}

		IAttractor attractor = (IAttractor)m_actorHelper;

		float lerp = Mathf.Clamp(timeCondition / timeAttract, 0f, 1f);

		// Deltas are taken before the move, so the shield update below gets the distance at the
		// start of this frame.
		float deltaX = attractor.GetAnchorX(this) - x;
		float deltaY = attractor.GetAnchorY(this) - y;

		float scale = 0;

		if (m_level.Main.GameplayTable.UseMouthAttractionCurves)
		{
			// Curves are sampled at 1 - lerp (0.4 in the example) and place the actor on the line
			// from the attraction source to the anchor.
			float t = BtmGameplayTable.Current.MouthAttractionSpeedCurve.Evaluate(1f - lerp);

			x = Mathf.Lerp(attractor.GetAttractionSourceX(), attractor.GetAnchorX(this), t);
			y = Mathf.Lerp(attractor.GetAttractionSourceY(), attractor.GetAnchorY(this), t);

			scale = BtmGameplayTable.Current.MouthAttractionScaleCurve.Evaluate(1f - lerp);
		}
		else
		{
			// Without curves the actor covers 1 - lerp of the remaining distance each frame (40%
			// in the example). The shield scale falls from 1 toward 0.2 as time runs out: 0.68 at
			// lerp 0.6.
			x += deltaX * (1f - lerp);
			y += deltaY * (1f - lerp);

			scale = Mathf.Lerp(0.2f, 1f, lerp);
		}

		BtmMain.Instance.RejectCanonShieldManager.UpdateAttractionShield(this, scale, deltaX, deltaY);

		// The state change comes first, so leaving Attracting stops the attraction shield before
		// Collect is called.
		if (timeCondition <= 0)
		{
			_goToState(eMoveState.Attracted);
			attractor.Collect(this, 0, 0);
		}
	}

	protected virtual void _transportedDelegate(float _dt){}
	protected virtual void _idleDelegate(float _dt) { }
	protected virtual void _walkDelegate(float _dt) { }
	protected virtual void _jumpDelegate(float _dt) { }
	protected virtual void _fallDelegate(float _dt) { }
	protected virtual void _shakeFallDelegate(float _dt) { }

	protected virtual void _fallReceptionDelegate(float _dt)
	{
		// By default, landing lasts one update: the next LateUpdate moves straight to Walking.
		_goToState(eMoveState.Walking);
	}
	protected virtual void _pivotingDelegate(float _dt) { }

	//
	// Monobehaviour specific methods section
	//

	protected virtual void _onAnimatedModelInstanciated()
	{
	}

	public override void Awake()
	{
		base.Awake();
		_instanciateAnimatedModel();
	}

	public override void Start()
	{
		base.Start();

		// Disabling the component stops LateUpdate, so in edit mode or without a level no state
		// delegate runs.
		if (m_level == null || m_level.IsInEditMode())
		{
			this.enabled = false;
		}
	}

	protected void LateUpdate()
	{
		_updateDependingState();
	}

	protected void _instanciateAnimatedModel()
	{
		// Instantiates only once; the model goes under VisualBase at local origin, and the first
		// Animation in its hierarchy is cached.
		if (m_animatedModelInstance == null && m_animatedModelPrefab != null)
		{
			m_animatedModelInstance = GameObject.Instantiate(m_animatedModelPrefab) as GameObject;

			m_animatedModelInstance.transform.parent = VisualBase;
			m_animatedModelInstance.transform.localPosition = Vector3.zero;

			m_animation = m_animatedModelInstance.GetComponentInChildren<Animation>();

			_onAnimatedModelInstanciated();
		}
	}

	protected void _updateDependingState()
	{
		float dt = BtmTime.frozenDeltaTime;

		// A zero delta freezes both the state timer and the state logic.
		if (dt > 0f)
		{
			m_helperTimeState += dt;

			if (m_updateMoveDelegate != null)
			{
				m_updateMoveDelegate(dt);
			}
		}
	}
}
