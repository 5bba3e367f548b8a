/*
 * Key block that registers itself with its level on start, turns its chime feedback off when
 * collected and back on when uncollected, unless there is no level or the level is in edit mode.
 */
using UnityEngine;

public class BtmBlockKey : BtmBlockBase
{
    public ChimeFeedback ChimeBlink;
    
    public BtmBlockKey()
        : base()
    {
    }
    
    public override void Start()
    {
        base.Start();
        m_level.AddKeyBlock(this);
    }
    
    public override void OnEditiorInstanciated()
    {
        base.OnEditiorInstanciated();
        // Placing a key block in the editor makes the level destroy all memory blocks.
        m_level.EditorDestroyAllMemoryBlocks();
    }
    
    private void _startChime()
    {
        if (m_level == null || m_level.IsInEditMode())
            return;
        ChimeBlink.enabled = true;
    }
    
    private void _stopChime()
    {
        ChimeBlink.enabled = false;
    }
    
    public override void Collect()
    {
        // Chime and stick are cleared before the base collect runs.
        _stopChime();
        _removeStick();
        base.Collect();   
    }
    
    public override void Uncollect(bool _restorePos = false, float _x = -1, float _y = -1)
    {
        base.Uncollect(_restorePos, _x, _y);
        _startChime();
    }
}
