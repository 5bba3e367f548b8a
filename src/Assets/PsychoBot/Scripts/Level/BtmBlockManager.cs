using System.Collections.Generic;
using UnityEngine;

// The level's block moves: the handlers that take over a block reaching a cell (fans, magnets, canons, inventory cleaners),
// the blocks moving this frame, the blocks updated at the end of each frame.
public class BtmBlockManager
{
    protected BtmLevel                  m_level;
    protected List<IBlockMoveHandler>   m_blockMoveHandlers     = new List<IBlockMoveHandler>(20);
    protected List<BtmBlockFan>         m_fanSources            = new List<BtmBlockFan>(10);
    protected List<BtmBlockBase>        m_lateUpdateManaged     = new List<BtmBlockBase>(50);
    protected List<BtmBlockBase>        m_deferredGroupHandling = new List<BtmBlockBase>(20);
    protected List<BtmBlockBase>        m_deferredGroupHelper   = new List<BtmBlockBase>(20);
    protected List<BtmBlockBase>        m_movingBlocks          = new List<BtmBlockBase>(50);
    protected List<BtmBlockPipe>        m_pipeHandling          = new List<BtmBlockPipe>(10);
    protected ActorBase                 m_lastCanonRejectActor  = null;

    public BtmBlockManager(BtmLevel _level)
    {
        m_level = _level;
    }

    // the block the last canon shot: no canon takes it back while it flies
    public ActorBase LastCanonRejectActor { get { return m_lastCanonRejectActor; } set { m_lastCanonRejectActor = value; } }

    // a block travels through pipes: no key frame for the rewind meanwhile
    public bool PipeMoveHandlingOccuring { get { return m_pipeHandling.Count > 0; } }

    public bool IsInvolvedInPipeHandling(BtmBlockPipe _pipe) { return m_pipeHandling.Contains(_pipe); }

    public void AddToPipeHandling(BtmBlockPipe _pipe)
    {
        if (!m_pipeHandling.Contains(_pipe))
            m_pipeHandling.Add(_pipe);
    }

    public void RemoveFromPipeHandling(BtmBlockPipe _pipe) { m_pipeHandling.Remove(_pipe); }

    public void AddBlockMoveHandler(IBlockMoveHandler _handler)
    {
        if (!m_blockMoveHandlers.Contains(_handler))
            m_blockMoveHandlers.Add(_handler);
    }

    public void AddToFanSource(BtmBlockFan _fan)
    {
        if (!m_fanSources.Contains(_fan))
            m_fanSources.Add(_fan);
    }

    public void RemoveFromFanSource(BtmBlockFan _fan) { m_fanSources.Remove(_fan); }

    public void AddToLateUpdateManaged(BtmBlockBase _block)
    {
        if (!m_lateUpdateManaged.Contains(_block))
            m_lateUpdateManaged.Add(_block);
    }

    // the block sticks to its neighbours once every block of the frame has moved
    public void AddDeferredGroupHandling(BtmBlockBase _block)
    {
        if (!m_deferredGroupHandling.Contains(_block))
            m_deferredGroupHandling.Add(_block);
    }

    public void AddMovingBlock(BtmBlockBase _block)
    {
        if (!m_movingBlocks.Contains(_block))
            m_movingBlocks.Add(_block);
    }

    public void RemoveMovingBlock(BtmBlockBase _block)
    {
        m_movingBlocks.Remove(_block);
        if (m_lastCanonRejectActor == _block)
            m_lastCanonRejectActor = null;
    }

    // is one of the moving blocks reaching (or leaving) the cell _li, _co?
    public bool IsCellTargetedByMovingBlock(BtmBlockBase _except, int _li, int _co)
    {
        for (int i = 0; i < m_movingBlocks.Count; ++i)
        {
            BtmBlockBase block = m_movingBlocks[i];
            if (block != _except && (block.Group == null || block.Group != _except.Group) && block.IsMovingThroughCell(_li, _co))
                return true;
        }
        return false;
    }

    // a block reaches a cell: the first handler that can take over its move does
    public bool HandleBlockMove(BtmBlockBase _block, MoveInfo _moveInfo)
    {
        for (int i = 0; i < m_blockMoveHandlers.Count; ++i)
        {
            IBlockMoveHandler handler = m_blockMoveHandlers[i];
            if (!_isHandlerActive(handler))
                continue;
            if (_block == m_lastCanonRejectActor && handler is BtmBlockCanon)
                continue;
            if ((object)handler == (object)_block)
                continue;

            int dirx;
            int diry;
            if (handler.CanHandleBlockMove(_block, _moveInfo, out dirx, out diry))
            {
                handler.HandleBlockMove(_block, dirx, diry);
                return true;
            }
        }
        return false;
    }

    // the moving block nearest to (_fromx, _fromy) that crosses the segment up to (_tox, _toy)
    public ActorBase GetMovingBlockCrossing(float _fromx, float _fromy, float _tox, float _toy, bool _bExcludeAttracted = false)
    {
        float minx = Mathf.Min(_fromx, _tox);
        float maxx = Mathf.Max(_fromx, _tox);
        float miny = Mathf.Min(_fromy, _toy);
        float maxy = Mathf.Max(_fromy, _toy);
        float halfSize = BtmGridUtil.CellUnitarySize * 0.5f;

        ActorBase nearest = null;
        float nearestDist = float.MaxValue;
        for (int i = 0; i < m_movingBlocks.Count; ++i)
        {
            BtmBlockBase block = m_movingBlocks[i];
            if (!block.isAlive || block.isInInventory)
                continue;
            if (_bExcludeAttracted && block.IsAttracted())
                continue;
            if (block.x + halfSize <= minx || block.x - halfSize >= maxx || block.y + halfSize <= miny || block.y - halfSize >= maxy)
                continue;
            if (Mathf.Abs(block.x - _fromx) < halfSize && Mathf.Abs(block.y - _fromy) < halfSize)
                continue;

            float dx = block.x - _fromx;
            float dy = block.y - _fromy;
            float dist = dx * dx + dy * dy;
            if (dist < nearestDist)
            {
                nearestDist = dist;
                nearest = block;
            }
        }
        return nearest;
    }

    public void LateUpdateManaged()
    {
        for (int i = 0; i < m_blockMoveHandlers.Count; ++i)
        {
            if (_isHandlerActive(m_blockMoveHandlers[i]))
                m_blockMoveHandlers[i].UpdateHandleBlockMoveArea();
        }

        for (int i = 0; i < m_lateUpdateManaged.Count; ++i)
        {
            BtmBlockBase block = m_lateUpdateManaged[i];
            if (block && block.isAlive && !block.isInInventory)
                block.LateUpdateManaged();
        }

        if (m_deferredGroupHandling.Count > 0)
        {
            m_deferredGroupHelper.Clear();
            m_deferredGroupHelper.AddRange(m_deferredGroupHandling);
            m_deferredGroupHandling.Clear();
            for (int i = 0; i < m_deferredGroupHelper.Count; ++i)
            {
                BtmBlockBase block = m_deferredGroupHelper[i];
                if (!block)
                    continue;
                // the managed ones had their end of frame already (some without the base one)
                if (m_lateUpdateManaged.Contains(block))
                    block.CheckGroupAffect();
                else
                    block.LateUpdateManaged();
            }
        }
    }

    public void Dispose()
    {
        m_blockMoveHandlers.Clear();
        m_fanSources.Clear();
        m_lateUpdateManaged.Clear();
        m_deferredGroupHandling.Clear();
        m_movingBlocks.Clear();
        m_pipeHandling.Clear();
        m_lastCanonRejectActor = null;
    }

    // a handler works from the level only: not when collected, destroyed, or a fan that does not stand
    protected bool _isHandlerActive(IBlockMoveHandler _handler)
    {
        ActorBase actor = _handler as ActorBase;
        if (actor != null && (!actor || !actor.isAlive || actor.isInInventory))
            return false;

        BtmBlockFan fan = _handler as BtmBlockFan;
        if (fan != null && !m_fanSources.Contains(fan))
            return false;

        return true;
    }
}
