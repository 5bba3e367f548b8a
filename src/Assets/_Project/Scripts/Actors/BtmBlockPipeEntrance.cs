using UnityEngine;
using System.Collections.Generic;

// An end of a pipe: actors go in and out of the pipe network here, out towards EndDirection.
// It follows the pipes linked to it up to the entrance at the other end, and gives both entrances to every pipe
// on the way (BtmBlockPipe.SetEntrances lights them up); a broken way gives them none.
public class BtmBlockPipeEntrance : BtmBlockPipe
{
    [HideInInspector]
    [SerializeField]
    protected eDirection m_endDirection = eDirection.North;

    protected List<BtmBlockPipe> m_way = new List<BtmBlockPipe>();

    [BtmEditorData("EndDirection", "Direction the actors leave the pipe by")]
    public eDirection EndDirection
    {
        get { return m_endDirection; }
        set { m_endDirection = value; }
    }

    public override bool CanBeExited()
    {
        return true;
    }

    protected override void _computeLinkMask(bool _bStart = false)
    {
        if (m_level == null || m_level.IsInEditMode())
        {
            return;
        }

        foreach (BtmBlockPipe pipe in m_way)
        {
            pipe.SetEntrances(null, null);
        }
        m_way.Clear();

        BtmBlockPipeEntrance other = _followWay();
        if (other == null)
        {
            SetEntrances(null, null);
            return;
        }

        SetEntrances(this, other);
        other.SetEntrances(this, other);
        foreach (BtmBlockPipe pipe in m_way)
        {
            pipe.SetEntrances(this, other);
        }
    }

    // walks the linked pipes from this entrance; fills m_way with the pipes between, returns the entrance at the end (or null)
    protected BtmBlockPipeEntrance _followWay()
    {
        BtmBlockPipe current = this;
        int fromDir = -1;
        while (true)
        {
            BtmBlockPipe next = null;
            int nextFromDir = -1;
            for (int i = 0; i < 4 && next == null; i++)
            {
                if (i == fromDir || !current.CanConnectFromDir(i))
                {
                    continue;
                }
                BtmBlockPipe pipe = m_level.GetActorAt(m_layer, current.GlobalLiID + Neighbour[i, 1], current.GlobalCoID + Neighbour[i, 0]) as BtmBlockPipe;
                if (pipe != null && pipe != this && !m_way.Contains(pipe) && pipe.CanConnectFromDir(OppositeDirId(i)))
                {
                    next = pipe;
                    nextFromDir = OppositeDirId(i);
                }
            }

            if (next == null)
            {
                return null;
            }

            BtmBlockPipeEntrance entrance = next as BtmBlockPipeEntrance;
            if (entrance != null)
            {
                return entrance;
            }

            m_way.Add(next);
            current = next;
            fromDir = nextFromDir;
        }
    }
}
