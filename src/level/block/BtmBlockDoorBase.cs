/*
 * Runs a door that grows a chain of item blocks outward from itself, one grid cell at a time,
 * while it is activated, and pulls the chain back in while it is deactivated. Each LateUpdate
 * calls _handleExpand, which calls either _expands or _unexpand. The chain lives in a stack whose
 * top is the current tip. The tip gives the cell and direction for the next item, and items that
 * are removed go into a second stack to be reused. The timer m_timeCounter is shared by opening
 * and closing, and it is reset whenever the activation changes. Save and Load keep only the item
 * count, the timer and the shock latch, and rebuild the chain from these.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BtmBlockDoorBase : OrientedBlockWithSwitchElectricBase, IPsychobotShockListerner
{
    /// <summary>
    /// Save-state frame that adds the spawned-item count, the opening/closing timer and the shock
    /// latch to the base switch frame.
    /// </summary>
    public class FrameArchiveDoorBase : OrientedBlockWithSwitchElectricBase.FrameArchive
    {
        public static int sizeOfDoorBase
        {
            get { return 9; }
        }

        public int m_spawnedItemsCount;
        public float m_timeCounter;
        public bool m_bShockTriggered;
    }

    /// <summary>
    /// Shown in place of m_switchIcon when TriggerShock is on, and moved to the icon's position by
    /// _positionnateDetails.
    /// </summary>
    public tk2dSprite PsyShock;

    [SerializeField]
    [HideInInspector]
    public bool m_bTriggerOnShock = false;

    /// <summary>
    /// Keeps the switch icon ID while shock mode is off, when the icon is forced to SquareFill, so
    /// it can be restored when the mode is switched back on.
    /// </summary>
    public BtmBlockSwitch.SwitchIconID oldID;
    [HideInInspector]
    [SerializeField]
    public float m_openingDelay = 0f;
    /// <summary>
    /// This is the interval in frozen-time seconds between two spawned items while opening, not a
    /// rate. Zero or less opens the whole chain in one call.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public float m_openingSpeed = 0.1f;
    [SerializeField]
    [HideInInspector]
    public float m_closingDelay = 0f;
    /// <summary>
    /// This is the interval between two removed items while closing. Zero or less removes the whole
    /// chain at once.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public float m_closingSpeed = 0.1f;

    /// <summary>
    /// Passed as the model ID to BtmFactory.CreateActor, and only when the reuse pool is empty.
    /// </summary>
    public BtmBlockPalette.PaletteSlot m_spawnItemModelID = BtmBlockPalette.PaletteSlot.DoorItem;

    /// <summary>
    /// Indexed by (int)m_direction to place the central link sprite. The last two entries are zero.
    /// </summary>
    protected static Vector3[] LedsLocalPositions = new Vector3[]
    {
        new Vector3( -0.005174682f, 0.001645863f, 0f),
        new Vector3( 0.340005f, -0.3833055f, 0f),
        new Vector3( -0.02271593f, -0.3644138f, 0f),
        new Vector3( 0.3626751f, -0.02058455f, 0f),
        new Vector3( 0f, 0f, 0f),
        new Vector3( 0f, 0f, 0f)
    };

    protected static Vector3[] LedsEurlerAngles = new Vector3[]
    {
        new Vector3(0, 0, 0),
        new Vector3(0, 0, 180),
        new Vector3(0, 0, 90),
        new Vector3(0, 0, -90),
        new Vector3(0f, 0f, 0f),
        new Vector3(0f, 0f, 0f)
    };

    /// <summary>
    /// The top of the stack is the tip of the chain. The stack depth of each item matches its
    /// ItemID, which counts from 0 next to the door.
    /// </summary>
    protected Stack<BtmBlockDoorItem> m_spawnedItems = new Stack<BtmBlockDoorItem>(10);
    /// <summary>
    /// Items that were cut off the chain, kept hidden and unregistered so spawnItem can reuse them.
    /// </summary>
    protected Stack<BtmBlockDoorItem> m_unspawnedItems = new Stack<BtmBlockDoorItem>(10);

    protected BtmLayer.eBtmLayerType m_layerCollide;
    protected BtmLayer.eBtmLayerType m_layerSpawn;

    /// <summary>
    /// Accumulates frozen delta time toward the next step, for both opening and closing.
    /// </summary>
    protected float m_timeCounter = 0f;

    /// <summary>
    /// Set once a shock has flipped the door, so later shocks are ignored. It is saved and restored
    /// by Save and Load.
    /// </summary>
    protected bool m_bShockTriggered;

    protected BtmBlockBase m_shakingItem;

    /// <summary>
    /// Reset by each _expands pass and set by spawnItem when the next cell is blocked by the player
    /// or by a block that is not static.
    /// </summary>
    private bool bShakeItem;

    /// <summary>
    /// The screen at the door's own cell, looked up once on the first shock and then reused.
    /// </summary>
    private BtmLevelScreen screen;

    /// <summary>
    /// Flips Activated only when the shocked Psychobot is on the door's screen, and only once
    /// because of the latch.
    /// </summary>
    void IPsychobotShockListerner.OnShock(Psychobot _psy)
    {
        if (!TriggerShock) return;
        if (m_bShockTriggered) return;
        
        if(screen == null)
            screen = m_level.GetScreenAtSafe(x, y);
                    
        if ( screen.Contains(_psy.x, _psy.y) )
        {
            // The flip happens only when the door is in the pair of states where StartClosed and
            // Activated agree.
            if ((StartClosed &&  Activated) ||
                (!StartClosed && !Activated))
            {
                m_bShockTriggered = true;
                Activated = !Activated;
            }
        }
    }

    [BtmEditorDataAttribute("TriggerShock", "Trigger when Psychobot touched")]
    public bool TriggerShock
    {
        get
        {
            return m_bTriggerOnShock;
        }
        set
        {
            if (m_bTriggerOnShock != value)
            {
                m_bTriggerOnShock = value;

                _onTriggerShockChanged();
            }
        }
    }

    /// <summary>
    /// Swaps the shock sprite for the switch icon and saves or restores the icon ID as the mode
    /// changes.
    /// </summary>
    protected void _onTriggerShockChanged()
    {
        PsyShock.gameObject.SetActive(m_bTriggerOnShock);
        m_switchIcon.gameObject.SetActive(!m_bTriggerOnShock);
        if (!m_bTriggerOnShock)
        {
            oldID = EnumSwitchID;
            EnumSwitchID = BtmBlockSwitch.SwitchIconID.SquareFill;
        }
        else
        {
            EnumSwitchID = oldID;
        }
    }

    [BtmEditorDataAttribute("ODelay","Delay opening")]
    public float OpeningDelay
    {
        get
        {
            return m_openingDelay;
        }
        set
        {
            m_openingDelay = value;
        }
    }

    [BtmEditorDataAttribute("CDelay", "Delay closing")]
    public float ClosingDelay
    {
        get
        {
            return m_closingDelay;
        }
        set
        {
            m_closingDelay = value;
        }
    }

    [BtmEditorDataAttribute("OSpeed", "Speed opening")]
    public float OpeningSpeed
    {
        get
        {
            return m_openingSpeed;
        }
        set
        {
            m_openingSpeed = value;
        }
    }

    [BtmEditorDataAttribute("CSpeed", "Speed closing")]
    public float ClosingSpeed
    {
        get
        {
            return m_closingSpeed;
        }
        set
        {
            m_closingSpeed = value;
        }
    }

    /// <summary>
    /// The layers must be set before base.Start runs. In play mode the door then registers for
    /// shocks and opens instantly to match its activation.
    /// </summary>
    public override void Start()
    {
        _initBehaviourVariables();

        base.Start();

        if (m_level != null && !m_level.IsInEditMode())
        {
            if (TriggerShock)
            {
                m_level.RegisterObserver(this as IPsychobotShockListerner);
            }

            // Highlighting is suppressed only around the instant expansion at startup.
            BtmBlockGroup.DiscardBlockHilight = true;
            _handleExpand(true);
            BtmBlockGroup.DiscardBlockHilight = false;
        }
        _positionnateDetails();
    }

    protected void LateUpdate()
    {
        _update();
    }

    protected void _update()
    {
        // Does nothing while frozen time is not advancing or while the level is in edit mode.
        if (BtmTime.frozenDeltaTime > 0 && m_level != null && !m_level.IsInEditMode())
        {
            _handleExpand(false);
        }
    }

    protected void _handleExpand(bool _bInstant)
    {
        if (Activated)
        {
            _expands(_bInstant);
            _updateShakingItem();
        }
        else
        {
            _unexpand();
        }
    }

    /// <summary>
    /// When the shaking target changes, the previous target's offset is reset so it does not stay
    /// displaced.
    /// </summary>
    protected void _setShakingItem(BtmBlockBase _block)
    {
        if (m_shakingItem == _block) return;
        if (m_shakingItem != null)
        {
            m_shakingItem.ReinitShakeOffset();
        }
        m_shakingItem = _block;
    }

    protected void _updateShakingItem()
    {
        if (m_shakingItem != null)
        {
            // The amplitude is a sine of game time, so the offset swings between plus and minus
            // DoorItemShakeAmplitude.
            float amplitude = Mathf.Sin(Time.time *
                BtmGameplayTable.Current.DoorItemShakeSpeed)
                * BtmGameplayTable.Current.DoorItemShakeAmplitude;

            // For example, with the device direction (1,0) and an amplitude of 0.05, the offset is
            // (0.05,0) along the direction and (0,0.05) across it.
            if (BtmGameplayTable.Current.DoorItemShakeAlongDir)
            {
                m_shakingItem.SetShakeOffset(DeviceDirX * amplitude, DeviceDirY * amplitude);
            }
            else
            {
                m_shakingItem.SetShakeOffset(DeviceDirY * amplitude, DeviceDirX * amplitude);
            }
        }
    }

    protected void _positionnateDetails()
    {
        Vector3 eurlerAngles = LedsEurlerAngles[(int)m_direction];
        Vector3 localP = LedsLocalPositions[(int)m_direction];

        // Only x and y come from the table. The sprite keeps its existing depth.
        localP.z = m_linksCentralSprite.transform.localPosition.z;
        m_linksCentralSprite.transform.localPosition = localP;
        m_linksCentralSprite.transform.localEulerAngles = eurlerAngles;

        if (m_bTriggerOnShock)
        {
            if (m_switchIcon != null)
            {
                PsyShock.gameObject.transform.localPosition = m_switchIcon.transform.localPosition;
            }
        }
    }



    /// <summary>
    /// Virtual so that derived doors can pick other layers for collision tests and for spawning.
    /// </summary>
    protected virtual void _initBehaviourVariables()
    {
        m_layerCollide = BtmLayer.eBtmLayerType.BLT_Physics;
        m_layerSpawn   = BtmLayer.eBtmLayerType.BLT_Physics;
    }

    /// <summary>
    /// An instant pass, or one with OpeningSpeed at zero or less, leaves spawnLimit at 0 and spawns
    /// until a cell refuses. A timed pass spawns at most one item.
    /// </summary>
    protected void _expands(bool _bForceInstantExpands)
    {
        int spawnLimit = 0;
        // For example, with OpeningSpeed 0.1 and frames of 0.06, the first frame waits at 0.06.
        // The second reaches 0.12, spawns one item and carries over 0.02.
        if (!_bForceInstantExpands && OpeningSpeed > 0f)
        {
            m_timeCounter += BtmTime.frozenDeltaTime;
            if (m_timeCounter < OpeningSpeed)
            {
                return;
            }
            else
            {
                m_timeCounter -= OpeningSpeed;
                spawnLimit = 1;
            }
        }

        int dirx;
        int diry;
        // The direction and starting cell come from the tip, or from the door itself when the
        // chain is empty.
        _getDir(out dirx, out diry);

        int idLi;
        int idCo;
        _getID(out idLi, out idCo);

        bShakeItem = false;

        // Steps one cell past the tip each turn. The loop ends when spawnItem refuses or when the
        // single timed spawn is used up.
        while(true)
        {
            // incrementer id
            idLi += diry;
            idCo += dirx;

            // se positionner
            var item = spawnItem(idLi, idCo, dirx, diry);
            
            if (!item)
            {
                break;
            }
            else
            {
                if (!_bForceInstantExpands)
                    Manager.feedback.play(FeedbackBank.block.doorOpen, item.getScreen(), item.transform.position, this);

                if (spawnLimit > 0)
                {
                    spawnLimit--;
                    if (spawnLimit == 0)
                    {
                        break;
                    }
                }
            }
        }

        //shake
        if (bShakeItem)
        {
            // 0 ? I'm the last element, else the last element is the shaking one
            if (m_spawnedItems.Count > 0)
            {
                // When a blocked cell stopped the chain, the tip shakes. If no items were spawned,
                // the tip is the door itself.
                _setShakingItem(m_spawnedItems.Peek());
            }
            else
            {
                _setShakingItem(this);
            }
        }
        else
        {
            // The shake is cleared whenever the last attempt did not report a blocked cell,
            // including after a successful timed spawn.
            _setShakingItem(null);
        }
    }

    /// <summary>
    /// The tip of the chain is the origin used when pushing a block out of the way.
    /// </summary>
    private BtmBlockBase slideDestroyOrigin()
    {
        // 0 ? I'm the last element, else the last element is the shaking one
        if (m_spawnedItems.Count > 0)
        {
            return (m_spawnedItems.Peek());
        }
        else
        {
            return this;
        }
    }

    /// <summary>
    /// The checks run in order: player, screen, occupying block, then moving neighbours. Null means
    /// the chain stops here. With log set, each refusal goes through a DebugExt.AssertError call.
    /// </summary>
    private BtmBlockDoorItem spawnItem(int idLi, int idCo, int dirx, int diry, bool log = false)
    {
        // A player in the cell stops the chain, makes the tip shake and sends a shield impulse
        // from the tip.
        if (m_level.IsPlayerAt(idLi, idCo))
        {
            DebugExt.AssertError(!log, "can't spawn door item: player present");
            this.bShakeItem = true;

            // - impact - 
            Psychobot psy = m_level.GetPlayerAt(idLi, idCo);
            if (m_spawnedItems.Count > 0)
            {
                psy.Shield.Impulse(m_spawnedItems.Peek());
            }
            else
            {
                psy.Shield.Impulse(this);
            }

            return null;
        }

        BtmLevelScreen screen = m_level.GetScreenAtSafe(idLi, idCo);
        if (screen == null)
        {
            DebugExt.AssertError(!log, "can't spawn door item: no screen");
            return null;
        }

        //poussage
        BtmBlockBase block = m_level.GetActorAt(m_layerCollide, idLi, idCo) as BtmBlockBase;
        // An occupying block is first asked to slide-destroy away from the tip. Only a refusal
        // stops the chain, with a shake unless the block is considered static.
        if (block)
        {
            DebugExt.AssertError(!log,  "can't spawn door item: block present");
            if (!block.SlideDestroy(slideDestroyOrigin()))
            {
                this.bShakeItem = (false == block.IsConsideredAsStatic(false));
                return null;
            }
        }
        // A non-standing block in any of the four neighbouring cells that overlaps the target cell
        // also blocks it.
        for (int i = 0; i < 4; ++i)
        {
            block = m_level.GetActorAt(m_layerCollide, idLi + ActorBase.Neighbour[i, 1],
                                                       idCo + ActorBase.Neighbour[i, 0]) as BtmBlockBase;
            if (block != null)
            {
                if (block.Standing == false && block.Overlap(idLi, idCo))
                {
                    this.bShakeItem = (false == block.IsConsideredAsStatic(false));
                    return null;
                }
            }
        }

        float x;
        float y;
        BtmGridUtil.SnapToGrid(idLi, idCo, out x, out y);

        // -- creer
        BtmBlockDoorItem item;
        // Pooled items are reused and moved to the snapped cell. New ones are created on the spawn
        // layer of the target screen.
        if (m_unspawnedItems.Count > 0)
        {
            item = m_unspawnedItems.Pop();
            item.x = x;
            item.y = y;
        }
        else
        {
            int modelID = (int)m_spawnItemModelID;
            item = BtmFactory.CreateActor(modelID, x, y, m_level, screen.GetLayer(m_layerSpawn)) as BtmBlockDoorItem;
        }

        item.ForceSyncTransform();
        item.Visible = true;
        item.Register();
        item.OnGridAlignMoveCheck(0, 0, true);
        item.PropagateContactBeginMessage(dirx, diry);
        item.BaseOwner = this;
        // The count before the push becomes the ID, so IDs 0, 1, 2 follow the stack depth from the
        // door outward.
        item.ItemID = m_spawnedItems.Count;
        item.SetExpandDir(dirx, diry);
        item.StickN = false;
        item.StickS = false;
        item.StickE = false;
        item.StickW = false;

        m_spawnedItems.Push(item);
        return item;
    }

    /// <summary>
    /// Closing removes the tip once per ClosingSpeed interval. Without an interval, it cuts the
    /// whole chain at once. Shaking is always cleared.
    /// </summary>
    protected void _unexpand()
    {
        if (m_spawnedItems.Count > 0)
        {
            if (ClosingSpeed > 0f)
            {
                m_timeCounter += BtmTime.frozenDeltaTime;
                if (m_timeCounter < ClosingSpeed)
                {
                    return;
                }
                m_timeCounter -= ClosingSpeed;

                BtmBlockDoorItem item = m_spawnedItems.Peek();
                Manager.feedback.play(FeedbackBank.block.doorClose, item.getScreen(), item.transform.position, item);
                // Index Count-1 is the tip, so exactly one item goes back to the pool.
                CutLinkAt(m_spawnedItems.Count - 1, true);
            }
            else
            {
                CutLinkAt(0, true);
            }
        }

        _setShakingItem(null);
    }

    /// <summary>
    /// Stack.ToArray lists items from top to bottom, so the entry at Count-1-_index has ItemID
    /// _index. For example, with 3 items and an index of 2, entry 0 (the tip) is chosen.
    /// </summary>
    protected void CutLinkAt(int _index, bool _included)
    {
        if (m_spawnedItems.Count > _index)
        {
            CutLinkAt(m_spawnedItems.ToArray()[m_spawnedItems.Count - 1 - _index], _included);
        }
    }

    /// <summary>
    /// Gives the tip's cell, or the door's own cell when no item is spawned.
    /// </summary>
    protected void _getID(out int _idLi, out int _idCo)
    {
        if (m_spawnedItems.Count > 0)
        {
            BtmBlockDoorItem item = m_spawnedItems.Peek();
            _idLi = item.GlobalLiID;
            _idCo = item.GlobalCoID;
        }
        else
        {
            _idLi = GlobalLiID;
            _idCo = GlobalCoID;
        }
    }

    protected void _getDir(out int _dirx, out int _diry)
    {
        if (m_spawnedItems.Count > 0)
        {
            BtmBlockDoorItem item = m_spawnedItems.Peek();
            _dirx = item.ExpandDirX;
            _diry = item.ExpandDirY;
        }
        else
        {
            _dirx = DeviceDirX;
            _diry = DeviceDirY;
        }
    }

    /// <summary>
    /// Drops the given item and everything beyond it, then runs one non-instant expansion step, so
    /// a chain that is still activated can regrow.
    /// </summary>
    public void RecomputeFrom(BtmBlockDoorItem _item)
    {
        CutLinkAt(_item, true);
        _handleExpand(false);
    }

    /// <summary>
    /// Pops items until the stack holds targetindex entries. For example, included with ItemID 2 on
    /// a chain of 5 pops IDs 4, 3 and 2 and leaves 2. Popped items are unregistered, hidden and
    /// pooled.
    /// </summary>
    public void CutLinkAt(BtmBlockDoorItem _item, bool _included)
    {
        int targetindex = _item.ItemID;
        if (!_included) targetindex--;
        if (targetindex <0)
        {
            return;
        }
        while (m_spawnedItems.Count > targetindex)
        {
            BtmBlockDoorItem c = m_spawnedItems.Pop();
            c.Unregister();
            c.RemoveFromAnyGroup();
            c.PropagateContactEndMessage(c.LayerID);
            c.Visible = false;
            m_unspawnedItems.Push(c);
        }
    }

    /// <summary>
    /// While the level is inactive, the chain jumps straight to fully open or fully closed.
    /// </summary>
    protected override void OnNotifyWhileLevelNotActivated()
    {
        if (Activated)
        {
            _expands(true);
        }
        else
        {
            CutLinkAt(0, true);
        }
    }

    /// <summary>
    /// Both the pooled and the spawned items are destroyed along with the door.
    /// </summary>
    protected override void OnDestroy()
    {
        _destroyStack(ref m_unspawnedItems);
        _destroyStack(ref m_spawnedItems);
        base.OnDestroy();
    }

    protected void _destroyStack(ref Stack< BtmBlockDoorItem > _stack)
    {
        if (_stack.Count >0)
        {
            while (_stack.Count > 0)
            {
                ActorBase item = _stack.Pop();
                item.DestroyImmediate();
            }
        }
    }

    protected override void _onDirectionChanged()
    {
        base._onDirectionChanged();
        _positionnateDetails();
    }

    protected override void _onActivatedChanged()
    {
        base._onActivatedChanged();
        m_linksCentralSprite.Visible = true;

        // Resetting the timer makes each new opening or closing wait a full interval before its
        // first step.
        m_timeCounter = 0;
    }

    protected override bool _needAutoActivate()
    {
        bool autoActivate = base._needAutoActivate();
        if (autoActivate)
        {
            // A shock-triggered door that does not start closed is kept from activating
            // automatically.
            if (TriggerShock == true && StartClosed ==false )
            {
                return false;
            }
        }
        return autoActivate;
    }

    #region Savable
    public override bool useArchive
    {
        get { return true; }
    }

    public override System.Type archiveType
    {
        get { return typeof(FrameArchive); }
    }

    public override int sizeOf
    {
        get { return FrameArchive.sizeOf; }
    }

    /// <summary>
    /// Only the item count is stored. Items do not save themselves, and Load respawns them from the
    /// door.
    /// </summary>
    public override object Save()
    {
        FrameArchiveDoorBase frame = new FrameArchiveDoorBase()
        { 
            m_bActivationBlink = m_bActivationBlink,
            m_bActivatedDeferred = m_bActivatedDeferred,
            m_blinkTimeLeft = m_blinkTimeLeft,
            m_spawnedItemsCount = m_spawnedItems.Count, 
            m_timeCounter = m_timeCounter, 
            m_bShockTriggered = m_bShockTriggered
        };

        return frame;
    }

    public override void PreLoad()
    {
        base.PreLoad();

        // Empties the chain into the pool, so Load starts from the door's own cell and direction.
        CutLinkAt(0, true);
    }
    

    public override void Load(object _frame)
    {
        FrameArchiveDoorBase frame = (FrameArchiveDoorBase)_frame;
        base.Load(frame);

        int dirx;
        int diry;
        _getDir(out dirx, out diry);

        int idLi;
        int idCo;
        _getID(out idLi, out idCo);

        // Respawns the saved number of items cell by cell from the door, the same way _expands
        // steps.
        for (int i = 0; i < frame.m_spawnedItemsCount; ++i)
        {
            idLi += diry;
            idCo += dirx;

            spawnItem(idLi, idCo, dirx, diry, true);
        }

        // When the restored shock latch differs from the current one, the door takes that latch
        // and flips its activation to match the saved state.
        if (TriggerShock)
        {
            if (m_bShockTriggered != frame.m_bShockTriggered)
            {
                m_bShockTriggered = frame.m_bShockTriggered;
                Activated = !Activated;
            }
        }


        // Assigned after the activation flip, so the saved timer value is the one that stays.
        m_timeCounter = frame.m_timeCounter;
    }
    #endregion
}
