/*
 * Runs a switch whose single north activation follows whether a standing, non-shaking physics
 * block is in its own cell, with a one-frame lag. Each LateUpdate first judges the block sampled
 * in the previous frame, after checking again that it is still stable, and then samples the
 * current occupant. Contact events and direction-change hooks are silenced, so only this polling
 * changes the state. The switch also picks its mesh from a mask of neighbours with the same ID
 * and, in edit mode, refreshes matching neighbouring switches when it is set up or destroyed.
 */
using UnityEngine;

public class BtmBlockGhostSwitch : BtmBlockSwitch
{
    [HideInInspector]
    [SerializeField]
    private bool m_bInvisibleVisual = false;
    
    /// <summary>
    /// The block sampled by _updateActivations, to be judged by _updateActivationsLastFrame on the
    /// next LateUpdate.
    /// </summary>
    private BtmBlockBase m_blockCheckNextFrame;
    /// <summary>
    /// Static, so it is shared by every ghost switch. It is true only while a Start call is running
    /// and stops activation sounds during that time.
    /// </summary>
    private static bool IsStarting = false;
    public PlaygroundPalette palette;
    public MeshFilter meshFilter;

    public tk2dSprite EditorVisualSprite;
    /// <summary>
    /// Bit weights indexed by [column offset + 1, line offset + 1]. The centre weight is 0, so the
    /// switch itself adds nothing.
    /// </summary>
    private static readonly int[,] meshMask = new int[3, 3] {
        { 1, 8, 32},
        { 2, 0, 64},
        { 4, 16, 128}
    };
    
    [BtmEditorData("InvisibleVisual")]
    public bool InvisibleVisual
    {
        get
        {
            return m_bInvisibleVisual;
        }
        set
        {
            if (m_bInvisibleVisual != value)
            {
                m_bInvisibleVisual = value;

                // In edit mode the visual stays visible and is tinted semi-transparent gray or
                // white. Outside edit mode it is simply hidden when InvisibleVisual is set.
                if (BtmMain.Instance != null && BtmMain.Instance.Level!= null && BtmMain.Instance.Level.IsInEditMode())
                {
                    VisualBase.gameObject.SetActive(true);
                    Color col = EditorVisualSprite.color;
                    if (value == true)
                    {
                        Color gray = Color.gray;
                        gray.a = 0.8f;
                        col = gray;
                    }
                    else
                    {
                        col = Color.white;
                    }
                    EditorVisualSprite.color = col;
                }
                else
                {
                    VisualBase.gameObject.SetActive(!value);
                }
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        ActivableN = true;
        ActivableS = false;
        ActivableE = false;
        ActivableW = false;
    }

    public override void Start()
    {
        // Il faut attendre une frame avant de mettre a jour l'état d'activation.
        IsStarting = true;
        // --
        base.Start();
        // --
        ActivableN = true;
        ActivableS = false;
        ActivableE = false;
        ActivableW = false;
        // --
        // les objets bloqués par un switch pas activé au début ne sont pas activés
        _checkStartActivated();
        IsStarting = false;

        _initMesh();
    }

    /// <summary>
    /// Samples and judges the occupant in the same frame, so the starting state is right at once.
    /// The sample is then put back because the judging step clears it, so the next LateUpdate
    /// judges the same block again.
    /// </summary>
    private void _checkStartActivated()
    {
        _updateActivations();
        BtmBlockBase save = m_blockCheckNextFrame;
        _updateActivationsLastFrame();
        m_blockCheckNextFrame = save;
    }

    private void LateUpdate()
    {
        // The switch can be found by search queries only in edit mode.
        CanBeFoundInSearchQuery = (m_level != null && m_level.IsInEditMode());

        if (m_level != null)
        {
            // Judging comes before sampling, which is what creates the one-frame delay.
            if (!ToggleActivation)
            {
                _updateActivationsLastFrame();
                _updateActivations();
            }
        }
    }

    /// <summary>
    /// Checks the block again for shaking or not standing, then changes direction 0 only when its
    /// state disagrees with occupancy. The sample is always cleared afterwards.
    /// </summary>
    protected void _updateActivationsLastFrame()
    {
        BtmBlockBase iamOn = m_blockCheckNextFrame;

        if (iamOn != null)
        {
            if ( iamOn.Shaking || !iamOn.Standing )
            {
                iamOn = null;
            }
        }

        if (_getActivatedDir(0))
        {
            if (iamOn == null)
            {
                _setActivatedDir(0, false, false );
            }
        }
        else
        {
            if (iamOn != null)
            { 
                _setActivatedDir(0, true, false);
            }
        }

        m_blockCheckNextFrame = null;
    }

    protected void _updateActivations()
    {
        // Only the physics layer at the switch's own cell is considered.
        m_blockCheckNextFrame = (BtmBlockBase)m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, GlobalLiID, GlobalCoID);
        
        if( m_blockCheckNextFrame != null )
        {
            if ( m_blockCheckNextFrame.Shaking || !m_blockCheckNextFrame.Standing )
            {
                m_blockCheckNextFrame = null;
            }
        }
    }

    public override bool IsPlayerCanCollectThrough()
    {
        return true;
    }
    
    /// <summary>
    /// These contact handlers do nothing, so contact alone never changes the state.
    /// </summary>
    public override void OnMoveContinue(ActorBase _actor, int _dirx, int _diry)
    {
        if (ToggleActivation)
        {
            // auto activation on block
        }
    }

    public override void OnContact(ActorBase _actorContact, int _dirx, int _diry)
    {
        if (ToggleActivation)
        {
            // auto activation on block
        }
    }

    public override void OnContactEnd(ActorBase _actorContact)
    {
        if (ToggleActivation)
        {
            // auto activation on block
        }
    }

    protected override void _onActivatedDirChanged(int _dir)
    {
        return;
    }

    protected override void _onActivableDirChanged(int _dir)
    {
        return;
    }

    protected override void _playActivationFeedback(bool _isActive)
    {
        if (IsStarting)
        {
            return;
        }

        // Only activation plays a sound. Deactivation is silent.
        if (_isActive)
        {
            Manager.feedback.play(FeedbackBank.block.switchGhostOn, getScreen(), position, this);
        }
    }

    private void _initMesh()
    {
        _updateMesh();
        _editModePropagate();
    }

    protected override void OnDestroy()
    {
        _editModePropagate();
        base.OnDestroy();
    }

    /// <summary>
    /// The loop variable i is the column offset and j is the line offset. For example, a same-ID
    /// actor one column to the right on the same line adds meshMask[2,1] = 16. Cells with a
    /// negative column or line are skipped.
    /// </summary>
    private int getNeighborsMask()
    {
        int col = GlobalCoID;
        int li = GlobalLiID;

        int mask = 0;

        for (int i = -1; i <= 1; i++)
        {
            int newCol = col + i;

            for (int j = -1; j <= 1; j++)
            {
                int newLi = li + j;

                if (newCol < 0 || newLi < 0)
                {
                    continue;
                }

                ActorBase checkNeighbor = m_level.GetActorAt(m_layer, newLi, newCol);
                if (checkNeighbor == null || checkNeighbor.ID != ID)
                {
                    continue;
                }
                mask += meshMask[i + 1, j + 1];
            }
        }

        return mask;
    }

    protected void _updateMesh()
    {
        int col = GlobalCoID;
        int li = GlobalLiID;

        int meshMask = getNeighborsMask();

        palette.computeOffsettedMesh(col, li, meshMask, meshFilter);
    }

    /// <summary>
    /// Only in edit mode, each of the eight surrounding cells (i is the line offset here) that
    /// holds a ghost switch with the same ID or Material rebuilds its mesh.
    /// </summary>
    protected void _editModePropagate()
    {
        if (m_level == null || !m_level.IsInEditMode())
        {
            return;
        }

        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                if (i == 0 && j == 0)
                {
                    continue;
                }

                ActorBase checkNeighbor = m_level.GetActorAt(m_layer, GlobalLiID + i, GlobalCoID + j);
                if (checkNeighbor is BtmBlockGhostSwitch)
                {
                    if (checkNeighbor.ID == this.ID || checkNeighbor.Material == this.Material)
                    {
                        (checkNeighbor as BtmBlockGhostSwitch)._updateMesh();
                    }
                }
            }
        }
    }
}
