/*
 * A state-driven walker. Start sends an idle slime, outside edit mode, into Walking. From then on,
 * each movement state's delegate reads its tuning from the current BtmGameplayTable and picks the
 * next state: Walking goes to Pivoting on a side hit, Pivoting and ShakeFalling move on by time
 * spent in the state, and Falling ends in _checkReception. Walking and falling share _move, which
 * sets m_bCollideX through _onCollideX for the walk delegate to read right after. The rewind
 * region saves a FrameArchive per frame and restores it, with PreLoad taking the slime out of the
 * grid first.
 */
using UnityEngine;

// The walking slime: the creature a slime block turns into (BtmBlockSlime.TransformIntoSlime) and back (BtmBlockSlime.CreateFromSlime).
// It walks along the ground, turns back at walls, shakes then falls where the ground ends; a canon shot kills it.
public class Slime : Character, IArchivable
{
	/// <summary>
	/// The element is serialized but hidden from the inspector; set it through SlimeElement so that
	/// the material follows it.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private eElement m_slimeElement = eElement.Neutral;

	/// <summary>
	/// Set by SetAssociatedSlimeBlock; while it is null, DirectAttrack refuses every attraction.
	/// </summary>
	private BtmBlockSlime m_associatedSlimeBlock = null;
	/// <summary>
	/// Read and reset to 0 by _onStateChange when the slime enters Walking.
	/// </summary>
	private int m_walkingDirDeffered = 0;
	/// <summary>
	/// Cleared at the start of each _move and set by _onCollideX, so it only holds the result of
	/// the last move.
	/// </summary>
	private bool m_bCollideX = false;

	[BtmEditorData("SlimeElement", "Element carried by the slime")]
	public eElement SlimeElement
	{
		get { return m_slimeElement; }
		set
		{
			m_slimeElement = value;
			// High voltage and fire get their own materials; every other element falls back to the
			// plain slime material.
			switch (value)
			{
				case eElement.HighVoltageBeam: Material = eMaterial.SlimeElec; break;
				case eElement.Fire: Material = eMaterial.SlimeFire; break;
				default: Material = eMaterial.Slime; break;
			}
		}
	}

	// the way to walk when the slime starts walking next (0: the way it faces)
	public int WalkingDirDeffered
	{
		get { return m_walkingDirDeffered; }
		set { m_walkingDirDeffered = value; }
	}

	public void SetAssociatedSlimeBlock(BtmBlockSlime _block)
	{
		m_associatedSlimeBlock = _block;
		if (_block != null)
		{
			// The link goes both ways, so the block also knows its slime; passing null clears only
			// this side.
			_block.SetAssociatedSlime(this);
		}
	}

	public override void Start()
	{
		base.Start();
		// In edit mode, or when a state other than Idle is already set, the slime is left as it
		// is.
		if (m_level != null && !m_level.IsInEditMode() && m_moveState == eMoveState.Idle)
		{
			_goToState(eMoveState.Walking);
		}
	}

	protected override void _onStateChange(eMoveState _previousState, eMoveState _nextState)
	{
		base._onStateChange(_previousState, _nextState);

		// For example, WalkingDirDeffered = -1 makes the slime face left on its next walk; the
		// value is then cleared, so later walks keep whatever facing they have.
		if (_nextState == eMoveState.Walking && m_walkingDirDeffered != 0)
		{
			facingRight = m_walkingDirDeffered > 0;
			m_walkingDirDeffered = 0;
		}

		if (_nextState == eMoveState.Falling || _nextState == eMoveState.Walking)
		{
			// Each walk or fall starts from rest, so no speed carries over from the previous
			// state.
			m_velocity = Vector2.zero;
		}

		if (_previousState == eMoveState.ShakeFalling)
		{
			// Leaving the shake puts the visual back on its position.
			ShakeX = 0.0f;
		}
	}

	protected override void _walkDelegate(float _dt)
	{
		BtmGameplayTable table = BtmGameplayTable.Current;
		float dirx = m_factorDirectionMoves.x;
		// Only the horizontal acceleration is signed by m_factorDirectionMoves.x; the vertical one
		// still applies while walking, and _move drops the vertical speed whenever it cannot move
		// on y.
		m_velocity.x = _computeVelocity(_dt, m_velocity.x, table.SlimeAcceleration.x * dirx, table.SlimeDrag.x, table.SlimeMaxVelocity.x);
		m_velocity.y = _computeVelocity(_dt, m_velocity.y, table.SlimeAcceleration.y, table.SlimeDrag.y, table.SlimeMaxVelocity.y);

		_move(_dt, true);

		// A side hit ends the walk at once, so the slime pivots instead of checking for a fall.
		if (m_bCollideX)
		{
			_goToState(eMoveState.Pivoting);
			return;
		}
		_checkFall();
	}

	protected override void _shakeFallDelegate(float _dt)
	{
		BtmGameplayTable table = BtmGameplayTable.Current;
		// A sine of the time in the state: with an amplitude of 0.1, the offset swings between
		// -0.1 and 0.1.
		ShakeX = Mathf.Sin(m_helperTimeState * table.SlimeFreqShake) * table.SlimeAmplitudeShake;
		if (m_helperTimeState >= table.SlimeTimeShake)
		{
			_goToState(eMoveState.Falling);
		}
	}

	protected override void _fallDelegate(float _dt)
	{
		BtmGameplayTable table = BtmGameplayTable.Current;
		m_velocity.x = 0.0f;
		// The fall has no drag on its vertical speed, and _move is told not to stop at edges.
		m_velocity.y = _computeVelocity(_dt, m_velocity.y, table.SlimeAcceleration.y, 0.0f, table.SlimeMaxVelocity.y);

		_move(_dt, false);
		_checkReception();
	}

	protected override void _pivotingDelegate(float _dt)
	{
		if (m_helperTimeState >= BtmGameplayTable.Current.SlimeTimePivoting)
		{
			_goToState(eMoveState.Walking);
		}
	}

	// moves by the velocity, stopped by the blocks of the physics layer (and, walking, by the edge of the ground)
	protected void _move(float _dt, bool _bStopAtEdges)
	{
		// m_factorMoves scales the step on each axis; CollideWithLayer then shortens dx and dy to
		// what the physics layer allows.
		float dx = m_velocity.x * _dt * m_factorMoves.x;
		float dy = m_velocity.y * _dt * m_factorMoves.y;
		m_bCollideX = false;

		m_level.CollideWithLayer(BtmLayer.eBtmLayerType.BLT_Physics, this, ref dx, ref dy, _onCollideX, _onCollideY, _bStopAtEdges, false, null);

		// m_velocityMove keeps the speed actually travelled, which a collision can make lower than
		// m_velocity.
		m_velocityMove.x = dx / _dt;
		m_velocityMove.y = dy / _dt;
		// No vertical movement means the slime is blocked on y, so its vertical speed is dropped
		// rather than left to build up.
		if (dy == 0.0f)
		{
			m_velocity.y = 0.0f;
		}

		x += dx;
		y += dy;
		ForceSyncTransform();
	}

	protected void _onCollideX(ActorBase _actor)
	{
		m_bCollideX = true;
		m_velocity.x = 0.0f;
	}

	protected void _onCollideY(ActorBase _actor)
	{
		m_velocity.y = 0.0f;
	}

	// drawn by a mouth: the slime turns back into its block, which flies to the mouth
	public override bool DirectAttrack(ActorBase _attractor)
	{
		if (m_associatedSlimeBlock == null || m_level == null || !isAlive)
		{
			return false;
		}

		float blockx;
		float blocky;
		// The block reappears on the centre of the cell the slime stands in.
		BtmGridUtil.SnapToGrid(GlobalLiID, GlobalCoID, out blockx, out blocky);
		// The slime is destroyed before the block is rebuilt from it, and then the block answers
		// the attraction itself.
		GppDestroy();
		m_associatedSlimeBlock.CreateFromSlime(this, blockx, blocky);
		return m_associatedSlimeBlock.DirectAttrack(_attractor);
	}

	// a canon shot kills the slime
	public override bool SlideDestroy(ActorBase _from)
	{
		// Only an actor in canon state kills the slime; any other slide leaves it alive and
		// returns false.
		if (_from.IsInCanonState())
		{
			Manager.feedback.play(FeedbackBank.block.slimeDeath, getScreen(), position + new Vector3(0f, 0f, -10f), this);
			m_level.slimeKillCount++;
			GppDestroyEndFrame();
			return true;
		}
		return false;
	}

	public override void OnStopBlock(BtmBlockBase _block, int _dirx, int _diry)
	{
		// A block that stops against the slime kills it only if that block is in canon state.
		SlideDestroy(_block);
	}

	// a dead slime stays out of the level grid
	protected override void _register()
	{
		if (gameObject.activeSelf)
		{
			base._register();
		}
	}

	protected override void _recomputeDepthPositionning()
	{
		if (VisualBase != null)
		{
			if (m_level != null)
			{
				Vector3 depthPos = m_position;
				DepthSorter.ComputeDepth((int)m_layer, ref depthPos, 0.0f, 0.0f);
				// Only the depth comes from the sorter; the x and y of the shake position are
				// kept.
				m_shakePosition.z = depthPos.z;
			}
			else
			{
				m_shakePosition.z = m_position.z;
			}
			VisualBase.localPosition = m_shakePosition;
		}
	}

	#region Rewind
	public class FrameArchive
	{
		public Vector3 position;
		public BtmCellID m_globalCellID;
		public eMoveState m_moveState;
		public Vector2 m_velocity;
		public float m_helperTimeState;
		public bool m_bFacingRight;
		public bool m_bAlive;

		public static int sizeOf
		{
			// Byte sizes of the fields in order: 12 for the position's three floats, 8, 4, 8 for
			// the two velocity floats, 4, and 1 for each bool, 37 in all.
			get { return 12 + 8 + 4 + 8 + 4 + 1 + 1; }
		}
	}

	public bool useArchive { get { return true; } }
	public System.Type archiveType { get { return typeof(FrameArchive); } }
	public int sizeOf { get { return FrameArchive.sizeOf; } }

	public object Save()
	{
		FrameArchive archive = new FrameArchive();
		archive.position = m_position;
		archive.m_globalCellID = m_globalCellID;
		archive.m_moveState = m_moveState;
		archive.m_velocity = m_velocity;
		archive.m_helperTimeState = m_helperTimeState;
		archive.m_bFacingRight = facingRight;
		archive.m_bAlive = isAlive;
		return archive;
	}

	public void PreLoad()
	{
		// The slime leaves the grid before its position is overwritten, since Load syncs the
		// transform without registering it again.
		Unregister();
	}

	public void Load(object _frame)
	{
		FrameArchive archive = (FrameArchive)_frame;
		position = archive.position;
		m_globalCellID = archive.m_globalCellID;
		ForceSyncTransformWithoutRegisterSync();
		facingRight = archive.m_bFacingRight;
		ShakeX = 0.0f;

		m_moveState = archive.m_moveState;
		// The state's entry runs before velocity and state time are restored, so the archived
		// values win over whatever the entry set.
		_onEnterState(m_moveState);
		m_velocity = archive.m_velocity;
		m_helperTimeState = archive.m_helperTimeState;

		// Being alive is stored as the game object's active flag; _register skips inactive slimes.
		if (gameObject.activeSelf != archive.m_bAlive)
		{
			gameObject.SetActive(archive.m_bAlive);
		}
		m_bVisible = archive.m_bAlive;
	}

	public void Pause()
	{
		// Disabling the component stops Unity from calling its update methods until Unpause.
		enabled = false;
	}

	public void Unpause()
	{
		enabled = true;
	}
	#endregion
}
