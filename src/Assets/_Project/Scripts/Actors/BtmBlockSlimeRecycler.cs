using UnityEngine;

// Brings slime blocks back to life: a slime block that comes to touch it on the side TransformDir1 or TransformDir2
// turns back into a walking slime (BtmBlockSlime.TransformIntoSlime), walking away from the recycler.
public class BtmBlockSlimeRecycler : BtmBlockBase
{
    [HideInInspector]
    [SerializeField]
    private eDirection m_transformDir1 = eDirection.West;

    [HideInInspector]
    [SerializeField]
    private eDirection m_transformDir2 = eDirection.East;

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

    public override void OnContact(ActorBase _actorContact, int _dirx, int _diry)
    {
        base.OnContact(_actorContact, _dirx, _diry);

        BtmBlockSlime slime = _actorContact as BtmBlockSlime;
        if (slime == null || slime.AssociatedSlime == null || m_level == null || m_level.IsInEditMode())
        {
            return;
        }

        int dirId = DirIdFromDirxDiry(slime.GlobalCoID - GlobalCoID, slime.GlobalLiID - GlobalLiID);
        if (dirId == (int)m_transformDir1 || dirId == (int)m_transformDir2)
        {
            slime.TransformIntoSlime(slime.x, slime.y, Neighbour[dirId, 0]);
        }
    }
}
