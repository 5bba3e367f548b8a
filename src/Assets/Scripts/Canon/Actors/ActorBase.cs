/*
 * Base behaviour for grid-placed game objects. It keeps a cached position and scale that setters
 * mark dirty and that _syncTransform later writes to the Unity transform; that step records the
 * move delta and re-registers the actor when its grid cell changes. Static tables and helpers
 * convert between direction ids (N, S, W, E, U), bit masks, unit steps and rotations, and the
 * contact, stick, feedback and overlap code index them. Contact begin, end and custom events reach
 * neighbours by looking up the four adjacent cells, and begin and end are also passed to the
 * pooled material behaviour built for the current material. Destroy and undestroy pair
 * registration with the GameObject's active state, and subclasses supply depth placement and the
 * actual register and unregister steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

[RequireComponent (typeof(BtmBoxCollider))]
public abstract class ActorBase : MonoBehaviour, IAudioAttenuationSource, IActorHandler, IInputBlocker
{
    /// <summary>
    /// Actors carrying this ID report RequireSave false and CanBeDeleted false.
    /// </summary>
    private const int PsychobotID = 16;

    /// <summary>
    /// Selects which neighbour callback _propagateContactMessage invokes: Begin calls OnContact,
    /// End calls OnContactEnd and Custom calls OnCustomContact. Only Begin and End also go through
    /// the material behaviour.
    /// </summary>
    protected enum ContactMessage
    {
        Begin,
        End,
        Custom,
    }

    /// <summary>
    /// Direction ids index every per-direction table below. U stands for no direction, and
    /// DirIdFromDirxDiry returns it for (0, 0) and for any diagonal step.
    /// </summary>
    public const int N = 0;
    public const int S = 1;
    public const int W = 2;
    public const int E = 3;
    public const int U = 4;

    /// <summary>
    /// Each mask is 1 shifted left by the matching direction id, so IsDirContainedInMask can test
    /// membership; W is 2, so WMask is 1 &lt;&lt; 2 = 4.
    /// </summary>
    public const int NMask = 1;
    public const int SMask = 2;
    public const int WMask = 4;
    public const int EMask = 8;
    public const int UMask = 16;

    /// <summary>
    /// Two-direction combinations, e.g. NWMask = 1 | 4 = 5.
    /// </summary>
    public const int NWMask = NMask | WMask;
    public const int NEMask = NMask | EMask;
    public const int SWMask = SMask | WMask;
    public const int SEMask = SMask | EMask;

    /// <summary>
    /// One pool factory is shared by every actor; _buildMaterialBehavior releases and creates
    /// behaviours through it.
    /// </summary>
    public static MaterialBehaviorPoolFactory MaterialBehaviorPoolFactory { get { return m_MaterialBehaviorPoolFactory; } }
    private static MaterialBehaviorPoolFactory m_MaterialBehaviorPoolFactory = new MaterialBehaviorPoolFactory();

    /// <summary>
    /// Maps each of the 15 non-empty combinations of the N, S, W and E masks to a short animation
    /// key; for example SMask + WMask = 2 + 4 = 6 maps to "ld".
    /// </summary>
    protected static Dictionary<int, string> AnimLinkDictionnary = new Dictionary<int, string>() {   {    SMask+WMask, "ld"}, {  WMask+EMask, "lr"},
																									 {  NMask+WMask, "lu"}, { SMask+EMask, "rd"},
                                                                                                     {NMask+EMask, "ru"}, { SMask+WMask+EMask, "td"},
																									 {  NMask+SMask+WMask, "tl"}, { NMask+SMask+EMask, "tr"},
		                                                                                             { NMask+WMask+EMask, "tu"}, { NMask+SMask, "ud"}, 
		{  NMask+SMask+WMask+EMask, "x" }, {  NMask, "u"}, {  SMask, "d"}, { WMask, "l" }, { EMask, "r" }
    };

	/// <summary>
	/// Unit step per direction id as {dx, dy}: N is +y, S is -y, W is -x, E is +x, U gives no step,
	/// and the sixth row is also zero.
	/// </summary>
	public static int[,] Neighbour = {  {  0,  1}, {  0, -1}, { -1,  0}, {  1,  0}, { 0, 0}, { 0, 0}};
	/// <summary>
	/// Indexed as [1 - diry, dirx + 1] by DirIdFromDirxDiry. The top row is diry = 1 (N), the
	/// middle row is diry = 0 (W, U, E) and the bottom row is diry = -1 (S); the corners are
	/// diagonals and resolve to U.
	/// </summary>
	public static int[,] DirArray  = { {  U,  N,  U}, {  W,  U,  E}, {  U,  S,  U}};
	/// <summary>
	/// Per-direction Z angles in degrees and matching rotations, with identity for U and the entry
	/// after it. An eDirection is cast straight to int to index these.
	/// </summary>
	public static float[] DirAngleZ = { 0, 180, 90, -90, 0, 0 };
	public static Quaternion[] DirAngleQuat = { Quaternion.identity, Quaternion.AngleAxis(180, Vector3.back), Quaternion.AngleAxis(-90, Vector3.back), Quaternion.AngleAxis(90, Vector3.back), Quaternion.identity, Quaternion.identity};
	/// <summary>
	/// Second rotation set, used by PlayRejectInVoidFeedbacks. N and S turn about the x axis, while
	/// W and E combine a turn about y with a turn about forward.
	/// </summary>
	public static Quaternion[] DirAngleQuatBis = { Quaternion.AngleAxis(-90, Vector3.right), Quaternion.AngleAxis(90, Vector3.right), Quaternion.AngleAxis(-90, Vector3.up) * Quaternion.AngleAxis(90, Vector3.forward), Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(90, Vector3.forward), Quaternion.identity, Quaternion.identity};

	//invdirs[_dirid] = opposite_dir
	public static int[] m_OppositeNSWE = new int[] { S, N, E, W, U };
	//perpdirs[_dirid] = perp directions
	public static int[] m_PerpendicularNSWE1 = new int[] { E, E, N, N, U };
	/// <summary>
	/// Together with the table above, gives the two directions at right angles: N and S map to E
	/// and W, W and E map to N and S, and U maps to U twice.
	/// </summary>
	public static int[] m_PerpendicularNSWE2 = new int[] { W, W, S, S, U };
    
    /// <summary>
    /// Written through the Material property, so a change rebuilds the behaviour and remaps the
    /// sprite.
    /// </summary>
    [SerializeField][HideInInspector]
    private eMaterial m_material = eMaterial.None;
    /// <summary>
    /// Set in Start and on each material change and null before Start, which is why uses in this
    /// class check it.
    /// </summary>
    protected MaterialBehavior m_materialBehavior = null;

    /// <summary>
    /// Serialized mirrors of the stick state. _setStick rereads all four from m_stickBehavior after
    /// each change, and the Stick properties return them.
    /// </summary>
    [HideInInspector][SerializeField]
    private bool m_bStickN = false;
    [HideInInspector][SerializeField]
    private bool m_bStickS = false;
    [HideInInspector][SerializeField]
    private bool m_bStickE = false;
    [HideInInspector][SerializeField]
    private bool m_bStickW = false;
    /// <summary>
    /// Created lazily by _setStick the first time a side is set to stick.
    /// </summary>
    protected StickBehavior m_stickBehavior = null;


    /// <summary>
    /// Stays -1 until assigned; RequireSave treats any negative ID as not to be saved.
    /// </summary>
    protected int m_ID = -1;
    public Transform VisualBase;
	protected BtmLevel m_level = null;
	/// <summary>
	/// Cached in Awake and returned by the transform property in place of Component.transform.
	/// </summary>
	protected Transform m_transform = null;
	/// <summary>
	/// Pending local position and scale. Setters write here and raise the dirty flags, and
	/// _syncTransform copies the values to m_transform.
	/// </summary>
	protected Vector3 m_position = Vector3.zero;
	protected Vector3 m_scale = Vector3.zero;
	protected bool m_bDirtyTr = false;
	protected bool m_bDirtySc = false;
	/// <summary>
	/// Per-axis distance covered by the last applied move and the frame it happened in. They are
	/// cleared once more than one frame passes with no move.
	/// </summary>
	protected float m_moveDx = 0.0f;
	protected float m_moveDy = 0.0f;
	protected int m_moveFrame = 0;
	protected BtmLayer.eBtmLayerType m_layer;
	/// <summary>
	/// Grid cell the actor is indexed under. _syncTransform and ShiftScreen update it; GlobalLiID,
	/// GlobalCoID and getScreen read it without syncing.
	/// </summary>
	protected BtmCellID m_globalCellID;
	/// <summary>
	/// Changed by AllowRegister; withdrawing permission while registered unregisters at once.
	/// </summary>
	protected bool m_bAllowRegister = false;
	/// <summary>
	/// _syncTransform reads this to decide whether a cell change needs an unregister and register
	/// pair.
	/// </summary>
	protected bool m_bRegistered = false;
	public BtmBoxCollider m_collider = null;
    private ActorBase m_prefab = null;
	protected bool m_bCanBeFoundInSearchQuery = true;

    /// <summary>
    /// Makes IsConsideredAsStatic true whatever the material.
    /// </summary>
    public bool AlwaysStatic = false;

    [HideInInspector][SerializeField]
    protected string m_DBG_STR = string.Empty; 

    // shaking position
    protected Vector3 m_shakePosition = Vector3.zero;

    /// <summary>
    /// Hooks that subclasses supply. _syncTransform and ShiftScreen call the depth hook after a
    /// position change; Register, Unregister, AllowRegister and cell changes call the other two.
    /// </summary>
    protected abstract void _recomputeDepthPositionning();
    protected abstract void _register();
    protected abstract void _unregister();
    
    #region "interface IActorHandler"

	//we play all handling, explicitly calling feedback when needed instead of h
	//handling everything in a generic way
	void IActorHandler.OnHandlingBegin() { _OnHandlingBegin(); }
	/// <summary>
	/// Each interface call forwards to a protected virtual, so subclasses override behaviour
	/// without reimplementing the interface. Rotation ends here with no effect.
	/// </summary>
	void IActorHandler.OnHandlingEnd(int _dirx, int _diry) { _OnHandlingEnd(_dirx, _diry); }
	void IActorHandler.OnHandlingHide() { _OnHandlingHide(); }
	void IActorHandler.OnHandlingShow() { _OnHandlingShow(); }
	void IActorHandler.OnHandlingMove(float _x, float _y) { _OnHandlingMove(_x, _y); }
	void IActorHandler.OnHandlingDepth(float _z) { _OnHandlingDepth(_z); }
	void IActorHandler.OnHandlingRotate(float _rz) { }
	void IActorHandler.OnHandlingImpulse(eDirection _direction, float _speed) { _OnHandlingImpulse(_direction, _speed); }

    #endregion "interface IActorHandler"

	#region "direction Helpers"

	/// <summary>
	/// Rotation lookups; the eDirection overloads use the enum's integer value as the table index.
	/// </summary>
	public static Quaternion getRotation(eDirection _direction) { return DirAngleQuat[(int)_direction]; }
	public static Quaternion getRotation(int _dirID) { return DirAngleQuat[_dirID]; }
	public static Quaternion getRotationBis(eDirection _direction) { return DirAngleQuatBis[(int)_direction]; }
	public static Quaternion getRotationBis(int _dirID) { return DirAngleQuatBis[_dirID]; }

	/// <summary>
	/// OppositeDirId(W) returns E, and U maps to itself.
	/// </summary>
	public static int OppositeDirId(int _dirId) { return m_OppositeNSWE[_dirId]; }
	/// <summary>
	/// PerpendicularDirIds(N) yields E and W; U yields U twice.
	/// </summary>
	public static void PerpendicularDirIds(int _dirId, out int _dir1, out int _dir2) { 
        _dir1 = m_PerpendicularNSWE1[_dirId];
        _dir2 = m_PerpendicularNSWE2[_dirId];
    }

    /// <summary>
    /// Trace: (0, 1) flips diry to -1 and reads DirArray[0, 1] = N, while (1, -1) reads DirArray[2,
    /// 2] = U. Inputs beyond ±1 are clamped first, so (5, 0) reads as E.
    /// </summary>
    public static int DirIdFromDirxDiry(int _dirx, int _diry) {
		//date, _dirx E [-1 & 1], _diry E [-1 & 1] exept (_dirx, _diry) = (0, 0)
		//y axis is inversed 
		_dirx = Mathf.Clamp(_dirx, -1, 1);
		_diry = Mathf.Clamp(_diry, -1, 1) * -1;
		return DirArray[_diry + 1, _dirx + 1];
	}

    public static int DirIdFromDirxDiry(int _dirx, int _diry, float _moveDx, float _moveDy)
    {
		//choose what is the diagonal dir we want according to dirx & diry.
		//in the case (_dirx, _diry) = (0, 0) then (_moveDx, _moveDy) are used.

        int dirId = DirIdFromDirxDiry(_dirx, _diry);

		// Only a diagonal or a null step comes back as U. For a diagonal, the axis already being
		// moved along is dropped: moving horizontally keeps the vertical part, otherwise the
		// horizontal part is kept. Example: (1, 1) with moveDx = 0.3 gives N, and (0, 0) stays U.
		if (dirId == U) {
			if ( _moveDx != 0.0f ) {
				if ( _diry > 0 )
					dirId = N;
				else if ( _diry < 0 ) 
					dirId = S;
			} else if ( _moveDy != 0.0f ) {
				if ( _dirx > 0 )
					dirId = E;
				else if ( _dirx < 0 ) 
					dirId = W;
			}
		}

        return dirId;
    }

    /// <summary>
    /// Returns the unit step for a direction id; U returns (0, 0).
    /// </summary>
    public static void DxDyFromDirId(int _dirId, out int dx, out int dy) {
		//diirection is a movement to a square filling direction
		dx = Neighbour[_dirId, 0];
		dy = Neighbour[_dirId, 1];
	}

    /// <summary>
    /// Reduces a float move to signs, so (0.2, -0.5) gives (1, -1) and a zero axis stays 0.
    /// </summary>
    public static void DxDyFromMove(float _moveDx, float _moveDy, out int dx, out int dy) {
		//move is a movement to a neighbour filling direction
		dx = 0;
		if ( _moveDx != 0.0f ) {
			dx = (_moveDx > 0.0f) ? 1 : -1;
		}

		dy = 0;
		if ( _moveDy != 0.0f ) {
			dy = (_moveDy > 0.0f) ? 1 : -1;
		}
	}

	/// <summary>
	/// A move on both axes is diagonal and yields U: (0.2, -0.5) ends as U, and (0, -0.5) ends as
	/// S.
	/// </summary>
	public static int DirIdFromMove(float _moveDx, float _moveDy) {
		int dirx, diry;
		DxDyFromMove(_moveDx, _moveDy, out dirx, out diry);
		return DirIdFromDirxDiry(dirx, diry);
	}

	/// <summary>
	/// IsOppositeDirs(U, U) is true, since U is its own opposite.
	/// </summary>
	public static bool IsOppositeDirs(int _dir1, int _dir2) {
		return (m_OppositeNSWE[_dir1] == _dir2);
	}

    public static bool IsOppositeDirs(eDirection _dir1, eDirection _dir2) {
        return IsOppositeDirs((int)_dir1, (int)_dir2);
    }


	/// <summary>
	/// Shift binds tighter than &amp;, so this tests bit 1 &lt;&lt; _dir; W in NWMask gives 4 &amp;
	/// 5 = 4 &gt; 0, which is true.
	/// </summary>
	public static bool IsDirContainedInMask(int _dir, int _mask) {
		return ((1 << _dir & _mask) > 0);
	}

    #endregion "direction Helpers"

	//squared distance shortcut function
	public static float SqrDist(ActorBase a1, ActorBase a2) {
		// Uses the cached x and y only, including unapplied moves, and skips the square root so
		// distances can be compared cheaply.
		float x = a1.x - a2.x;
		float y = a1.y - a2.y;
		x *= x;
		y *= y;
		return x + y;
	}

    public int ID { get { return m_ID; } set { m_ID = value; } }

    public MaterialBehavior MaterialBehavior { get { return m_materialBehavior; } }
    /// <summary>
    /// An actor with no level is taken as held in the inventory.
    /// </summary>
    public bool isInInventory { get { return (m_level == null); } }
	public BtmLevel Level { get { return m_level; } set { m_level = value; } }

	protected virtual bool CanBeDestroyedByTNTOverride() { return true; }
	protected virtual bool ConsideredAsStaticOverride() { return false; }

	/// <summary>
	/// Needs Level set because it reads the level's material palette; both the subclass hook and
	/// the palette must allow TNT destruction.
	/// </summary>
	public bool CanBeDestroyedByTNT {
		get {
            return CanBeDestroyedByTNTOverride() && m_level.ActorPalette.m_materialPalette.CanBeDestroyedByTNT(Material);
		}
	}

	/// <summary>
	/// Applies any pending position first so the cell reflects the latest move; GlobalCoID and
	/// GlobalLiID below skip that step.
	/// </summary>
	public int GlobalCellIDx {
		get{
			_syncTransform();
			return m_globalCellID.x;
		}
	}

	public int GlobalCellIDy {
		get{
			_syncTransform();
			return m_globalCellID.y;
		}
	}

    public virtual bool AllowContactSplashWith(ActorBase _actor) { return true; }
    public virtual bool IsInCanonState() { return false; }

    protected bool m_bVisible = true;

    /// <summary>
    /// The setter calls _onVisibilityChanged only on an actual change, so setting the same value
    /// twice sends no contact messages.
    /// </summary>
    public bool Visible {
        get { return m_bVisible; }
        set {
            if (m_bVisible != value) {
                m_bVisible = value;
                _onVisibilityChanged(value);
            }
        }
    }

    public bool CanBeFoundInSearchQuery { get { return m_bCanBeFoundInSearchQuery; } set { m_bCanBeFoundInSearchQuery = value; } }

    /// <summary>
    /// Negative IDs and the Psychobot ID are not saved, while only the Psychobot ID blocks
    /// deletion.
    /// </summary>
    public bool RequireSave { get { return ID >= 0 && ID != PsychobotID; } }
    public bool CanBeDeleted { get { return ID != PsychobotID; } }

    [BtmEditorLiveDebugViewData("debug string")]
    public string DEBUG_STR {
        get { return m_DBG_STR;  } 
        set { if(m_DBG_STR != value) { m_DBG_STR = value; } }
    }

    /// <summary>
    /// Hides Component.transform with the Transform cached in Awake; it is null before Awake runs.
    /// </summary>
    public new Transform transform { get { return m_transform; } }

    [BtmEditorLiveDebugViewData("Registered")]
    public bool Registered { get { return m_bRegistered; } }

	public virtual void RayCastCollider(float _fromx, float _fromy, int _dirx, int _diry, out float _x, out float _y) {
		m_collider.RayCast(_fromx, _fromy, _dirx, _diry, out _x, out _y);
	}

    public virtual void OnVisualBaseColorChanged(Color _color) { }

    public ActorBase Prefab { get { return m_prefab; } set { m_prefab = value; } }

    /// <summary>
    /// Move deltas survive one frame with no move, so this stays true through the frame after the
    /// last move.
    /// </summary>
    public virtual bool IsMoving() { return (MoveDx != 0.0f || MoveDy != 0.0f); } 

	public float MoveDx{ get { return m_moveDx; } }
	public float MoveDy{ get { return m_moveDy; } }

    /// <summary>
    /// Writes the whole shake vector to VisualBase.localPosition, so its z is 0 and any other local
    /// offset of VisualBase is replaced. With no VisualBase, reads return 0 and writes are ignored.
    /// </summary>
    public float ShakeX { get { return (VisualBase) ? m_shakePosition.x : 0.0f; } 
                          set { if (VisualBase && m_shakePosition.x != value) { m_shakePosition.x = value; VisualBase.localPosition = m_shakePosition; } } }
    public float ShakeY { get { return (VisualBase) ? m_shakePosition.y : 0.0f; } 
                          set { if (VisualBase && m_shakePosition.y != value) { m_shakePosition.y = value; VisualBase.localPosition = m_shakePosition; } } }

    /// <summary>
    /// The vector points from the other actor toward this one.
    /// </summary>
    public virtual Vector3 ContactSplashDir(ActorBase _actor) { return position - _actor.position; }

    /// <summary>
    /// Each setter only marks the transform dirty; the Unity transform moves at the next
    /// _syncTransform, which Update runs every frame.
    /// </summary>
    public Vector3 position { get { return m_position; } set { m_position = value; m_bDirtyTr = true; } }
    public float x { get { return m_position.x; } set { m_position.x = value; m_bDirtyTr = true; } }
    public float y { get { return m_position.y; } set { m_position.y = value; m_bDirtyTr = true; } }
    public float z { get { return m_position.z; } set { m_position.z = value; m_bDirtyTr = true; } }
    public float sx { get { return m_scale.x; } set { m_scale.x = value; m_bDirtySc = true; } }
    public float sy { get { return m_scale.y; } set { m_scale.y = value; m_bDirtySc = true; } }

    /// <summary>
    /// Cached cell values, read without applying pending moves.
    /// </summary>
    public int GlobalLiID { get { return m_globalCellID.y; } }
    public int GlobalCoID { get { return m_globalCellID.x; } }
    public BtmCellID GlobalCellID { get { return m_globalCellID; } }

    /// <summary>
    /// Copies the scene transform into the cache with z forced to 0; the first sync after a
    /// position change writes that z back to the transform.
    /// </summary>
    public virtual void Awake() {
        m_transform = base.transform;
        m_position = m_transform.localPosition;
        m_position.z = 0.0f;
        m_scale = m_transform.localScale;
    }

    /// <summary>
    /// Builds the behaviour for the serialized material once the object starts.
    /// </summary>
    public virtual void Start() {
        _buildMaterialBehavior();
    }

   #region "ActorBase"

   public IActorHandler GetIActorHandler() { return this; }

   public virtual BtmBeamBoxCollider GetBeamCollider() { return null; }

   public virtual BtmBlockGroup GetGroup() { return null; }


   public virtual void BreakMoveReaction(ActorBase _actorColliding, int _repulseDirx, int _repulseDiry) {}

   public virtual bool IsEditorOrientable() { return false; }

   public virtual bool IsEditorInstantiatableAt(BtmLevel _level, int _li, int _co) { return true; }
   
   public virtual bool IsEditorDependencyDestroyableAt(ActorBase _actorBeingDestroyed) { return false; }

   public virtual void OnDummyActorCreated() {}
   
   public virtual void OnEditorInventoryUpdate() { }
   
   //called after instantiation has been validated
   public virtual void OnEditorOrientate(int _dirx, int _diry) { }
   public virtual void OnEditorOrientateFreeMove(int _dirx, int _diry) {}

   public virtual void OnEditiorInstanciated() { }
   public virtual void OnEditiorDestroyed() { }

   public virtual void OnEditorCleanInventoryParams() { }
   public virtual void OnEditorInstanciateDir(BtmEditorCursor _cursor) { }

   /// <summary>
   /// Copy is offered only at the actor's own anchor cell.
   /// </summary>
   public virtual bool CanDoEditorCopyFrom(int _li, int _co) { return (_li == GlobalLiID && _co == GlobalCoID); }


   
   public virtual void OnStopBlock(BtmBlockBase _block, int _dirx, int _diry) { }
   public virtual void OnMoveContinue(ActorBase _actor, int _dirx, int _diry) { }
   
   public virtual void HandleMoveContinue(ActorBase _actor, int _dirx, int _diry) { }

   /// <summary>
   /// With no material behaviour the projectile is retained; otherwise the behaviour decides.
   /// </summary>
   public virtual bool RetainCanonProjectile() {
       if(m_materialBehavior != null)
           return m_materialBehavior.RetainCanonProjectile();
       return true; 
   }

   public virtual bool DestroyCanonProjectile() { return false; }

   public virtual bool CanBeSaved() { return true; }
   public virtual bool CanBeSavedAt(int liLocal, int coLocal) { return CanBeSaved(); }


   protected virtual bool _canStickSplash() { return false; }

   protected virtual bool _canBeElectric() { return false; }

   //IActorHandler protected implementation
   protected virtual void _OnHandlingBegin() {}
   protected virtual void _OnHandlingEnd(int _dirx, int _diry) {}
   /// <summary>
   /// Hiding and showing go through Visible, so they also toggle the GameObject and send contact
   /// messages.
   /// </summary>
   protected virtual void _OnHandlingHide(){ Visible = false; }
   protected virtual void _OnHandlingShow() { Visible = true; }
   /// <summary>
   /// Handled moves only update the cache; the transform follows at the next sync.
   /// </summary>
   protected virtual void _OnHandlingMove(float _x, float _y) { x = _x; y = _y;}
   protected virtual void _OnHandlingDepth(float _z) { z = _z; }
   protected virtual void _OnHandlingRotate(float _rz) {}
   protected virtual void _OnHandlingImpulse(eDirection _direction, float _speed) {}

   public virtual bool CanInputInterract() { return false; }
   public virtual bool NeedInputFocus() { return false; }
   public virtual void OnInputFocusBegin() {}
   public virtual void OnInputFocusEnd() {}
   public virtual void OnInputFocusUpdate() {}

   public virtual void InventoryUpdate() { }

   public virtual void SetRoot(Transform _parent) { m_transform.parent = _parent; }

   protected virtual void _onMaterialChanged(eMaterial _oldMaterial, eMaterial _newMaterial) { }

   /// <summary>
   /// Becoming visible announces contact to the four neighbours, and hiding sends contact end; both
   /// use a zero direction.
   /// </summary>
   protected virtual void _onVisibilityChanged(bool _newVisibility) {
       gameObject.SetActive(_newVisibility);
       if (_newVisibility)
           PropagateContactBeginMessage(0, 0);
       else
           PropagateContactEndMessage(0, 0);
   }

   public virtual void Init() { }
   public virtual void OnParamLoaded() { }

   /// <summary>
   /// Loops over ids 0 to 3, which are N, S, W and E.
   /// </summary>
   protected void _removeStick() {
       for(int i = 0; i < 4; ++i)
            _setStick(i, false);
   }

   /// <summary>
   /// Does nothing for actors whose _canStickSplash is false, the default. Setting true creates the
   /// StickBehavior on first use, and setting false before one exists changes nothing. Afterwards
   /// the four serialized flags are reread from the behaviour.
   /// </summary>
   protected void _setStick(int _dir, bool _bValue) {
        if (!_canStickSplash()) return;
   
        if(_bValue && m_stickBehavior == null)
            m_stickBehavior = new StickBehavior(this);
        if(m_stickBehavior != null) {
			m_stickBehavior.SetStick(_dir, _bValue);
			m_stickBehavior.GetSticks(ref m_bStickN, ref m_bStickS, ref m_bStickE, ref m_bStickW);
		}
    }

    /// <summary>
    /// BtmEditorData marks these for CopyParams. Writes go through _setStick, so on an actor that
    /// cannot stick the flags keep their old value.
    /// </summary>
    [BtmEditorData("StickN")]
    public bool StickN { get { return m_bStickN; } set { _setStick(N, value); } }
    [BtmEditorData("StickS")]
    public bool StickS { get { return m_bStickS; } set { _setStick(S, value); } }
    [BtmEditorData("StickE")]
    public bool StickE { get { return m_bStickE; } set { _setStick(E, value); } }
    [BtmEditorData("StickW")]
    public bool StickW { get { return m_bStickW; } set { _setStick(W, value); } }
    
    /// <summary>
    /// Returns false until a StickBehavior exists, whatever the serialized flags hold.
    /// </summary>
    public bool IsStickingInDir(int _dir) { 
        if(m_stickBehavior != null)
            return m_stickBehavior.IsStickingInDir(_dir);
        return false;
    }

    
    /// <summary>
    /// Any ground material other than VoidSlime uses the water feedbacks. When leaving, the step is
    /// reversed, and the rotation faces opposite the resulting direction. Entering with (0, -1)
    /// gives S, whose opposite is N, so DirAngleQuatBis[N] is used; leaving with (0, -1) flips to N
    /// and uses S.
    /// </summary>
    public void PlayRejectInVoidFeedbacks(BtmBlockBase _groundBlock, int _dirx, int _diry, bool _bEntering) {
        FeedbackOneshot fos;
        switch(_groundBlock.Material) {
        default:
        case eMaterial.VoidWater:   fos = (_bEntering) ? FeedbackBank.block.waterGroundIn : FeedbackBank.block.waterGroundOut; break;  
        case eMaterial.VoidSlime:   fos = (_bEntering) ? FeedbackBank.block.slimeGroundIn : FeedbackBank.block.slimeGroundOut; break;  
        }  

        int dirx = (_bEntering) ? _dirx : -_dirx;
        int diry = (_bEntering) ? _diry : -_diry;
        Manager.feedback.play(fos, getScreen(), _groundBlock.position + new Vector3(0, 0, -10), getRotationBis( OppositeDirId( DirIdFromDirxDiry(dirx, diry) ) ), this);
    }

    /// <summary>
    /// The dominant axis of the offset from this actor to (_x, _y) picks the side. Ties and a zero
    /// offset take the vertical branch, so (0, 0) gives diry = -1 and the S side. A point 2 right
    /// and 0.5 up marks E.
    /// </summary>
    public void StickSplashFrom(float _x, float _y, bool _bValue = true) {
        float dx = _x - x;
        float dy = _y - y;
        int dirx = 0;
        int diry = 0;

        if(Mathf.Abs(dx) > Mathf.Abs(dy))
            dirx = (dx > 0) ? 1 : -1;
        else 
            diry = (dy > 0) ? 1 : -1;

        _setStick(DirIdFromDirxDiry(dirx, diry), _bValue);
    }

    public BtmLayer.eBtmLayerType LayerID { get { return m_layer; } set { m_layer = value; } }

    /// <summary>
    /// Element contact calls are handed to the material behaviour when one exists, and otherwise
    /// ignored.
    /// </summary>
    public virtual void OnElementContact(ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry) {
        if(m_materialBehavior != null)
            m_materialBehavior.OnElementContact(_sourceOrNil, _element, _dirx, _diry);
    }

    public virtual void OnElementContactContinue(ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry) {
        if(m_materialBehavior != null)
            m_materialBehavior.OnElementContactContinue(_sourceOrNil, _element, _dirx, _diry);
    }

    public virtual void OnElementContactEnd(ActorBase _sourceOrNil, eElement _element) {
        if(m_materialBehavior != null)
            m_materialBehavior.OnElementContactEnd(_sourceOrNil, _element);
    }

    public virtual void OnElementContactReaction(ActorBase _sourceOrNil, eElement _element) {
        if(m_materialBehavior != null)
            m_materialBehavior.OnContactReaction(_sourceOrNil, _element);
    }

    public virtual void OnContactGridAlignEnd(ActorBase _actorContact, int _dirx, int _diry) {}
    public virtual void OnContactGridAlign(ActorBase _actorContact, int _dirx, int _diry) {}
    public virtual void OnContact(ActorBase _actorContact, int _dirx, int _diry) {}

    public virtual void OnCustomContact(ActorBase _actorContact, int _dirx, int _diry) { }

    public virtual void OnContactEnd(ActorBase _actorContactEnd) {}

    public virtual bool SlideDestroy(ActorBase _from) { return false; }

    public virtual void Reject(float _startx, float _starty, int _dirx, int _diry, bool _bCanonReject) {}
    public virtual void Collect() {}
    public virtual void Uncollect(bool _restorePos = false, float _x = -1.0f, float _y = -1.0f) {}
    public virtual bool IsAttracted() { return false; }
    public virtual bool IsAttracting() { return false; }

    public virtual bool ShakeAttrack(ActorBase _attractor) { return false; }
    public virtual bool DirectAttrack(ActorBase _attractor) { return false; }
    public virtual void CancelShakeAttrack() { }
    

    //HandleEnter: attractor = this 
    //HandleCollect: attractor = other
    public virtual bool IsPlayerCanCollectThrough() {
        if (Material == eMaterial.Fence)
            return true;
        return false;
    }

    public virtual bool IsPlayerCanPassThrough() { return true; }
    public virtual bool IsActorCanEnter(ActorBase _actor, int _dirMove) { return false; }

    public virtual bool HandleEnter(ActorBase _actor) { return false; }
    
    public virtual eDirection EnterDirection() { return eDirection.Unknown; }

    public virtual bool IsPlayerCollectable() { return false; }


    /// <summary>
    /// Begin and end messages start from the synced cell on the actor's own layer unless a layer is
    /// given. The offset form of the end message starts from a shifted cell, so (1, 0) reaches the
    /// neighbours of the cell to the east.
    /// </summary>
    public void PropagateContactBeginMessage(int _dirx, int _diry) { _propagateContactMessage(ContactMessage.Begin, m_layer, GlobalCellIDy, GlobalCellIDx, _dirx, _diry); }
    public void PropagateContactBeginMessage(BtmLayer.eBtmLayerType _layer) { _propagateContactMessage(ContactMessage.Begin, _layer, GlobalCellIDy, GlobalCellIDx, 0, 0); }
    public void PropagateCustomMessage(BtmLayer.eBtmLayerType _layer) { _propagateContactMessage(ContactMessage.Custom, _layer, GlobalCellIDy, GlobalCellIDx, 0, 0); }
    public void PropagateCustomMessage(BtmLayer.eBtmLayerType _layer, int _fromLi, int _fromCo) { _propagateContactMessage(ContactMessage.Custom, _layer, _fromLi, _fromCo, 0, 0); }
    public void PropagateContactEndMessage(int _offsetx = 0, int _offsety = 0) { _propagateContactMessage(ContactMessage.End, m_layer, GlobalCellIDy + _offsety, GlobalCellIDx + _offsetx, 0, 0); }
    public void PropagateContactEndMessage(BtmLayer.eBtmLayerType _layer) { _propagateContactMessage(ContactMessage.End, _layer, GlobalCellIDy, GlobalCellIDx, 0, 0); }

    /// <summary>
    /// Visits the cells N, S, W and E of (_fromLi, _fromCo), adding the Neighbour dy to the line
    /// and the dx to the column. From (5, 7) it checks (6, 7), (4, 7), (5, 6) and (5, 8). The actor
    /// itself is skipped when it fills a neighbouring cell, and nothing happens without a level.
    /// </summary>
    protected void _propagateContactMessage(ContactMessage _contactType, BtmLayer.eBtmLayerType _layer, int _fromLi, int _fromCo, int _dirx, int _diry) {
		if(m_level != null) {
			for(int i = 0; i < 4; ++i) {
				ActorBase actor = m_level.GetActorAt(_layer, _fromLi+Neighbour[i,1], _fromCo+Neighbour[i,0]);
				if(actor != null && actor != this) { 
                    // End and Begin also let this actor's material behaviour react to the
                    // neighbour, passing true for end and false for begin; Custom reaches only the
                    // neighbour.
                    if (_contactType == ContactMessage.End) {
                        actor.OnContactEnd(this);

                        if (m_materialBehavior != null)
                            m_materialBehavior.PropagateContactMessage(actor, true);
                    }
					else if(_contactType == ContactMessage.Begin) {
                        actor.OnContact(this, _dirx, _diry);

                        if (m_materialBehavior != null)
                            m_materialBehavior.PropagateContactMessage(actor, false);
                    } else if (_contactType == ContactMessage.Custom)
                        actor.OnCustomContact(this, _dirx, _diry);
                    
				}
			}
		}
	}
	#endregion "ActorBase"

	#region "builder"	
    /// <summary>
    /// Alive means the GameObject is active. Writing a different value runs GppUndestroy or
    /// GppDestroy, and writing the same value does nothing.
    /// </summary>
    public bool isAlive {get{return gameObject.activeSelf;} set {if(value != gameObject.activeSelf) { if(value) GppUndestroy(); else GppDestroy(); }}}

	//Destroy is more complicated when a activeSelf = false actor is destroy, we can't do a DestroyEndFrame
	//so, we have to build a special mecanism to deal with it ...
	public void GppDestroyEndFrame() { m_level.GppDefferedDestroyAdd(this); }
	
	/// <summary>
	/// The order is unregister, run the hook, deactivate, then clear m_bVisible directly. The base
	/// hook sets Visible false, which deactivates the object and sends contact end. The last two
	/// lines keep the state consistent even when an override skips the base hook.
	/// </summary>
	public void GppDestroy() { 
		Unregister();
		OnGppDestroy();
		gameObject.SetActive(false);
		m_bVisible = false; 
	}

	/// <summary>
	/// Reverses GppDestroy in the opposite order. The flag is set directly, bypassing the Visible
	/// setter, so no contact begin messages are sent from here. The object is activated before the
	/// hook, and registration comes last.
	/// </summary>
	public void GppUndestroy() { 
		m_bVisible = true;
		gameObject.SetActive(true);
		OnGppUndestroy();
		Register();
	}

	protected virtual void OnGppDestroy() { 
		Visible = false;
		if (m_materialBehavior != null)
			m_materialBehavior.OnGppDestroy();
	}
	protected virtual void OnGppUndestroy() { }

	public void DestroyEditor() {
		DestroyImmediate();
	}

	public void DestroyInventory() {
		DestroyImmediate();
	}

    /// <summary>
    /// Unregisters and destroys the material behaviour before handing the GameObject to
    /// Object.Destroy, which Unity carries out after the current frame's update.
    /// </summary>
    public virtual void DestroyImmediate() {
	   Unregister();
		
		if (m_materialBehavior != null)
			m_materialBehavior.DestroyImmediate();

		Object.Destroy(gameObject);
	}

	protected virtual void OnDestroy() { }

    #endregion "builder"

    #region "Material visual"

    [BtmEditorLiveTweakData("Material")]
    [BtmEditorData("Material", false, true)]
	public eMaterial Material {
        get { return m_material; }
        set {
			if( value != m_material ) {
				eMaterial oldMat = m_material;
				m_material = value; 

				_buildMaterialBehavior();
				UpdateMaterialVisual();

                _onMaterialChanged(oldMat, m_material);
            }
        }
    }

	/// <summary>
	/// Skipped for eMaterial.None or when there is no VisualBase. The current sprite id is passed
	/// in and replaced only when the level palette reports a sprite for this material.
	/// </summary>
	public void UpdateMaterialVisual() {
		if (m_material != eMaterial.None && VisualBase != null) {
		
			tk2dSprite sprite = VisualBase.GetComponent<tk2dSprite>();
			if (sprite != null) {
				BtmBlockPalette levelPalette = BtmFactory.GetCurrentLevelPalette();
				if(levelPalette != null) {
					int spriteId = sprite.spriteId;
					if(levelPalette.GetMaterialSpriteId(m_material, ref spriteId))
						sprite.spriteId = spriteId;
				}
					
			}
		}
	}

    /// <summary>
    /// Three void materials count as ground here, while IsMaterialVoidEnterable accepts only two of
    /// them.
    /// </summary>
    public bool IsConsideredAsVoidGround() { return Material == eMaterial.VoidSlime || Material == eMaterial.VoidWater || Material == eMaterial.VoidMecanic; }
    /// <summary>
    /// Static when the actor has no material, is flagged AlwaysStatic, or a subclass says so.
    /// </summary>
    public bool IsConsideredAsStatic(bool bGravity) { return (Material == eMaterial.None || AlwaysStatic || ConsideredAsStaticOverride()); }

    #endregion

    #region "IAudioAttenuationSource"

    public virtual bool IsAttenuationSourceDirty() { return false; }
    /// <summary>
    /// Returns float.MaxValue when there is no level or the actor lies outside the current screen.
    /// Otherwise it returns the straight distance in x and y to the main player's VisualBase, so
    /// points 3 and 4 apart give 5.
    /// </summary>
    public virtual float EvalutateDistance(AudioNode _node)
    {
        if (m_level == null || !m_level.CurrentScreen.Contains(x, y))
            return float.MaxValue;
            
        
        Psychobot theMain = m_level.Main.MainPlayer;
        Vector3 psychopos = theMain.VisualBase.position;
        float dx = x - psychopos.x;
        float dy = y - psychopos.y;
        return Mathf.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Non-loop sounds use the distance from the microphone actor's VisualBase to the trail start.
    /// Loops treat the trail as a segment from start to end along Direction: before the start the
    /// distance is to the start, past the end it is to the end, and alongside only the sideways
    /// offset counts. Any other Direction returns float.MaxValue.
    /// </summary>
    public static float DistanceFromTrail(AudioNode _node, float StartX, float StartY, float EndX, float EndY, eDirection Direction, ActorBase _actorMic)
    {
        float distance = float.MaxValue;
        
        Vector3 pos = _actorMic.VisualBase.position;
        float x = pos.x;
        float y = pos.y;
        if (_node.type != AudioNode.AudioNodeType.Loop)
        {
            float dx = x - StartX;
            float dy = y - StartY;
            distance = Mathf.Sqrt(dx * dx + dy * dy);
            return distance;
        }
        switch (Direction)
        {
            // North runs with y increasing. For start (0, 0) and end (0, 10), a mic at (3, 5)
            // gives 3, at (0, -4) gives 4, and at (3, 14) gives sqrt(9 + 16) = 5.
            case eDirection.North:
                {
                    if (y < StartY)
                    {
                        float dx = x - StartX;
                        float dy = y - StartY;
                        distance = Mathf.Sqrt(dx * dx + dy * dy);
                    }

                    else if (y > EndY)
                    {
                        float dx = x - EndX;
                        float dy = y - EndY;
                        distance = Mathf.Sqrt(dx * dx + dy * dy);
                    }
                    else
                    {
                        distance = Mathf.Abs(x - StartX);
                    }
                }
                break;
            // South runs with y decreasing, so EndY lies below StartY and the two end checks swap.
            case eDirection.South:
                {
                    if (y < EndY)
                    {
                        float dx = x - EndX;
                        float dy = y - EndY;
                        distance = Mathf.Sqrt(dx * dx + dy * dy);
                    }

                    else if (y > StartY)
                    {
                        float dx = x - StartX;
                        float dy = y - StartY;
                        distance = Mathf.Sqrt(dx * dx + dy * dy);
                    }
                    else
                    {
                        distance = Mathf.Abs(x - StartX);
                    }
                }
                break;
            // East and West measure the alongside distance on y, because the trail lies along x.
            case eDirection.East:
                {
                    if (x < StartX)
                    {
                        float dx = x - StartX;
                        float dy = y - StartY;
                        distance = Mathf.Sqrt(dx * dx + dy * dy);
                    }

                    else if (x > EndX)
                    {
                        float dx = x - EndX;
                        float dy = y - EndY;
                        distance = Mathf.Sqrt(dx * dx + dy * dy);
                    }
                    else
                    {
                        distance = Mathf.Abs(y - StartY);
                    }
                }
                break;
            case eDirection.West:
                {
                    if (x < EndX)
                    {
                        float dx = x - EndX;
                        float dy = y - EndY;
                        distance = Mathf.Sqrt(dx * dx + dy * dy);
                    }

                    else if (x > StartX)
                    {
                        float dx = x - StartX;
                        float dy = y - StartY;
                        distance = Mathf.Sqrt(dx * dx + dy * dy);
                    }
                    else
                    {
                        distance = Mathf.Abs(y - StartY);
                    }
                }
                break;
        }

        return distance;
    }

    #endregion "IAudioAttenuationSource"

    #region "Feedback"

    /// <summary>
    /// Uses the cached cell without syncing, so a pending move is not reflected until the next
    /// sync.
    /// </summary>
    internal BtmLevelScreen getScreen() { return m_level.GetScreenAtSafe(GlobalLiID, GlobalCoID); }
    internal BtmLayer getLayer() { return getScreen().GetLayer(m_layer); }

    #endregion "Feedback"

    public static bool IsMaterialSlime(eMaterial eMaterial) {
        return (eMaterial == eMaterial.VoidSlime
                || eMaterial == eMaterial.SlimeFire
                || eMaterial == eMaterial.SlimeElec
                || eMaterial == eMaterial.Slime);
    }

    public static bool IsMaterialMetaGameCollectable(eMaterial eMaterial) {
        return eMaterial == eMaterial.Memory || eMaterial == eMaterial.Key;
    }

    public static bool IsMaterialVoidEnterable(eMaterial eMaterial) {
        return (eMaterial == eMaterial.VoidWater
                || eMaterial == eMaterial.VoidSlime);
    }

    /// <summary>
    /// Needs Level set, since it asks the level directly.
    /// </summary>
    public bool IsInsideVisibleScreen() {
        return m_level.IsInsideVisibleScreen(x, y);
    }

    #region "legacy"

    public virtual bool IsBlockingInput() { return false; }
    #endregion "legacy Actor"

    /// <summary>
    /// Only withdrawal acts immediately; granting permission does not register the actor.
    /// </summary>
    public void AllowRegister(bool _bAllow = true) {
        m_bAllowRegister = _bAllow;
        if(!_bAllow && m_bRegistered)
            _unregister();
    }

    public bool IsAllowRegister() { return m_bAllowRegister; }

    public void Register() { _register(); }

    public void AttachToLevelRoot() { 
        if(m_level != null) 
            m_level.AttachActorToRoot(this);
    }

    public void Unregister() { _unregister(); }

    /// <summary>
    /// Pending moves are applied before the material behaviour updates, so it sees the current cell
    /// and move deltas.
    /// </summary>
    virtual protected void Update() {
        _syncTransform(); 

        if(m_materialBehavior != null)
            m_materialBehavior.Update();
    }

    /// <summary>
    /// Moves the transform and recomputes depth but leaves the cell id as it was.
    /// </summary>
    public void ForceSyncTransformWithoutRegisterSync() { _syncTransform(false); }
    /// <summary>
    /// _bForceDirty re-applies the cached position even when nothing changed. This also resets the
    /// move deltas to the gap from the transform and refreshes m_moveFrame.
    /// </summary>
    public void ForceSyncTransform(bool _bForceDirty = false) { if(_bForceDirty) m_bDirtyTr = true; _syncTransform(); }

    /// <summary>
    /// Pulls x and y from the transform into the cache. The sync that follows finds a zero gap, so
    /// both move deltas become 0 while the cell and depth are refreshed.
    /// </summary>
    public void ForceReverseSyncTransform() {
        x = m_transform.localPosition.x;
        y = m_transform.localPosition.y;
        ForceSyncTransform(false);
    }

    /// <summary>
    /// Always marks dirty and syncs, then calls Register whether or not the cell changed.
    /// </summary>
    public void ForceSyncRegister() {
        m_bDirtyTr = true;
        _syncTransform();
        Register();
    }

	/// <summary>
	/// Moves the cache and transform together without raising the dirty flag, so no move delta is
	/// recorded. The cell id is recomputed in place with no unregister.
	/// </summary>
	public void ShiftScreen(float _dx, float _dy) {
		
		m_position.x += _dx;
		m_position.y += _dy;
		m_transform.localPosition = m_position;
		
		//update cell.
		//no need to unregister ...
		BtmGridUtil.GetCellID(m_position.x, m_position.y, out m_globalCellID);

        _recomputeDepthPositionning();
	}
    #region "moves"

    /// <summary>
    /// Tests whether a ray from the other actor's position along the given axis crosses this
    /// collider. Horizontal rays compare the origin's y with the collider's y range widened by
    /// _margin, and vertical rays compare x. With bounds y 2 to 3 and margin 0.1, an origin at y
    /// 3.05 hits. A (0, 0) direction returns false, and dirx wins when both are set.
    /// </summary>
    public bool OverlapRay(ActorBase _rayOrigin, int dirx, int diry, float _margin)
    {
        if (dirx != 0)
        {
            Vector2 min = m_collider.minBounds;
            Vector2 max = m_collider.maxBounds;

            if (_rayOrigin.position.y >= min.y - _margin)
            {
                if (_rayOrigin.position.y <= max.y + _margin)
                {
                    return true;
                }
            }
        }
        else if (diry != 0)
        {
            Vector2 min = m_collider.minBounds;
            Vector2 max = m_collider.maxBounds;

            if (_rayOrigin.position.x >= min.x - _margin)
            {
                if (_rayOrigin.position.x <= max.x + _margin)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The same cell returns true at once. Otherwise, when requested, a unit square around the
    /// actor's position is tested against a unit square centred on the cell's snapped position.
    /// </summary>
    public bool Overlap(int _globalLi, int _globalCo, bool _bTestAgainAABB = true) {
        if(_globalCo == GlobalCoID && _globalLi == GlobalLiID)
            return true;

        if(_bTestAgainAABB) {
            float gridx, gridy;
            BtmGridUtil.SnapToGrid(_globalLi, _globalCo, out gridx, out gridy);
            return BtmUtil.OverlapFastAABB(x - 0.5f, y - 0.5f, x + 0.5f, y + 0.5f, gridx - 0.5f, gridy - 0.5f, gridx + 0.5f, gridy + 0.5f);
        }

        return false;
    }

    /// <summary>
    /// Tests the point (_x, _y) against the collider bounds and passes the inflate factors on to
    /// OverlapFastAABB.
    /// </summary>
    public virtual bool Overlap(float _x, float _y, float _inflateFactorAABBx, float _inflateFactorAABBy) {
        //actor are aligned on grid, we don't need to use a kind of oriented OBB, AABB is ok.. thank you gridueue temple! 
        Vector2 min = m_collider.minBounds;
        Vector2 max = m_collider.maxBounds;

        bool bRet = BtmUtil.OverlapFastAABB(min.x, min.y, max.x, max.y, _x, _y, _x, _y, _inflateFactorAABBx, _inflateFactorAABBy);
        return bRet;
    }

    public virtual bool Overlap(ActorBase _other, float _inflateFactorAABBx, float _inflateFactorAABBy) {
        Vector2 min1 = m_collider.minBounds;
        Vector2 max1 = m_collider.maxBounds;

        Vector2 min2 = _other.m_collider.minBounds;
        Vector2 max2 = _other.m_collider.maxBounds;

        bool bRet = BtmUtil.OverlapFastAABB(min1.x, min1.y, max1.x, max1.y, min2.x, min2.y, max2.x, max2.y, _inflateFactorAABBx, _inflateFactorAABBy);
        return bRet;
    }

    /// <summary>
    /// Uses inflate factors of 1 on both axes.
    /// </summary>
    public bool Overlap(ActorBase _other) {
        return Overlap(_other, 1.0f, 1.0f);
    }

    #endregion "moves"
    #region "animations"

    /// <summary>
    /// Queued play appends after the others, blending starts a blend without returning a state, and
    /// otherwise the clip plays now through PlayQueued with QueueMode.PlayNow. When no state came
    /// back, the first state named _animName is looked up. Speed, wrap mode and, for blends, the
    /// blend mode are then set on it.
    /// </summary>
    public void Play(Animation _animation, string _animName, WrapMode _wrapMode, float _speed, bool _bQueued, bool _bBlend, bool _bBlendAdditive) {
        AnimationState animationState = null;
        if (_bQueued)
            animationState = _animation.PlayQueued(_animName);
        else if (_bBlend)
            _animation.Blend(_animName);
        else
            animationState = _animation.PlayQueued(_animName, QueueMode.PlayNow);

        if (animationState == null) {
            foreach (AnimationState animState in _animation) {
                if (animState.name == _animName) {
                    animationState = animState;
                    break;
                }
            }
        }

        if (animationState != null) {
            if (_bBlend)
                animationState.blendMode = (_bBlendAdditive) ? AnimationBlendMode.Additive : AnimationBlendMode.Blend;

            animationState.speed = _speed;
            animationState.wrapMode = _wrapMode;
        }
    }

    /// <summary>
    /// Restarts the clip only when forced or when it is not already playing, so repeated calls
    /// leave a running clip undisturbed.
    /// </summary>
    public void Play(string _id, bool _bforce)
    {
        if (VisualBase != null)
        {
            tk2dAnimatedSprite anim = VisualBase.GetComponent<tk2dAnimatedSprite>();
            if (anim != null)
            {
                if (_bforce)
                    anim.Play(_id);
                else if(!anim.isPlaying(_id))
                    anim.Play(_id);
            }
        }
    }

    /// <summary>
    /// Returns false when there is no VisualBase or no tk2dAnimatedSprite on it.
    /// </summary>
    public bool IsPlaying(string _animName)
    {
        if (VisualBase != null)
        {
            tk2dAnimatedSprite anim = VisualBase.GetComponent<tk2dAnimatedSprite>();
            if (anim != null)
                return anim.isPlaying(_animName);
        }

        return false;
    }

    public bool IsPlaying()
    {
        if (VisualBase != null)
        {
            tk2dAnimatedSprite anim = VisualBase.GetComponent<tk2dAnimatedSprite>();
            if (anim != null)
                return anim.isPlaying();
        }

        return false;
    }

    public string CurrentPlayingAnim()
    {
        if (VisualBase != null)
        {
            tk2dAnimatedSprite anim = VisualBase.GetComponent<tk2dAnimatedSprite>();
            if (anim != null)
            {
            }
        }

        return null;
    }

    #endregion "animations"

	/// <summary>
	/// Copies every public instance property of _from that carries BtmEditorData to the same-named
	/// property of the same type on _to. Values are written through the setters, so copying
	/// Material rebuilds _to's material behaviour and copying StickN goes through _setStick.
	/// </summary>
	public static void CopyParams(ActorBase _from, ActorBase _to) {
		PropertyInfo[] propertiesFrom = _from.GetType().GetProperties( BindingFlags.GetProperty | BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public
		                                                               );
		foreach(PropertyInfo propInfoFrom in propertiesFrom) {
			object[] attributesFrom = propInfoFrom.GetCustomAttributes(typeof(BtmEditorDataAttribute), inherit:true);
			
			if(attributesFrom.Length > 0) {
				// The lookup requires both the name and the return type to match; otherwise the
				// property is skipped.
				PropertyInfo propInfoTo = 
					_to.GetType().GetProperty(propInfoFrom.Name, propInfoFrom.PropertyType);

				if(propInfoTo != null && propInfoTo.PropertyType == propInfoFrom.PropertyType) {
					object value1 = propInfoFrom.GetValue(_from, null);
					object value2 = propInfoTo.GetValue(_to, null);
					if(value1 != value2)
						propInfoTo.SetValue(_to, value1, null);
				}
			}
		}
	}

    public virtual ActorBase GetSubActorAt(int _globalLi, int _globalCo) { return this; }

    public static void SetPropValue(object src, PropertyInfo propInfo, object value) {
        propInfo.SetValue(src, value, null);
    }

    /// <summary>
    /// Returns false when src has no public property with that name and type; exceptions from the
    /// setter are not caught.
    /// </summary>
    public static bool SetPropValue(object src, string propName, object value, System.Type _propertyType) {
		PropertyInfo propInfo = src.GetType().GetProperty(propName, _propertyType);
		if(propInfo != null) {
            SetPropValue(src, propInfo, value);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the old behaviour to the shared pool before taking a new one for the current
    /// material, so each actor holds at most one at a time.
    /// </summary>
    protected void _buildMaterialBehavior() {
		if (m_materialBehavior != null)
			m_MaterialBehaviorPoolFactory.ReleaseMaterialBehavior(ref m_materialBehavior);

		m_materialBehavior = m_MaterialBehaviorPoolFactory.CreateMaterialBehavior(this, m_material);
	}

	/// <summary>
	/// When the position is dirty, the move deltas are the gap between the cached and applied
	/// positions, and the transform is then written. If registering is handled, a registered actor
	/// is unregistered and registered again only when its cell changes, while an unregistered one
	/// just refreshes its cell; depth is recomputed afterwards. Cached x 3.2 over a transform at
	/// 3.0 gives m_moveDx 0.2.
	/// </summary>
	protected void _syncTransform(bool _bHandleRegistering = true) {
		if (m_bDirtyTr) {
			m_bDirtyTr = false;
			m_moveDx = m_position.x - m_transform.localPosition.x;
			m_moveDy = m_position.y - m_transform.localPosition.y;
			// Deltas set in frame 100 survive a sync in frame 101 and are cleared at frame 102,
			// because the gap must exceed 1.
			m_moveFrame = Time.frameCount;
			m_transform.localPosition = m_position;

            if(_bHandleRegistering) {
                if(m_bRegistered) {
                    //only update if cell has changed.
                    BtmCellID otherID;
                    BtmGridUtil.GetCellID(m_position.x, m_position.y, out otherID);
                    // The old cell id is still stored while _unregister runs, and the new one is
                    // in place before _register.
                    if(m_globalCellID != otherID) {
                        _unregister();
                        m_globalCellID = otherID;
                        _register();
                    }
                } else {
                    BtmGridUtil.GetCellID(m_position.x, m_position.y, out m_globalCellID);
                }
            }

            _recomputeDepthPositionning();
		} else if (Time.frameCount - m_moveFrame > 1) {
			// not moved since the last frame
			m_moveDx = 0.0f;
			m_moveDy = 0.0f;
		}

		// Scale is applied on its own and affects neither the move deltas nor registration.
		if (m_bDirtySc) {
			m_transform.localScale = m_scale;
			m_bDirtySc = false;
		}
	}

}
