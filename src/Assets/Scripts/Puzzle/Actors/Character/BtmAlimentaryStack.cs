using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stack manager of the blocks collected by the active player
/// * the slots of the inventory, shown by the HUD dock bar (BtmHudAlimentaryStack)
/// * the selected slot: the block the player rejects next
/// * the meta game collectables (memory blocks and bonus key) which do not take a slot
/// </summary>
public class BtmAlimentaryStack
    : IArchivable
{
    public const int MemoryBlockCount = 3;

    /// <summary>
    /// The last stack built replaces the instance; the earlier one is no longer reachable through
    /// it.
    /// </summary>
    protected static BtmAlimentaryStack m_instance = null;

    protected Psychobot m_owner;
    protected BtmBlockInventory m_inventory;
    protected BtmHudAlimentaryStack m_hud;

    protected ActorBase[] m_actors;
    protected int m_actorsNum = 0;
    protected int m_selectedSlot = -1;

    protected BtmBlockMemory[] m_memoryBlocks = new BtmBlockMemory[MemoryBlockCount];
    protected BtmBlockKey m_keyBlock = null;

    // the actors of the inventory when the rewind starts loading a frame
    protected List<ActorBase> m_preloadActors = new List<ActorBase>(8);

    public BtmAlimentaryStack(Psychobot _owner, BtmBlockInventory _inventory, BtmHudAlimentaryStack _hud)
    {
        m_owner = _owner;
        m_inventory = _inventory;
        m_hud = _hud;
        // The HUD is linked before the slot count is read from it.
        m_hud.Controller = this;

        // The slot count comes from the HUD and is fixed for the life of this stack.
        m_actors = new ActorBase[_hud.SlotNum];

        m_instance = this;
    }

    public static BtmAlimentaryStack instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// The slots, empty slots are null
    /// </summary>
    public ActorBase[] InventoryActors
    {
        get { return m_actors; }
    }

    /// <summary>
    /// Number of slots
    /// </summary>
    public int InventoryActorsCount
    {
        get { return m_actors.Length; }
    }

    /// <summary>
    /// Number of slots in use
    /// </summary>
    public int InventoryActorsNum
    {
        get { return m_actorsNum; }
    }

    public bool IsFull()
    {
        return m_actorsNum >= m_actors.Length;
    }

    public bool AddItem(ActorBase _actor)
    {
        // in the editor the inventory is the block selector: memory blocks and the key take a slot as any block
        bool bCollectable = !BtmMain.Instance.Level.IsInEditMode();

        BtmBlockMemory memoryBlock = _actor as BtmBlockMemory;
        if (memoryBlock != null && bCollectable)
        {
            // Indexed by MemoryType, so there is one place per type; another block of the same
            // type replaces it. Memory blocks never count towards IsFull.
            m_memoryBlocks[(int)memoryBlock.MemoryType] = memoryBlock;
            m_hud.AddActor(_actor, true);
            m_hud.RepositionnateMemoryBlocks(m_memoryBlocks);
            return true;
        }

        BtmBlockKey keyBlock = _actor as BtmBlockKey;
        if (keyBlock != null && bCollectable)
        {
            m_keyBlock = keyBlock;
            m_hud.AddActor(_actor, true);
            m_hud.RepositionnateKeyBlock(m_keyBlock);
            return true;
        }

        // When full, nothing changes and false is returned.
        if (IsFull())
        {
            return false;
        }

        // The item ids are kept in the same order as the slots.
        m_inventory.AddItem(_actor.ID);

        m_actors[m_actorsNum] = _actor;
        ++m_actorsNum;

        // The block just added becomes the selected one.
        SelectedActor(m_actorsNum - 1);

        m_hud.AddActor(_actor);
        _repositionnate();

        return true;
    }

    /// <summary>
    /// Remove an actor from its slot, the next slots are shifted
    /// </summary>
    public void RemoveItem(ActorBase _actor)
    {
        int slot = FindActor(_actor, false);
        if (slot < 0)
        {
            return;
        }

        // The later slots move down by one. For example, removing A from [A,B,C] gives [B,C,null]
        // and a count of 2.
        for (int i = slot; i < m_actorsNum - 1; ++i)
        {
            m_actors[i] = m_actors[i + 1];
        }
        --m_actorsNum;
        m_actors[m_actorsNum] = null;

        // the item ids follow the slots
        m_inventory.Clear();
        for (int i = 0; i < m_actorsNum; ++i)
        {
            m_inventory.AddItem(m_actors[i].ID);
        }

        // A selection past the end moves to the new last slot, or to -1 when no slot is in use.
        if (m_selectedSlot >= m_actorsNum)
        {
            SelectedActor(m_actorsNum - 1);
        }

        m_hud.RemoveActor(_actor);
        _repositionnate();
    }

    /// <summary>
    /// The HUD bar shakes: no room, or nothing to draw or shoot
    /// </summary>
    public void NoGrabBlink()
    {
        m_hud.InventoryNoGrabBlink();
    }

    /// <summary>
    /// The selected block leaves its slot to be shot (dragged over the playground)
    /// </summary>
    public void PrepareReject()
    {
        m_hud.PrepareReject();
    }

    public void RejectDone()
    {
        m_hud.RejectDone();
    }

    /// <summary>
    /// A block of the dock is held by the input
    /// </summary>
    public bool IsManipulatingBlock()
    {
        return m_hud.Dock.IsManipulatingBlock();
    }

    /// <summary>
    /// Clear the slots, and the memory blocks and the bonus key when asked
    /// </summary>
    public void Clear(bool _bClearMemoryBlocks, bool _bClearKey)
    {
        // Only the slots in use are cleared. The actors are hidden, not destroyed.
        for (int i = 0; i < m_actorsNum; ++i)
        {
            ActorBase actor = m_actors[i];
            m_actors[i] = null;
            if (actor != null)
            {
                m_hud.RemoveActor(actor);
                actor.Visible = false;
            }
        }
        m_actorsNum = 0;
        m_inventory.Clear();
        SelectedActor(-1);

        if (_bClearMemoryBlocks)
        {
            for (int i = 0; i < MemoryBlockCount; ++i)
            {
                m_memoryBlocks[i] = null;
            }
        }

        if (_bClearKey)
        {
            m_keyBlock = null;
        }

        _repositionnate();
    }

    /// <summary>
    /// Slot of the actor, -1 when not in a slot.
    /// _bSameModel: any actor of the same model (ID) matches
    /// </summary>
    public int FindActor(ActorBase _actor, bool _bSameModel)
    {
        for (int i = 0; i < m_actorsNum; ++i)
        {
            // Slots below m_actorsNum are expected to be non-null, since their ID is read; the
            // null check covers only _actor.
            if (m_actors[i] == _actor || (_bSameModel && _actor != null && m_actors[i].ID == _actor.ID))
            {
                return i;
            }
        }
        return -1;
    }

    public ActorBase FirstActor()
    {
        return m_actorsNum > 0 ? m_actors[0] : null;
    }

    public ActorBase GetInventoryActor(int _slot)
    {
        if (_slot < 0 || _slot >= m_actorsNum)
        {
            return null;
        }
        return m_actors[_slot];
    }

    public ActorBase SelectedActor()
    {
        return GetInventoryActor(m_selectedSlot);
    }

    public void SelectedActor(int _slot)
    {
        m_selectedSlot = _slot;
        m_hud.Dock.SyncSelectedSlot(_slot);
    }

    public int SelectedActorSlot()
    {
        return m_selectedSlot;
    }

    /// <summary>
    /// Select the first slot holding an actor of the model of _actor, else the first slot
    /// </summary>
    public void SelectedFirstActor(ActorBase _actor)
    {
        int slot = FindActor(_actor, true);
        // -1 when no slot is in use.
        SelectedActor(slot >= 0 ? slot : (m_actorsNum > 0 ? 0 : -1));
    }

    public BtmBlockMemory GetMemoryBlock(int _id)
    {
        // _id must be between 0 and MemoryBlockCount - 1; any other value throws.
        return m_memoryBlocks[_id];
    }

    public bool HasAllMemoryBlocks()
    {
        for (int i = 0; i < MemoryBlockCount; ++i)
        {
            if (m_memoryBlocks[i] == null)
            {
                return false;
            }
        }
        return true;
    }

    public bool HasBonusKey()
    {
        return m_keyBlock != null;
    }

    public bool HasVisibleItem()
    {
        for (int i = 0; i < m_actorsNum; ++i)
        {
            if (m_actors[i].Visible)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hide the last visible slot, playing _feedback where it was
    /// </summary>
    public void HideNextVisibleSlotWithFx(FeedbackOneshot _feedback)
    {
        // Searches from the last slot, so the most recent visible block is hidden first.
        for (int i = m_actorsNum - 1; i >= 0; --i)
        {
            ActorBase actor = m_actors[i];
            if (actor.Visible)
            {
                Manager.feedback.play(_feedback, m_owner.getScreen(), actor.transform.position, m_owner);
                actor.Visible = false;
                return;
            }
        }
    }

    /// <summary>
    /// Ingame update: slot selection, block dragged from the dock over the playground
    /// </summary>
    public void Update()
    {
        _updateCommon();

        DockBar dock = m_hud.Dock;
        ActorBase selected = SelectedActor();

        if (selected != null)
        {
            if (dock.MoveActorOverPlayground)
            {
                dock.PositionnateOverPlayground(selected);
                m_owner.InventoryActorMovingOverPlayground(selected);
            }
            else if (dock.MoveActorOverPlaygroundStop)
            {
                m_owner.InventoryActorMovingOverPlaygroundStop();
            }

            if (dock.DropActorOverPlayground)
            {
                m_owner.InventoryActorDroppedOverPlayground(selected);
            }
        }

        if (m_actorsNum > 0 && !Manager.input.paused)
        {
            if (Manager.action.inventoryLeft.isJustUp)
            {
                // Adding m_actorsNum - 1 avoids a negative modulo. For example, with 3 slots,
                // moving left from 0 gives 2.
                SelectedActor((m_selectedSlot + m_actorsNum - 1) % m_actorsNum);
            }
            else if (Manager.action.inventoryRight.isJustUp)
            {
                SelectedActor((m_selectedSlot + 1) % m_actorsNum);
            }
        }

        for (int i = 0; i < m_actorsNum; ++i)
        {
            m_actors[i].InventoryUpdate();
        }
    }

    /// <summary>
    /// Edit mode update: the inventory is the block selector
    /// </summary>
    public void UpdateEditor()
    {
        _updateCommon();

        for (int i = 0; i < m_actorsNum; ++i)
        {
            m_actors[i].OnEditorInventoryUpdate();
        }
    }

    protected void _updateCommon()
    {
        m_hud.UpdateManaged();

        DockBar dock = m_hud.Dock;
        // The dock's selection is taken only when it points to a slot in use. It is not synced
        // back, since the dock already holds it.
        if (dock.SelectedSlot >= 0 && dock.SelectedSlot < m_actorsNum && dock.SelectedSlot != m_selectedSlot)
        {
            m_selectedSlot = dock.SelectedSlot;
        }

        // No repositioning while a block is dragged, so it is not pulled back into its slot.
        if (!dock.MoveActorOverPlayground)
        {
            _repositionnate();
        }
    }

    protected void _repositionnate()
    {
        m_hud.ReposionnateActors(m_actors, m_actorsNum);
        m_hud.RepositionnateMemoryBlocks(m_memoryBlocks);
        m_hud.RepositionnateKeyBlock(m_keyBlock);
    }

    #region Rewind
    public class FrameArchive
    {
        public ActorBase[] actors;
        public int actorsNum;
        public int selectedSlot;
        public BtmBlockMemory[] memoryBlocks;
        public BtmBlockKey keyBlock;

        public static int SizeOf(int _slotNum)
        {
            // One reference per slot, per memory block and for the key, plus two ints. For
            // example, 6 slots with 8-byte pointers give (6+3+1)*8+8 = 88 bytes.
            return (_slotNum + MemoryBlockCount + 1) * IntPtr.Size + sizeof(int) * 2;
        }
    }

    public bool useArchive
    {
        // The stack is always archived for the rewind.
        get { return true; }
    }

    public System.Type archiveType
    {
        get { return typeof(FrameArchive); }
    }

    public int sizeOf
    {
        get { return FrameArchive.SizeOf(m_actors.Length); }
    }

    public object Save()
    {
        FrameArchive archive = new FrameArchive();
        // The arrays are copied so that later slot changes do not alter the frame; the actors
        // themselves are shared.
        archive.actors = (ActorBase[])m_actors.Clone();
        archive.actorsNum = m_actorsNum;
        archive.selectedSlot = m_selectedSlot;
        archive.memoryBlocks = (BtmBlockMemory[])m_memoryBlocks.Clone();
        archive.keyBlock = m_keyBlock;
        return archive;
    }

    public void PreLoad()
    {
        // the actors leave the HUD, Load puts back the ones of the frame
        m_preloadActors.Clear();
        for (int i = 0; i < m_actorsNum; ++i)
        {
            m_preloadActors.Add(m_actors[i]);
            // Memory blocks and the key stay in the HUD here; they are only recorded for Load.
            m_hud.RemoveActor(m_actors[i]);
        }
        for (int i = 0; i < MemoryBlockCount; ++i)
        {
            if (m_memoryBlocks[i] != null)
            {
                m_preloadActors.Add(m_memoryBlocks[i]);
            }
        }
        if (m_keyBlock != null)
        {
            m_preloadActors.Add(m_keyBlock);
        }
    }

    public void Load(object _frame)
    {
        FrameArchive archive = (FrameArchive)_frame;

        m_inventory.Clear();
        m_actorsNum = archive.actorsNum;
        for (int i = 0; i < m_actors.Length; ++i)
        {
            ActorBase actor = archive.actors[i];
            m_actors[i] = actor;
            // Slots past the saved count are copied back but not added to the inventory or the
            // HUD. A null Level marks an actor as held by the stack.
            if (actor != null && i < archive.actorsNum)
            {
                m_inventory.AddItem(actor.ID);
                actor.Level = null;
                m_hud.AddActor(actor);
            }
        }

        for (int i = 0; i < MemoryBlockCount; ++i)
        {
            m_memoryBlocks[i] = archive.memoryBlocks[i];
            if (m_memoryBlocks[i] != null)
            {
                m_memoryBlocks[i].Level = null;
                m_hud.AddActor(m_memoryBlocks[i], true);
            }
        }

        m_keyBlock = archive.keyBlock;
        if (m_keyBlock != null)
        {
            m_keyBlock.Level = null;
            m_hud.AddActor(m_keyBlock, true);
        }

        // the actors collected after the frame go back to the level, their own archive puts them back in place
        for (int i = 0; i < m_preloadActors.Count; ++i)
        {
            ActorBase actor = m_preloadActors[i];
            // An actor still held by the stack (null Level) that the frame does not hold is given
            // back to the level.
            if (actor.Level == null && Array.IndexOf(archive.actors, actor, 0, archive.actorsNum) < 0
                && Array.IndexOf(archive.memoryBlocks, actor) < 0 && actor != archive.keyBlock)
            {
                actor.Level = BtmMain.Instance.Level;
                actor.AttachToLevelRoot();
            }
        }
        m_preloadActors.Clear();

        // The selection is restored after the slots, so the dock syncs against the restored
        // contents.
        SelectedActor(archive.selectedSlot);
        _repositionnate();
    }

    public void Pause()
    {
        _repositionnate();
    }

    public void Unpause()
    {
        _repositionnate();
    }
    #endregion
}
