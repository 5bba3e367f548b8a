/*
 * Lays out a row of square slots along the bottom of the HUD and, while input is held on one,
 * magnifies it and its neighbours. It tracks which slot is grabbed, hovered and selected, and
 * whether a grabbed item has been dragged off the bar onto the playground. build creates the slots
 * from the HUD height and SizePerc, and positionnate recentres them. UpdateManaged reads input,
 * sets target sizes, steps sizes toward them, lays slots out from the grabbed one and then raises
 * the two events. LateUpdate separately runs each slot's appear curve and the sine bob of the
 * selected slot, which PositionnateActor applies to actors.
 */
using UnityEngine;

public class DockBar : MonoBehaviour {
	public delegate void ReposionnateActorsNeeded();
	/// <summary>
	/// Invoked at the end of every UpdateManaged so listeners can re-place their actors.
	/// </summary>
	public ReposionnateActorsNeeded OnRepositionnateNeeded;
	public delegate void SlotIdChanged();
	/// <summary>
	/// Invoked only on a frame where a held input moves the selection to another slot.
	/// </summary>
	public SlotIdChanged OnSlotIdChanged;

	#region leveltweak
	/// <summary>
	/// Height of the sine bob added to the selected actor's y in PositionnateActor.
	/// </summary>
	[HideInInspector][SerializeField] private float selectionMoveAmplitude;
	[HideInInspector][SerializeField] private float selectionScaleAmplitude;
	/// <summary>
	/// Multiplies the selected actor's scale before the bobbing scale is added.
	/// </summary>
	[SerializeField] [HideInInspector] float selectionScaleFactor = 1.0f;
	[SerializeField] [HideInInspector] private float selectionMovesSpeed;



	[BtmEditorLiveTweakData("SelectionMoveAmplitude")] public float SelectionMoveAmplitude {
		get {
			return selectionMoveAmplitude;
		}
		set {
			selectionMoveAmplitude = value;
		}
	}
	[BtmEditorLiveTweakData("SelectionScaleAmplitude")] public float SelectionScaleAmplitude {
		get {
			return selectionScaleAmplitude;
		}
		set {
			selectionScaleAmplitude = value;
		}
	}
	[BtmEditorLiveTweakData("SelectionScaleFactor")] public float SelectionScaleFactor {
		get {
			return selectionScaleFactor;
		}
		set {
			selectionScaleFactor = value;
		}
	}
	[BtmEditorLiveTweakData("SelectionMovesSpeed")] public float SelectionMovesSpeed {
		get {
			return selectionMovesSpeed;
		}
		set {
			selectionMovesSpeed = value;
		}
	}
	#endregion
	#region LevelTweak - Appearence

	/// <summary>
	/// Sampled with each slot's appear time (0 to 1) to give the scale factor of the actor in that
	/// slot.
	/// </summary>
	[HideInInspector][SerializeField] private AnimationCurve appearenceFactorScale;
	[SerializeField] [HideInInspector] float appearenceSpeed = 1.0f;
	[SerializeField] [HideInInspector] float appearenceReverseSpeed = 1.0f;
	/// <summary>
	/// Scale of the matrix returned by GetBaseSlotMatrix, relative to slot size.
	/// </summary>
	[SerializeField] [HideInInspector] float slotScaleFactor = 2.0f;
	[HideInInspector][SerializeField] private float emptySlotOffset;


	[BtmEditorLiveTweakData("AppearenceFactorScale")] public AnimationCurve AppearenceFactorScale {
		get {
			return appearenceFactorScale;
		}
		set {
			appearenceFactorScale = value;
		}
	}
	[BtmEditorLiveTweakData("AppearenceSpeed")] public float AppearenceSpeed {
		get {
			return appearenceSpeed;
		}
		set {
			appearenceSpeed = value;
		}
	}
	[BtmEditorLiveTweakData("AppearenceReverseSpeed")] public float AppearenceReverseSpeed {
		get {
			return appearenceReverseSpeed;
		}
		set {
			appearenceReverseSpeed = value;
		}
	}
	[BtmEditorLiveTweakData("EmptySlotScaleFactor")] public float EmptySlotScaleFactor {
		get {
			return slotScaleFactor;
		}
		set {
			slotScaleFactor = value;
		}
	}

	[BtmEditorLiveTweakData("EmptySlotOffset")] public float EmptySlotOffset {
		get {
			return emptySlotOffset;
		}
		set {
			emptySlotOffset = value;
		}
	}
	#endregion



	#region LevelTweak - Positionnement
	/// <summary>
	/// Added to input coordinates in Overlap and to slot centres, shifting the whole bar.
	/// </summary>
	[SerializeField] [HideInInspector] Vector2 offset = Vector2.zero;
	[BtmEditorLiveTweakData("Offset")] public Vector2 Offset {
		get {
			return offset;
		}
		set {
			offset = value;
		}
	}
	#endregion

	#region LevelData
	[HideInInspector][SerializeField] int m_numSlot = 4;
	[BtmEditorData("NumSlot")] public int NumSlot {
		get {
			return m_numSlot;
		}
		set {
			// Zero or negative counts are ignored; a change rebuilds every slot, resetting sizes
			// and appear state.
			if (m_numSlot != value && value > 0) {
				m_numSlot = value;
				build();
			}
		}
	}

	[HideInInspector][SerializeField] int m_numSlotInUse = 4;
	[BtmEditorData("NumSlotInUse")] public int NumSlotInUse {
		get {
			// Clamped on read to NumSlot, so loops bounded by it stay inside m_slots.
			if (m_numSlotInUse > NumSlot) {
				m_numSlotInUse = NumSlot;
			}
			return m_numSlotInUse;
		}
		set {
			if (m_numSlotInUse != value && m_numSlotInUse >= 0) {
				m_numSlotInUse = value;
				// A change only recomputes slot positions; the slots are not rebuilt.
				positionnate();
			}
		}
	}

	[HideInInspector][SerializeField] float m_sizePerc = 0.1f;
	[BtmEditorData("SizePerc")] public float SizePerc {
		get {
			return m_sizePerc;
		}
		set {
			// Non-positive sizes are ignored; a change rebuilds the slots and then recentres them.
			if (m_sizePerc != value && value > 0.0f) {
				m_sizePerc = value;
				build();
				positionnate();
			}
		}
	}

	[SerializeField] [HideInInspector] float m_magnifySelectedFactor = 2.0f;
	[BtmEditorData("MagnifySelectedFactor")] public float MagnifySelectedFactor {
		get {
			return m_magnifySelectedFactor;
		}
		set {
			if (m_magnifySelectedFactor != value) {
				m_magnifySelectedFactor = value;
			}
		}
	}

	[SerializeField] [HideInInspector] float m_magnifyFactor = 2.0f;
	[BtmEditorData("MagnifyFactor")] public float MagnifyFactor {
		get {
			return m_magnifyFactor;
		}
		set {
			if (m_magnifyFactor != value) {
				m_magnifyFactor = value;
			}
		}
	}

	[HideInInspector][SerializeField] float m_magnifySpeed = 0.5f;
	[BtmEditorData("MagnifySpeed")] public float MagnifySpeed {
		get {
			return m_magnifySpeed;
		}
		set {
			if (m_magnifySpeed != value) {
				m_magnifySpeed = value;
			}
		}
	}
	#endregion

	protected GameObject m_bar;
	public GameObject Item;
	public GameObject Bar;

	/// <summary>
	/// Slot grabbed by the current press, or -1 when no input is down; once set it stays fixed
	/// until release.
	/// </summary>
	int slotId = -1;
	/// <summary>
	/// Slot to highlight: the hovered slot when no input is down, and the grabbed or selected one
	/// otherwise.
	/// </summary>
	int slotIdOver = -1;
	/// <summary>
	/// Side length of an unmagnified slot in HUD units.
	/// </summary>
	float slotSize = 1.0f;
	protected GameObject[] m_items;

	private DockSlot[] m_slots = null;

	/// <summary>
	/// Bottom edge of the HUD and left edge of the whole bar, both in HUD units centred on the
	/// screen.
	/// </summary>
	private float down = 0;
	private float left = 0;

	private bool bMoveActorOverPlayground = false;

	public bool MoveActorOverPlayground {
		get {
			return bMoveActorOverPlayground;
		}
	}

	private bool bMoveActorOverPlaygroundOld = false;

	/// <summary>
	/// True only on the first update after a drag over the playground ends.
	/// </summary>
	public bool MoveActorOverPlaygroundStop {
		get {
			return !bMoveActorOverPlayground && bMoveActorOverPlaygroundOld;
		}
	}

	private bool bDropActorOverPlayground = false;

	public bool DropActorOverPlayground {
		get {
			return bDropActorOverPlayground;
		}
	}

	private bool bSlotSelectedChanged = false;
	/// <summary>
	/// Unlike slotId, this survives release; it changes only on a press over another slot or
	/// through SyncSelectedSlot.
	/// </summary>
	private int slotIdSelected = -1;

	public int SelectedSlot {
		get {
			return slotIdSelected;
		}
	}

	public int SlotToHilight {
		get {
			return slotIdOver;
		}
	}

	Color ColorOn = Color.green;
	Color ColorOff = Color.red;
	Color ColorSelected = Color.cyan;
	Color ColorBase = Color.green;
	float slotPerc = 0.0f;

    public bool Full
    {
        get
        {
            return NumSlotInUse >= NumSlot;
        }
    }

	void build() {
		// Slots are square, each SizePerc of HUD height. Example: HUD height 10, SizePerc 0.1 and
		// 4 slots give size 1, bar width 4, left -2, slot edges at -2, -1, 0, 1 and bottom -5.
		float newDockBarWitdh = BtmMain.Instance.MainCamera.HudHeight * SizePerc;
		down = -(BtmMain.Instance.MainCamera.HudHeight) / 2.0f;

		slotSize = newDockBarWitdh;

		float dockBarWidth = slotSize * NumSlot;
		left = -dockBarWidth * 0.5f;

		m_slots = new DockSlot[NumSlot];
		float baseLeft = left;
		for (int i = 0; i < NumSlot; i++) {
			m_slots[i] = new DockSlot(this, baseLeft, down, slotSize);
			baseLeft += slotSize;
		}
	}

	void positionnate() {
		// Centres on NumSlot, not NumSlotInUse, so the bar keeps its place when fewer slots are
		// used.
		float dockBarWidth = slotSize * NumSlot;
		left = -dockBarWidth * 0.5f;

		float baseLeft = left;
		for (int i = 0; i < NumSlot; i++) {
			m_slots[i].left = baseLeft;
			m_slots[i].centerInit = baseLeft + m_slots[i].initSize * 0.5f;
			baseLeft += slotSize;
		}
	}

	void Awake() {
		build();
	}

	public void UpdateManaged()
	{
		_updateSlot();
	}

	private void _updateSlot() {
		bMoveActorOverPlaygroundOld = bMoveActorOverPlayground;
		// The drop flag starts as last frame's drag flag, so releasing away from the slots reports
		// a drop for exactly one update; a held input clears it below.
		bDropActorOverPlayground = bMoveActorOverPlayground;
		bSlotSelectedChanged = false;
		bMoveActorOverPlayground = false;

		if (Manager.input != null) {
			float x = Manager.input.InputHudPositionX;
			float y = Manager.input.InputHudPositionY;

			if (!Manager.input.InputDown) {
				slotId = -1;
				slotIdOver = -1;
			}

			if (Manager.input.InputDown) {
				bDropActorOverPlayground = false;
				bool bOverlapSlot = false;
				for (int i = 0; i < NumSlotInUse; i++) {
					DockSlot slot = m_slots[i];
					if (slot.Overlap(x, y)) {
						// Once a press has grabbed a slot, other slots are ignored until release,
						// so sliding along the bar does not switch slots.
						if (slotId == -1 || slotId == i) {
							bOverlapSlot = true;
							slotPerc = slot.OverlapPerc(x);
							slotId = i;
							if (slotIdSelected != i) {
								slotIdSelected = i;
								slotIdOver = i;
								bSlotSelectedChanged = true;
							}
							break;
						}
					}
				}
				// A held input that has left its grabbed slot counts as dragging over the
				// playground.
				if (!bOverlapSlot) {
					if (slotId != -1) {
						bMoveActorOverPlayground = true;
						bDropActorOverPlayground = false;
					}
				}
			} else {
				// Without a press, only the highlight follows the hovered slot.
				for (int i = 0; i < NumSlotInUse; i++) {
					DockSlot slot = m_slots[i];
					if (slot.Overlap(x, y)) {
						slotIdOver = i;
						break;
					}
				}
			}

			if (slotId > -1) {
				ColorBase = ColorOn;
			} else {
				ColorBase = ColorOff;
			}
		}



		// The grabbed slot targets MagnifySelectedFactor and the other in-use slots MagnifyFactor;
		// slots past NumSlotInUse keep their previous target.
		if (slotId > -1) {
			m_slots[slotId].targetSize = m_slots[slotId].initSize * MagnifySelectedFactor;
			for (int i = slotId - 1; i >= 0; i--) {
				m_slots[i].targetSize = m_slots[i].initSize * MagnifyFactor;
			}
			for (int i = slotId + 1; i < NumSlotInUse; i++) {
				m_slots[i].targetSize = m_slots[i].initSize * MagnifyFactor;
			}
		} else {
			for (int i = 0; i < NumSlot; i++) {
				m_slots[i].targetSize = m_slots[i].initSize;
			}
		}

		// Sizes change linearly at MagnifySpeed HUD units per second and stop at their target.
		// Example: size 1 toward 2 at speed 0.5 takes 2 seconds.
		foreach (DockSlot slot in m_slots) {
			if (slot.targetSize > slot.size) {
				slot.size += MagnifySpeed * Time.deltaTime;
				if (slot.targetSize < slot.size) {
					slot.size = slot.targetSize;
				}
			} else if (slot.targetSize < slot.size) {
				slot.size -= MagnifySpeed * Time.deltaTime;
				if (slot.targetSize > slot.size) {
					slot.size = slot.targetSize;
				}
			}
		}

		// The grabbed slot stays centred on its original centre while it grows, and the others are
		// packed edge to edge outward from it, so the bar widens both ways.
		if (slotId > -1) {
			float startX = m_slots[slotId].centerInit;
			m_slots[slotId].left = startX - m_slots[slotId].size * 0.5f;
			for (int i = slotId - 1; i >= 0; i--) {
				m_slots[i].left = m_slots[i + 1].left - m_slots[i].size;
			}
			for (int i = slotId + 1; i < NumSlot; i++) {
				m_slots[i].left = m_slots[i - 1].left + m_slots[i - 1].size;
			}
		} else {
			// With nothing grabbed, sizes snap back here at once, overriding the gradual shrink
			// above.
			for (int i = 0; i < NumSlot; i++) {
				m_slots[i].size = m_slots[i].initSize;
				m_slots[i].left = m_slots[i].centerInit - m_slots[i].size * 0.5f;
			}
		}

		if (OnRepositionnateNeeded != null) {
			OnRepositionnateNeeded();
		}
		if (bSlotSelectedChanged && OnSlotIdChanged != null) {
			OnSlotIdChanged();
		}
	}

	void OnDrawGizmosSelected() {
		_drawGizmoSlot();
	}

	void _drawGizmoSlot() {
		if (m_slots == null) {
			return;
		}
		Gizmos.color = ColorBase;
		Vector3 start = transform.position;
		Vector3 position = start;
		Vector3 size = Vector3.one;
		for (int i = 0; i < NumSlotInUse; i++) {
			if (i == slotId) {
				// The grabbed slot's tint runs from cyan to grey with the input's horizontal
				// fraction across it.
				Gizmos.color = Color.Lerp(Color.cyan, Color.grey, slotPerc);
			} else if (i == slotIdSelected) {
				Gizmos.color = ColorSelected;
			}
			position = start;
			position.x += m_slots[i].left + m_slots[i].size * 0.5f + Offset.x;
			position.y += m_slots[i].size * 0.5f + Offset.y;
			size.x = m_slots[i].size;
			size.y = m_slots[i].size;
			Gizmos.DrawWireCube(position, size);
			if (i == slotIdSelected || i == slotId) {
				Gizmos.color = ColorBase;
			}
		}
	}

	/// <summary>
	/// One slot's geometry in HUD units plus its appear animation state; appearSense is +1 while
	/// growing, -1 while shrinking and 0 when idle.
	/// </summary>
	protected class DockSlot {
		private DockBar dockBar;
		public float left;
		public float bottom;
		public float size = 1.0f;
		public float centerInit = 0.0f;
		public float targetSize = 1.0f;
		public float initSize = 1.0f;

		public DockSlot(DockBar _dockBar, float _left, float _bottom, float _size) {
			dockBar = _dockBar;
			left = _left;
			bottom = _bottom;
			size = _size;
			targetSize = _size;
			initSize = _size;
			centerInit = left + _size * 0.5f;
		}

        private int appearSense = 0;
        private float appearTime = 0.0f;
        private float appearScaleFactor = 1.0f;

		public float AppearScaleFactor {
			get {
				return appearScaleFactor;
			}
		}

        public void MakeAppear(bool _bInstant)
        {
            if (!_bInstant)
            {
                appearSense = 1;
				appearScaleFactor = 0.0f;
                appearTime = 0.0f;
            }
            else
            {
                appearSense = 0;
                appearScaleFactor = 1.0f;
            }
        }

        public void MakeDisAppear(bool _bInstant)
        {
            if (!_bInstant)
            {
                appearSense = -1;
                appearScaleFactor = 1.0f;
                appearTime = 1.0f;
            }
            else
            {
                appearSense = 0;
                appearScaleFactor = 1.0f;
            }
        }

        public void RestoreScaleFactor()
        {
            // Only idle or disappearing slots are reset; one that is appearing carries on.
            if (appearSense <= 0)
            {
                appearSense = 0;
                appearScaleFactor = 1.0f;
            }
        }

		public void UpdateAppear() {
			if (appearSense == 0) {
				return;
			}
			if (appearSense > 0) {
				// The end check comes before sampling, so the curve is still sampled at time 1 on
				// the frame the animation stops.
				if (appearTime >= 1.0f) {
					appearSense = 0;
				}
				appearScaleFactor = dockBar.AppearenceFactorScale.Evaluate(appearTime);
				appearTime += Time.deltaTime * dockBar.AppearenceSpeed;
				appearTime = Mathf.Clamp(appearTime, 0.0f, 1.0f);
			}

            else if (appearSense < 0)
            {
                if (appearTime <= 0.0f)
                {
                    appearSense = 0;
                }
                appearScaleFactor = dockBar.AppearenceFactorScale.Evaluate(appearTime);
                appearTime -= Time.deltaTime * dockBar.AppearenceReverseSpeed;
                appearTime = Mathf.Clamp(appearTime, 0.0f, 1.0f);
            }
		}

		public bool Overlap(float _x, float _y) {
			_x += dockBar.Offset.x;
			_y += dockBar.Offset.y;
			// Left and bottom edges are inclusive; the right edge is exclusive and the top
			// inclusive.
			return ((left <= _x) && (left + size > _x) && (bottom <= _y) && (bottom + size >= _y));
		}

		public float OverlapPerc(float _x) {
			// 0 at the left edge, rising toward 1 at the right edge.
			return (_x - left) / size;
		}

		public float CenterX {
			get {
				return dockBar.Offset.x + left + size * 0.5f;
			}
		}

		public float CenterY {
			get {
				return dockBar.Offset.y + bottom + size * 0.5f;
			}
		}

		public float ScaleX {
			get {
				// Ratio to the unmagnified size, for example 2 while magnified by a factor of 2.
				return size / initSize;
			}
		}

		public float ScaleY {
			get {
				return size / initSize;
			}
		}
	}

	public void PositionnateTransform(int _id, Transform _tr, float _depth) {
		DockSlot slot = m_slots[_id];
		Vector3 position = _tr.localPosition;
		position.x = slot.CenterX;
		// Subtracting down moves from screen-centred HUD coordinates to the bar's bottom edge.
		// Example: HUD height 10 gives down -5; a slot with bottom -5 and size 1 gets local y 0.5
		// plus Offset.y.
		position.y = slot.CenterY - down;
		position.z = _depth;
		_tr.localPosition = position;
	}

	public Matrix4x4 GetBaseSlotMatrix(int _id, bool _bCenterSlot, float _zOffset = 0.0f) {
		DockSlot slot = m_slots[_id];
		// Uses the slot's bottom edge; centred slots are raised by EmptySlotOffset, and the point
		// is moved to world space through this transform.
		Vector3 position = new Vector3(slot.CenterX, slot.CenterY - down - slot.size * 0.5f, 0.0f);
		if (_bCenterSlot) {
			position.y += EmptySlotOffset;
		}
		float scale = slot.size * EmptySlotScaleFactor;
		Vector3 vec3Scale = new Vector3(scale, scale, scale);
		return Matrix4x4.TRS(transform.TransformPoint(position), Quaternion.identity, vec3Scale);
	}

	public void PositionnateActor(int _id, ActorBase _actorBase, float _depth) {
		DockSlot slot = m_slots[_id];
		_actorBase.x = slot.CenterX;
		_actorBase.y = slot.CenterY - down;
		if (_id == slotIdSelected) {
			if (bMoveActorOverPlayground) {
				slotIdOver = slotIdSelected;
				_depth -= 1;
			}
		}
		_actorBase.z = _depth;
		float width = _actorBase.m_collider.Size.x;
		// Scales the actor so its collider width fills 70% of the slot, times the appear factor.
		// Example: slot size 2 and collider width 4 give 0.35.
		float targetSize = slot.size * 0.7f;
		float rate = targetSize / width;
		_actorBase.sx = rate * slot.AppearScaleFactor;
		_actorBase.sy = rate * slot.AppearScaleFactor;

		// The selected actor also gets the scale factor and sine bob; sx is copied to sy to keep
		// it uniform.
		if (_id == SelectedSlot) {
			_actorBase.sx *= selectionScaleFactor;
			_actorBase.sx += selectionScaleAdd;
			_actorBase.sy = _actorBase.sx;
			_actorBase.y += selectionPositionAdd;
		}
		_actorBase.Unregister();
		_actorBase.ForceSyncTransformWithoutRegisterSync();
	}

	public float GetSlotsWidth() {
		float slotw = 0f;
		for (int i = 0; i < NumSlot; i++) {
			slotw += m_slots[i].size;
		}
		return slotw;
	}

	public float GetMagnifierOffset() {
		float minWidth = 0f;
		float maxWidth = 0f;
		for (int i = 0; i < NumSlot; i++) {
			if (i == 0) {
				minWidth = m_slots[i].left;
				maxWidth = m_slots[i].left;
			}
			maxWidth += m_slots[i].size;
		}

		// Midpoint between the first slot's left edge and that edge plus the total slot width.
		// Example: left -2.5 and sizes 1, 2, 1, 1 give (2.5 - 2.5) / 2 = 0.
		return (maxWidth + minWidth) * 0.5f;
	}

	public void PositionnateOverPlayground(ActorBase actor) {
		actor.x = Manager.input.InputHudPositionX;
		actor.y = Manager.input.InputHudPositionY - down;
		actor.ForceSyncTransform(false);
	}

	public void SyncSelectedSlot(int _id) {
		slotIdSelected = _id;
	}

	public void MakeAppear(int _id, bool _bInstant) {
		// Negative ids are ignored.
		if (_id < 0) {
			return;
		}
		m_slots[_id].MakeAppear(_bInstant);
	}

	public void MakeDisAppear(int _id, bool _bInstant) {
		m_slots[_id].MakeDisAppear(_bInstant);
	}

	public void RestoreScaleFactor() {
		for (int i = 0; i < m_slots.Length; i++) {
			DockSlot dock = m_slots[i];
			dock.RestoreScaleFactor();
		}
	}

	void LateUpdate() {
		updateAppearance();
		updateSelectionMoves();
	}

	private void updateSelectionMoves() {
		// With no selection the bob resets, so it starts from the middle of its range when a slot
		// is next selected.
		if (slotIdSelected < 0) {
			selectionScaleAdd = 0.0f;
			selectionPositionAdd = 0.0f;
			selectionTime = 0.0f;
			return;
		}
		// The rate swings between 0 and 1, so the bob moves between zero and the full amplitude.
		float rate = Mathf.Sin(selectionTime * SelectionMovesSpeed) * 0.5f + 0.5f;
		selectionPositionAdd = rate * SelectionMoveAmplitude;
		selectionScaleAdd = rate * SelectionScaleAmplitude;
		selectionTime += Time.deltaTime;
	}

	private void updateAppearance() {
		for (int i = 0; i < m_slots.Length; i++) {
			DockSlot dock = m_slots[i];
			dock.UpdateAppear();
		}
	}

    // Selection move management.
    private float selectionTime = 0.0f;
    private float selectionPositionAdd = 0.0f;
    private float selectionScaleAdd = 0.0f;

    public bool IsManipulatingBlock()
    {
        return slotId != -1;
    }
}
