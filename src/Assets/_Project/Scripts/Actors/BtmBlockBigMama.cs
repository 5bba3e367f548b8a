using System.Collections.Generic;

// The Big Mama: a big block spreading over the BtmBlockSubActor cells around it.
// Her cells go with her: destroyed (and brought back by the rewind) together. Killing her may unlock an achievement.
public class BtmBlockBigMama : BtmBlockBase
{
    protected List<BtmBlockSubActor> m_subActors = new List<BtmBlockSubActor>();

    public override void Start()
    {
        base.Start();

        if (m_level == null)
        {
            return;
        }

        // claim the free sub actor cells around
        for (int dy = -1; dy <= 1; ++dy)
        {
            for (int dx = -1; dx <= 1; ++dx)
            {
                BtmBlockSubActor sub = m_level.GetActorAt(m_layer, GlobalLiID + dy, GlobalCoID + dx) as BtmBlockSubActor;
                if (sub != null && sub.Owner == null)
                {
                    sub.Owner = this;
                    m_subActors.Add(sub);
                }
            }
        }
    }

    public override ActorBase GetSubActorAt(int _globalLi, int _globalCo)
    {
        foreach (BtmBlockSubActor sub in m_subActors)
        {
            if (sub.GlobalLiID == _globalLi && sub.GlobalCoID == _globalCo)
                return sub;
        }
        return this;
    }

    protected override void OnGppDestroy()
    {
        base.OnGppDestroy();

        foreach (BtmBlockSubActor sub in m_subActors)
            sub.GppDestroy();

        if (m_level != null && !m_level.IsInEditMode())
        {
            Manager.achievement.checkKillBigMamarinaAchievement(m_level);
        }
    }

    protected override void OnGppUndestroy()
    {
        base.OnGppUndestroy();

        foreach (BtmBlockSubActor sub in m_subActors)
            sub.GppUndestroy();
    }
}
