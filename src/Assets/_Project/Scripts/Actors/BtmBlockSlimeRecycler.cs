/*
 * Holds at most one slime at a time in m_recycledSlime. OnContact takes a slime that has an
 * AssociatedSlime and touches one of the two chosen sides, then starts the timer and shows the
 * trail. While the timer runs, Update shakes the slime; when time is up, it releases the slime and
 * calls TransformIntoSlime. OnContactEnd drops a slime that leaves early, so that slime is not
 * transformed. _stopShake is the one reset path for the shake, the held slime and the trail.
 */
using UnityEngine;

// Brings slime blocks back to life: a slime block that comes to touch it on the side TransformDir1 or TransformDir2
// shakes for the gameplay table's BlockRecyclerTransformTime, then turns back into a walking slime
// (BtmBlockSlime.TransformIntoSlime), walking away from the recycler. A circle trail links them meanwhile.
public class BtmBlockSlimeRecycler : BtmBlockBase
{
    [HideInInspector]
    [SerializeField]
    private eDirection m_transformDir1 = eDirection.West;

    [HideInInspector]
    [SerializeField]
    private eDirection m_transformDir2 = eDirection.East;

    protected BtmBlockSlime m_recycledSlime = null;
    protected int m_recycledDirId;
    protected float m_recycleTime;

    public CircleTrailItem CircleTrailItemPrefab;
    protected CircleTrail m_circleTrail = null;

    [BtmEditorData("TransformDir1", "Side where slime blocks come back to life")]
    public eDirection TransformDir1
    {
        get { return m_transformDir1; }
        set { m_transformDir1 = value; }
    }

    [BtmEditorData("TransformDir2", "Other side where slime blocks come back to life")]
    public eDirection TransformDir2
    {
        get { return m_transformDir2; }
        set { m_transformDir2 = value; }
    }

    public override void Start()
    {
        base.Start();

        BtmGameplayTable table = BtmGameplayTable.Current;
        m_circleTrail = new CircleTrail(this, CircleTrailItemPrefab);
        m_circleTrail.SetParams(table.SlimeRecyclerNumTrailItemPerCell, table.SlimeRecyclerShiftSpeed, table.SlimeRecyclerMinMaxScale,
                                table.SlimeRecyclerMinMaxScaleOffset, table.SlimeRecyclerMinMaxScaleOffsetSpeeds, table.SlimeRecyclerFadeCurve);
    }

    public override void OnContact(ActorBase _actorContact, int _dirx, int _diry)
    {
        base.OnContact(_actorContact, _dirx, _diry);

        BtmBlockSlime slime = _actorContact as BtmBlockSlime;
        // While a slime is being recycled, every other slime is refused. A missing level or edit
        // mode also leaves contacts without effect.
        if (m_recycledSlime != null || slime == null || slime.AssociatedSlime == null || m_level == null || m_level.IsInEditMode())
        {
            return;
        }

        // The direction comes from the slime's cell offset from the recycler. For example, a slime
        // one column over on the same line gives (1, 0).
        int dirId = DirIdFromDirxDiry(slime.GlobalCoID - GlobalCoID, slime.GlobalLiID - GlobalLiID);
        if (dirId == (int)m_transformDir1 || dirId == (int)m_transformDir2)
        {
            m_recycledSlime = slime;
            m_recycledDirId = dirId;
            m_recycleTime = 0.0f;
            m_circleTrail.SetTarget(slime, 0, 0, 0.0f, BtmGameplayTable.Current.SlimeRecyclerCircleTrailEndOffset);
            m_circleTrail.Show();
        }
    }

    public override void OnContactEnd(ActorBase _actorContactEnd)
    {
        base.OnContactEnd(_actorContactEnd);

        if (_actorContactEnd == m_recycledSlime)
        {
            _stopShake();
        }
    }

    protected override void Update()
    {
        base.Update();
        m_circleTrail.Update();

        if (m_recycledSlime == null)
        {
            return;
        }

        BtmGameplayTable table = BtmGameplayTable.Current;
        m_recycleTime += BtmTime.frozenDeltaTime;
        if (m_recycleTime < table.BlockRecyclerTransformTime)
        {
            // Sine on X and cosine on Y move the slime around an ellipse sized by the table's
            // amplitudes. One turn takes 2π / BlockRecyclerShakeSpeed seconds of frozen time.
            float phase = m_recycleTime * table.BlockRecyclerShakeSpeed;
            m_recycledSlime.ShakeX = Mathf.Sin(phase) * table.BlockRecyclerShakeAmplitudeXY.x;
            m_recycledSlime.ShakeY = Mathf.Cos(phase) * table.BlockRecyclerShakeAmplitudeXY.y;
            return;
        }

        // Kept in a local because _stopShake nulls m_recycledSlime before the transform call.
        BtmBlockSlime slime = m_recycledSlime;
        _stopShake();
        // Neighbour[m_recycledDirId, 0] is the column step toward the side the slime sits on, so
        // the new slime walks away from the recycler.
        slime.TransformIntoSlime(slime.x, slime.y, Neighbour[m_recycledDirId, 0]);
    }

    protected void _stopShake()
    {
        // Zeroes the shake offsets before letting go of the slime, so it is not left displaced.
        m_recycledSlime.ShakeX = 0.0f;
        m_recycledSlime.ShakeY = 0.0f;
        m_recycledSlime = null;
        m_circleTrail.Hide(false);
    }
}
