using UnityEngine;

/// <summary>
/// Battery block base object. Battery create high voltage contact link to neighbouring blocks
/// </summary>
public class BtmBlockBattery : BtmBlockElectric
{
    
    #region Sub objects
    /// <summary>
    /// Anchor point to the block on the North if any
    /// </summary>
    public Transform m_anchorN;
    /// <summary>
    /// Anchor point to the block on the South if any
    /// </summary>
    public Transform m_anchorS;
    /// <summary>
    /// Anchor point to the block on the West if any
    /// </summary>
    public Transform m_anchorW;
    /// <summary>
    /// Anchor point to the block on the East if any
    /// </summary>
    public Transform m_anchorE;
    /// <summary>
    /// Anchor point to the block on the Center of the block
    /// </summary>
    public Transform m_anchorCenter;
    /// <summary>
    /// Visual representation of the battery state
    /// </summary>
    public tk2dAnimatedSprite m_ledC;

    #endregion

    #region Parameters
    /// <summary>
    /// Load Parameter, indicate if the battery starts charged or not
    /// </summary>
    [SerializeField]
    protected bool m_startsCharged = true;
    /// <summary>
    /// Load parameter (set by designers), indicate if the battery can discharge itself when disconnected from anything else, or not 
    /// </summary>
    [SerializeField]
    protected bool m_canBeUncharged = false;
    /// <summary>
    /// Load parameter (set by designers), define the frequency at which the battery state changes from on to off (if positive)
    /// </summary>
    [SerializeField]
    protected float m_toggleTime = 0f;

    #endregion

    /// <summary>
    /// Determine if the battery can toggle (set by designers)
    /// </summary>
    protected bool m_bCanToggle = false;
    /// <summary>
    /// Internal count of time elapsed since last toggle (if toggling)
    /// </summary>
    protected float m_toggleTimeElapsed = 0f;

    #region Properties

    /// <summary>
    /// Get or Set the start charged state of the battery. Data exposed to editor/tweaking system.
    /// </summary>
    [BtmEditorData("StartCharged", "Battery Starts charged")]
    public bool StartsCharged
    {
        get { return m_startsCharged; }
        set { m_startsCharged = value; }
    }

    /// <summary>
    /// Get or Set if the battery can be uncharged by itself (if no links to anything else). Data exposed to editor/tweaking system.
    /// </summary>
    [BtmEditorData("CanBeUncharged", "Battery Can be uncharged if not connected to something")]
    public bool CanBeUncharged
    {
        get { return m_canBeUncharged; }
        set { m_canBeUncharged = value; }
    }

    /// <summary>
    /// Get or Set the toggle frequency. If positive, the blocks start to toggle its state. Data exposed to editor/tweaking system.
    /// </summary>
    [BtmEditorData("ToggleFreq", "Toggle On/Off Time")]
    public float ToggleFreq
    {
        get { return m_toggleTime; }
        set { m_toggleTime = value; }
    }

    #endregion

    #region Overrided function from Mono/Unity or ActorBase
    public override void Start()
    {
        base.Start();
        // The electric state must be set before _checkCanToggle, because that check requires the
        // Charged state.
        if (m_startsCharged)
        {
            _goToElectricState(eElectricState.Charged);
        }
        else
        {
            _goToElectricState(eElectricState.Uncharged);
        }
        _checkCanToggle();


        _checkElectrifiedNeighbours();
        _updateAnimLink();

        // Only a charged battery pushes electricity to its neighbours at start.
        if (m_startsCharged)
        {
            _propagateElectrified();
        }
    }

    /// <summary>
    /// Helper to know if the battery can toggle, and set the right flag to true if so
    /// </summary>
    protected void _checkCanToggle()
    {
        // Toggling is only enabled while Charged with a positive ToggleFreq. A battery that starts
        // uncharged gets enabled later through _onElectricStateChanged when it becomes charged.
        if (!m_bCanToggle && ToggleFreq > 0f && m_electricState == eElectricState.Charged)
        {
            m_bCanToggle = true;
        }
    }

    protected override void _onElectricStateChanged()
    {
        _checkCanToggle();
        base._onElectricStateChanged();
    }

    public override void OnNeighbourElectricContact(BtmBlockElectric _other)
    {
        if (CanConnectWith(_other))
        {
            // Both block and electric state change before the animation refresh, which reads
            // ElectricState.
            _goToState(eBlockState.BS_Electrified);
            _goToElectricState(eElectricState.Charged);
            _updateAnimLink();
        }
    }

    /// <summary>
    /// A battery is always a generator, whatever its current charge.
    /// </summary>
    protected override bool IsGenerator()
    {
        return true;
    }

    protected override void _updateAnimLink()
    {
        base._updateAnimLink();
        // Any other electric state leaves the LED animation as it was.
        switch (ElectricState)
        {
            case eElectricState.Charged:
                m_ledC.Play("On");
                break;
            case eElectricState.Uncharged:
                m_ledC.Play("Off");
                break;
        }
    }

    protected override void _onStateChange(eBlockState _previousState, eBlockState _nextState)
    {
        // A transition coming from BS_Unkown is skipped, so reaching Standing for the first time
        // does not trigger a neighbour check.
        if (_previousState != eBlockState.BS_Unkown && _nextState == eBlockState.BS_Standing)
        {
            _check();
        }
        else if (IsRemovingState(_nextState))
        {
            _recomputeLinks();
        }
    }

    /// <summary>
    /// Helper to check
    /// </summary>
    protected void _check()
    {
        if (m_level != null)
        {
            int i;
            BtmBlockElectric _o;
            // Checks the four neighbouring cells. Neighbour[i, 0] is the x offset and Neighbour[i,
            // 1] the y offset, and GetActorAt takes the row (y) before the column (x).
            for (i = 0; i < 4; ++i)
            {
                if (_canConnect(i))
                {
                    _o = m_level.GetActorAt(m_layer, m_globalCellID.y + ActorBase.Neighbour[i, 1], m_globalCellID.x + ActorBase.Neighbour[i, 0]) as BtmBlockElectric;
                    // Only uncharged neighbours are asked to re-evaluate their links.
                    if (_o != null && _o.ElectricState == eElectricState.Uncharged)
                    {
                        _o.CheckLinks();
                    }
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        if (m_bCanToggle)
        {
            // Once enabled, m_bCanToggle is never cleared in this class, so the battery keeps
            // toggling even after it becomes Uncharged.
            m_toggleTimeElapsed += BtmTime.frozenDeltaTime;
            if (m_toggleTimeElapsed > ToggleFreq)
            {
                // Subtract rather than reset so leftover time carries into the next period. With
                // ToggleFreq 2 and elapsed 2.1, the next period starts at 0.1 instead of 0.
                m_toggleTimeElapsed -= ToggleFreq;
                _toggleElectricalState();
            }
        }
    }
    #endregion
}
