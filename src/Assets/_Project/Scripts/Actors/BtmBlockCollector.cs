/*
 * Counts matching blocks as they touch the collector and removes them. OnContact checks each
 * contact's material, queues the block's destruction, adds to m_numBlockCollected and points the
 * circle trail at the block. IsComplete compares that count with NumBlockWaited, and once it is
 * true every later contact is ignored. Start builds the trail from the gameplay table, and Update
 * advances it each frame, so Start has to run before Update. For the rewind, the collected count
 * is archived next to the base frame.
 */
using UnityEngine;

// Swallows the blocks of WaitedMaterial that come to touch it (a circle trail flashes to each), once NumBlockWaited
// are in, does its CompleteAction.
public class BtmBlockCollector : BtmBlockBase
{
    public enum eCompleteAction
    {
        None,       // stays in place, full
        Destroy,    // disappears, freeing its cell
    }

    [HideInInspector]
    [SerializeField]
    private eMaterial m_waitedMaterial = eMaterial.Glass;

    [HideInInspector]
    [SerializeField]
    private int m_numBlockWaited = 1;

    [HideInInspector]
    [SerializeField]
    private eCompleteAction m_completeAction = eCompleteAction.Destroy;

    /// <summary>
    /// Runtime count, not serialized with the level data; on a rewind it is restored only through
    /// Save and Load.
    /// </summary>
    private int m_numBlockCollected = 0;

    public CircleTrailItem CircleTrailItemPrefab;
    protected CircleTrail m_circleTrail = null;

    [BtmEditorData("WaitedMaterial", "Material of the blocks to collect")]
    public eMaterial WaitedMaterial
    {
        get { return m_waitedMaterial; }
        set { m_waitedMaterial = value; }
    }

    [BtmEditorData("NumBlockWaited", "Number of blocks to collect")]
    public int NumBlockWaited
    {
        get { return m_numBlockWaited; }
        set { m_numBlockWaited = value; }
    }

    [BtmEditorData("CompleteAction", "What the collector does once complete")]
    public eCompleteAction CompleteAction
    {
        get { return m_completeAction; }
        set { m_completeAction = value; }
    }

    /// <summary>
    /// Uses &gt;=, so a NumBlockWaited of 0 or less makes the collector complete from the start,
    /// and it never takes a block. With 3, the third matching block makes this true.
    /// </summary>
    public bool IsComplete { get { return m_numBlockCollected >= m_numBlockWaited; } }

    public override void Start()
    {
        base.Start();

        BtmGameplayTable table = BtmGameplayTable.Current;
        m_circleTrail = new CircleTrail(this, CircleTrailItemPrefab);
        m_circleTrail.SetParams(table.BlockCollectorNumTrailItemPerCell, table.BlockCollectorShiftSpeed, table.BlockCollectorMinMaxScale,
                                table.BlockCollectorMinMaxScaleOffset, table.BlockCollectorMinMaxScaleOffsetSpeeds, table.BlockCollectorFadeCurve);
    }

    protected override void Update()
    {
        base.Update();
        m_circleTrail.Update();
    }

    public override void OnContact(ActorBase _actorContact, int _dirx, int _diry)
    {
        base.OnContact(_actorContact, _dirx, _diry);

        // In edit mode, or once the collector is full, contacts pass through without being
        // collected.
        if (m_level == null || m_level.IsInEditMode() || IsComplete)
        {
            return;
        }

        BtmBlockBase block = _actorContact as BtmBlockBase;
        if (block == null || block.Material != m_waitedMaterial)
        {
            return;
        }

        // The block is destroyed at the end of the frame, not at once, while this contact is still
        // being handled.
        block.GppDestroyEndFrame();
        m_numBlockCollected++;

        m_circleTrail.SetTarget(block);
        m_circleTrail.Show();
        m_circleTrail.Hide(false);

        // With None the collector stays in place, and IsComplete keeps turning later blocks away.
        if (IsComplete && m_completeAction == eCompleteAction.Destroy)
        {
            GppDestroyEndFrame();
        }
    }

    #region rewind

    public override bool useArchive { get { return true; } }
    public override System.Type archiveType { get { return typeof(FrameArchiveCollector); } }
    /// <summary>
    /// The added 4 is the size of the int count stored in FrameArchiveCollector.
    /// </summary>
    public override int sizeOf { get { return base.sizeOf + FrameArchiveCollector.sizeOfCollector; } }

    public override object Save()
    {
        FrameArchiveCollector frame = new FrameArchiveCollector();
        frame.m_baseFrame = base.Save();
        frame.m_numBlockCollected = m_numBlockCollected;
        return frame;
    }

    public override void Load(object _frame)
    {
        // Expects the frame built by Save: the base part is loaded first, then the count.
        FrameArchiveCollector frame = (FrameArchiveCollector)_frame;
        base.Load(frame.m_baseFrame);
        m_numBlockCollected = frame.m_numBlockCollected;
    }

    public class FrameArchiveCollector
    {
        public object m_baseFrame;
        public int m_numBlockCollected;

        public static int sizeOfCollector { get { return 4; } }
    }

    #endregion
}
