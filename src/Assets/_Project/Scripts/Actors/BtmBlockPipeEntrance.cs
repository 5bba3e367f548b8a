using UnityEngine;
using System.Collections.Generic;

// An end of a pipe: actors go in and out of the pipe network here, out towards EndDirection.
// It follows the pipes linked to it up to the entrance at the other end, and gives both entrances to every pipe
// on the way (BtmBlockPipe.SetEntrances lights them up); a broken way gives them none.
// An actor that moves into it against EndDirection is taken (hidden) through the pipes of the way, a cell each
// PipeTimeMove, to the other entrance, and comes out of it towards that one's EndDirection once the cell there is free.
public class BtmBlockPipeEntrance : BtmBlockPipe
{
    [HideInInspector]
    [SerializeField]
    protected eDirection m_endDirection = eDirection.North;

    protected List<BtmBlockPipe> m_way = new List<BtmBlockPipe>();

    protected ActorBase m_traveller;
    protected BtmBlockPipeEntrance m_exit;
    protected int m_travelIndex;
    protected float m_travelTime;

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

    public override bool IsActorCanEnter(ActorBase _actor, int _dirMove)
    {
        return m_traveller == null && _actor != this && _otherEntrance() != null && _dirMove == OppositeDirId((int)m_endDirection);
    }

    public override eDirection EnterDirection()
    {
        return (eDirection)OppositeDirId((int)m_endDirection);
    }

    public override bool HandleEnter(ActorBase _actor)
    {
        if (_actor == null || !IsActorCanEnter(_actor, OppositeDirId((int)m_endDirection)))
        {
            return false;
        }

        m_traveller = _actor;
        m_exit = _otherEntrance();
        m_travelIndex = 0;
        m_travelTime = 0f;
        IActorHandler handler = _actor.GetIActorHandler();
        handler.OnHandlingBegin();
        handler.OnHandlingMove(x, y);
        handler.OnHandlingHide();

        m_level.BlockManager.AddToPipeHandling(this);
        m_level.BlockManager.AddToPipeHandling(m_exit);
        foreach (BtmBlockPipe pipe in m_way)
        {
            m_level.BlockManager.AddToPipeHandling(pipe);
        }
        return true;
    }

    protected override void Update()
    {
        base.Update();
        if (m_traveller == null)
        {
            return;
        }

        m_travelTime += BtmTime.frozenDeltaTime;
        if (m_travelTime < BtmGameplayTable.Current.PipeTimeMove)
        {
            return;
        }
        m_travelTime = 0f;

        IActorHandler handler = m_traveller.GetIActorHandler();
        if (m_travelIndex < m_way.Count)
        {
            BtmBlockPipe pipe = m_way[m_travelIndex++];
            handler.OnHandlingMove(pipe.x, pipe.y);
            return;
        }
        if (m_travelIndex == m_way.Count)
        {
            m_travelIndex++;
            handler.OnHandlingMove(m_exit.x, m_exit.y);
            return;
        }

        // out of the other entrance, once the cell in front of it is free
        int dirId = (int)m_exit.EndDirection;
        int li = m_exit.GlobalLiID + Neighbour[dirId, 1];
        int co = m_exit.GlobalCoID + Neighbour[dirId, 0];
        if (m_level.GetScreenAtSafe(li, co) == null || m_level.GetActorAt(m_layer, li, co) != null || m_level.GetPlayerAt(li, co) != null)
        {
            return;
        }

        float outx;
        float outy;
        BtmGridUtil.SnapToGrid(li, co, out outx, out outy);
        _endTravel();
        handler.OnHandlingMove(outx, outy);
        handler.OnHandlingShow();
        handler.OnHandlingEnd(Neighbour[dirId, 0], Neighbour[dirId, 1]);
    }

    // a rewind puts the actor back where it was: the travel is over
    protected override void onRewindLoadEnd()
    {
        if (m_traveller != null)
        {
            _endTravel();
        }
        base.onRewindLoadEnd();
    }

    protected void _endTravel()
    {
        m_traveller = null;
        m_level.BlockManager.RemoveFromPipeHandling(this);
        m_level.BlockManager.RemoveFromPipeHandling(m_exit);
        foreach (BtmBlockPipe pipe in m_way)
        {
            m_level.BlockManager.RemoveFromPipeHandling(pipe);
        }
    }

    protected BtmBlockPipeEntrance _otherEntrance()
    {
        return m_entrance1 == this ? m_entrance2 : m_entrance1;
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
