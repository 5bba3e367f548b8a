/*
 * Runs a slime block whose eyes drift to random points and whose body pulses in a sine stretch,
 * and which can trade places with a walking Slime actor. On Start, outside edit mode, it creates
 * that Slime dead and adds it to the rewind archive. TransformIntoSlime destroys the block and
 * wakes the slime; CreateFromSlime re-registers the block at the slime's spot. Element and
 * material are kept in step both ways, and a new element swaps eye sprites, restarts a looping
 * feedback and pushes the element to the four neighbouring blocks. Block state changes rescale eye
 * and pulse motion through _setFactor.
 */
using UnityEngine;

public class BtmBlockSlime : BtmBlockBase
{
	/// <summary>
	/// Per-eye tween: pivot is the rest position, start and target the ends of the current move,
	/// time its length and remaining the seconds left.
	/// </summary>
	protected class EyeInfo
	{
		public Transform tr;

		public Vector3 pivot;

		public Vector3 start;

		public Vector3 target;

		public float time;

		public float remaining;
	}

	public const int EyeLeft_Neural = 3;

	public const int EyeLeft_Fire = 16;

	public const int EyeLeft_Elec = 5;

	public const int EyeRight_Neural = 13;

	public const int EyeRight_Fire = 17;

	public const int EyeRight_Elec = 1;

	private const int SlimeID = 17;

	public tk2dSprite EyeLeft;

	public tk2dSprite EyeRight;

	public float MinEyeMove = -0.08f;

	public float MaxEyeMove = 0.08f;

	public float MinEyeMoveSpeed = 100f;

	public float MaxEyeMoveSpeed = 200f;

	public tk2dSprite VisualSprite;

	public OnBecameVisibleProxy VisibilityProxy;

	public Vector2 MinScale = new Vector2(1f, 1f);

	public Vector2 MaxScale = new Vector2(1.02f, 1.02f);

	public float ScaleSpeed = 8f;

	private float m_timer;

	private float m_moveFactor = 1f;

	private float m_moveSpeedFactor = 1f;

	private float m_scaleFactor = 1f;

	private float m_scaleSpeedFactor = 1f;

	protected bool m_bUpdateEye = true;

	private EyeInfo m_eyeLeft = new EyeInfo();

	private EyeInfo m_eyeRight = new EyeInfo();

	private Slime m_associatedSlime;

	[SerializeField]
	[HideInInspector]
	private eElement m_slimeElem;

	private FeedbackManager.LoopInstance feedbackH;

	public Slime AssociatedSlime => m_associatedSlime;

	[BtmEditorData(BtmEditorDataAttribute.eValueType.ElementSelector, "SlimeElem")]
	public eElement SlimeElem
	{
		get
		{
			return m_slimeElem;
		}
		set
		{
			if (value != m_slimeElem)
			{
				eElement oldElem = m_slimeElem;
				m_slimeElem = value;
				_onSlimeElemChanged(oldElem, m_slimeElem);
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		m_eyeLeft.tr = EyeLeft.transform;
		m_eyeLeft.pivot = m_eyeLeft.tr.localPosition;
		m_eyeRight.tr = EyeRight.transform;
		m_eyeRight.pivot = m_eyeRight.tr.localPosition;
		// A random starting phase means blocks created together do not pulse in step.
		m_timer = Random.Range(0f, 1000f);
		_reinitMove(m_eyeLeft);
		_reinitMove(m_eyeRight);
	}

	public override void Start()
	{
		base.Start();
		_checkAssociatedSlimeCreated();
		VisibilityProxy.Register(_onBecameVisible, _onBecameInvisible);
	}

	protected override void Update()
	{
		base.Update();
		_updateAnim();
	}

	protected void _updateAnim()
	{
		if (m_bUpdateEye)
		{
			_updateMove(m_eyeRight);
			_updateMove(m_eyeLeft);
			m_timer += Time.deltaTime;
			// Y uses 1 - waveX, so its lerp factor spans 0.5..1.5 and Mathf.Lerp clamps it: at
			// waveX 1, x is at max and y halfway; at waveX -1, x is at min and y at max.
			float waveX = Mathf.Sin(m_timer * ScaleSpeed * m_scaleSpeedFactor);
			float waveY = 1f - waveX;
			Vector3 scale = VisualSprite.scale;
			scale.x = Mathf.Lerp(MinScale.x, m_scaleFactor * MaxScale.x, waveX * 0.5f + 0.5f);
			scale.y = Mathf.Lerp(MinScale.y, m_scaleFactor * MaxScale.y, waveY * 0.5f + 0.5f);
			VisualSprite.scale = scale;
		}
	}

	public override bool SlideDestroy(ActorBase _from)
	{
		// Only a source in canon state kills the slime; the splash sticks to that block at this
		// cell, this block is destroyed at end of frame, and true is returned.
		if (_from.IsInCanonState())
		{
			Manager.feedback.play(FeedbackBank.block.slimeDeath, getScreen(), base.position + new Vector3(0f, 0f, -10f), this);
			BtmBlockBase fromBlock = _from as BtmBlockBase;
			if (fromBlock != null)
			{
				fromBlock.StickSplashFrom(x, y, true);
			}
			GppDestroyEndFrame();
			return true;
		}
		return false;
	}

	public override void InventoryUpdate()
	{
		// Keeps eyes and pulse animating while in inventory, without base.Update.
		_updateAnim();
	}

	protected void _updateMove(EyeInfo _eyeInfo)
	{
		_eyeInfo.remaining -= Time.deltaTime;
		// The ratio falls from 1 to 0, and lerping target-to-start puts 1 at start and 0 at
		// target; once negative it is clamped and a new move starts from where the eye stopped.
		float remainingRatio = _eyeInfo.remaining / _eyeInfo.time;
		bool bMoveEnded = false;
		if (remainingRatio < 0f)
		{
			remainingRatio = 0f;
			bMoveEnded = true;
		}
		remainingRatio = MathfExt.Smooth(remainingRatio);
		_eyeInfo.tr.localPosition = Vector3.Lerp(_eyeInfo.target, _eyeInfo.start, remainingRatio);
		if (bMoveEnded)
		{
			_reinitMove(_eyeInfo);
		}
	}

	protected void _reinitMove(EyeInfo _eyeInfo)
	{
		_eyeInfo.start = _eyeInfo.tr.localPosition;
		// Each axis gets a random offset from the pivot within MinEyeMove..MaxEyeMove scaled by
		// m_moveFactor, so with defaults an eye stays within 0.08 of rest per axis.
		_eyeInfo.target = _eyeInfo.pivot + new Vector3(Mathf.Lerp(MinEyeMove * m_moveFactor, MaxEyeMove * m_moveFactor, Random.value), Mathf.Lerp(MinEyeMove * m_moveFactor, MaxEyeMove * m_moveFactor, Random.value), 0f);
		float sqrDistance = Vector3.SqrMagnitude(_eyeInfo.start - _eyeInfo.target);
		// Duration scales with squared distance: a 0.1 step gives 0.01, so 1 to 2 seconds at
		// defaults, or 0.05 to 0.1 seconds with the 0.05 speed factor.
		_eyeInfo.time = Mathf.Lerp(sqrDistance * MinEyeMoveSpeed * m_moveSpeedFactor, sqrDistance * MaxEyeMoveSpeed * m_moveSpeedFactor, Random.value);
		_eyeInfo.remaining = _eyeInfo.time;
	}

	protected void _onBecameInvisible()
	{
		m_bUpdateEye = false;
	}

	protected void _onBecameVisible()
	{
		m_bUpdateEye = true;
	}

	protected void _checkAssociatedSlimeCreated()
	{
		if (m_associatedSlime != null || m_level == null || m_level.IsInEditMode())
		{
			return;
		}
		// The paired actor is created in this block's cell, starts dead, and is added to the
		// rewind archive by hand.
		m_associatedSlime = BtmFactory.CreateActor(SlimeID, x, y, m_level) as Slime;
		m_associatedSlime.SetAssociatedSlimeBlock(this);
		m_associatedSlime.isAlive = false;
		BtmRewind.instance.ManuallyAddArchive(m_associatedSlime);
	}

	protected void _onSlimeElemChanged(eElement _oldElem, eElement _newElem)
	{
		FeedbackLoop feedbackLoop = null;
		switch (_newElem)
		{
		case eElement.Neutral:
			Material = eMaterial.Slime;
			EyeLeft.spriteId = EyeLeft_Neural;
			EyeRight.spriteId = EyeRight_Neural;
			break;
		case eElement.HighVoltageBeam:
			feedbackLoop = FeedbackBank.block.blockElectrifying;
			Material = eMaterial.SlimeElec;
			EyeLeft.spriteId = EyeLeft_Elec;
			EyeRight.spriteId = EyeRight_Elec;
			_propagateElem(eElement.HighVoltageBeam);
			break;
		case eElement.Fire:
			feedbackLoop = FeedbackBank.block.blockFiring;
			Material = eMaterial.SlimeFire;
			EyeLeft.spriteId = EyeLeft_Fire;
			EyeRight.spriteId = EyeRight_Fire;
			_propagateElem(eElement.Fire);
			break;
		// Any other element is forced back through the setter, which re-enters this method with
		// Neutral.
		default:
			SlimeElem = eElement.Neutral;
			EyeLeft.spriteId = EyeLeft_Neural;
			EyeRight.spriteId = EyeRight_Neural;
			break;
		}
		// The running loop is always stopped first, so at most one is attached; neutral leaves
		// feedbackLoop null and starts none.
		checkElementalFeedbackDestruction(_bForceDestruction: true);
		if (m_level != null && feedbackH == null && feedbackLoop != null)
		{
			feedbackH = Manager.feedback.play(feedbackLoop, getScreen(), Vector3.zero, this);
			if (feedbackH.particle != null)
			{
				feedbackH.AttachTo(VisualBase, new Vector3(0f, 0f, -0.08f));
			}
		}
	}

	private void checkElementalFeedbackDestruction(bool _bForceDestruction)
	{
		// Stops the loop when forced or when the element is neutral, detaching any particle first.
		if (feedbackH != null && (_bForceDestruction || m_slimeElem == eElement.Neutral))
		{
			if (feedbackH.particle != null)
			{
				feedbackH.Unattach();
			}
			Manager.feedback.stop(ref feedbackH);
		}
	}

	public override void DestroyImmediate()
	{
		checkElementalFeedbackDestruction(_bForceDestruction: true);
		base.DestroyImmediate();
	}

	public override void OnTrySlideInDir(int _dirx)
	{
		if (m_associatedSlime != null)
		{
			// Stored as the slime's pending walk direction, which TransformIntoSlime keeps when
			// passed 0.
			m_associatedSlime.WalkingDirDeffered = _dirx;
		}
	}

	protected override void _onMaterialChanged(eMaterial _oldMaterial, eMaterial _newMaterial)
	{
		switch (_newMaterial)
		{
		case eMaterial.SlimeElec:
			SlimeElem = eElement.HighVoltageBeam;
			break;
		case eMaterial.SlimeFire:
			SlimeElem = eElement.Fire;
			break;
		default:
			SlimeElem = eElement.Neutral;
			break;
		}
		base._onMaterialChanged(_oldMaterial, _newMaterial);
	}

	protected override void _onStateChange(eBlockState _previousState, eBlockState _nextState)
	{
		base._onStateChange(_previousState, _nextState);
		_updateFactors(_nextState);
	}

	private void _updateFactors(eBlockState _state)
	{
		// Mouth attraction, standing in a level, or the unknown state give calm factors. Any other
		// state widens eye moves to 1.2 and makes them 20 times quicker. It also swells the pulse
		// by 1.1 and doubles its speed.
		if (_state == eBlockState.BS_MouthAttracted)
		{
			_setFactor(1f, 1f, 1f, 1f);
			return;
		}
		if (m_level != null && IsStandingState(_state))
		{
			_setFactor(1f, 1f, 1f, 1f);
			return;
		}
		if (_state != eBlockState.BS_Unkown)
		{
			_setFactor(1.2f, 0.05f, 1.1f, 2f);
		}
		else
		{
			_setFactor(1f, 1f, 1f, 1f);
		}
	}

	protected void _setFactor(float _moveFactor, float _speedFactor, float _scaleFactor, float _scaleSpeedFactor)
	{
		// Eye moves restart only when a move factor changes, so repeating a state does not cut a
		// move short; scale factors take effect on the next _updateAnim.
		if (_speedFactor != m_moveSpeedFactor || m_moveFactor != _moveFactor)
		{
			m_moveSpeedFactor = _speedFactor;
			m_moveFactor = _moveFactor;
			_reinitMove(m_eyeLeft);
			_reinitMove(m_eyeRight);
		}
		m_scaleSpeedFactor = _scaleSpeedFactor;
		m_scaleFactor = _scaleFactor;
	}

	protected void _propagateElem(eElement _elem)
	{
		if (m_level != null)
		{
			int globalLiID = GlobalLiID;
			int globalCoID = GlobalCoID;
			// Visits the four Neighbour entries on this layer, passing the offset from this block
			// to the neighbour as the contact direction.
			for (int i = 0; i < 4; i++)
			{
				int diry = ActorBase.Neighbour[i, 1];
				int dirx = ActorBase.Neighbour[i, 0];
				BtmBlockBase neighbour = Level.GetActorAt(LayerID, globalLiID + diry, globalCoID + dirx) as BtmBlockBase;
				if (neighbour != null && neighbour != this)
				{
					neighbour.OnElementContact(this, _elem, dirx, diry);
				}
			}
		}
	}

	public void SetAssociatedSlime(Slime _slime)
	{
		m_associatedSlime = _slime;
	}

	public void TransformIntoSlime(float _x, float _y, int _walkDir)
	{
		// Requires m_associatedSlime to have been set by _checkAssociatedSlimeCreated or
		// SetAssociatedSlime.
		GppDestroy();
		if (m_associatedSlime.SlimeElement != SlimeElem)
		{
			m_associatedSlime.SlimeElement = SlimeElem;
		}
		m_associatedSlime.x = _x;
		m_associatedSlime.y = _y;
		m_associatedSlime.sx = 1f;
		m_associatedSlime.sy = 1f;
		m_associatedSlime.isAlive = true;
		if (_walkDir == 0)
		{
			_walkDir = m_associatedSlime.WalkingDirDeffered;
		}
		m_associatedSlime.WalkingDirDeffered = _walkDir;
		m_associatedSlime.GoToState(Character.eMoveState.Walking);
	}

	public void CreateFromSlime(Slime _slime, float _x, float _y)
	{
		// Registration is allowed and position, scale and transform are synced before Register;
		// the block then stands, takes the slime's element, and CheckGroupAffect runs last.
		AllowRegister();
		x = _x;
		y = _y;
		sx = 1f;
		sy = 1f;
		ForceSyncTransform(false);
		Register();
		Visible = true;
		GoToState(eBlockState.BS_Standing);
		if (SlimeElem != _slime.SlimeElement)
		{
			SlimeElem = _slime.SlimeElement;
		}
		CheckGroupAffect();
	}

	public override void Collect()
	{
		base.Collect();
		_updateFactors(eBlockState.BS_MouthAttracted);
	}

	public override void Uncollect(bool _restorePos = false, float _x = -1f, float _y = -1f)
	{
		base.Uncollect(_restorePos, _x, _y);
		// BS_Standing gives calm factors when in a level and IsStandingState accepts it, otherwise
		// the agitated set.
		_updateFactors(eBlockState.BS_Standing);
	}
}
