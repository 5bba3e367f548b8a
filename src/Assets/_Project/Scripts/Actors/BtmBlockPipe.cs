/*
 * Grid pipe block whose open sides form a four-bit link mask (bit 0 N, 1 S, 2 W, 3 E). The mask
 * drives its animation, rotation, beam collider and light placement. On start and after each
 * rewind load it refreshes visuals and decides whether it may fall; in edit mode it may replace
 * itself with ground when it sits on a border void with no grounded pipe beyond. Editor hooks
 * build straight or elbow masks from cursor moves, and lay or remove bridge pipes across border
 * voids between screens. At runtime, contacts that join open sides, or destruction, make the two
 * linked entrances recompute, and the light is on only while both entrances are set.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtmBlockPipe : BtmBlockBase
{
    public enum eHACK_CameraMoveModifier
    {
        None,
        AllowMove,
        DisableMove
    }

    const float tLeft = 0.23f;
    const int GroundID = 31;
    const int PipeID = 32;
    const int PipeEntranceID = 33;

    /// <summary>
    /// Stored and exposed to the editor only; nothing in this class reads it.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected eHACK_CameraMoveModifier m_hackDiscardCamChange = eHACK_CameraMoveModifier.None;

    [BtmEditorData("HACK_DiscardCameraMove")]
    public eHACK_CameraMoveModifier HACK_DiscardCameraMove
    {
        get { return m_hackDiscardCamChange; }
        set
        {
            m_hackDiscardCamChange = value;
        }
    }

    public tk2dAnimatedSprite AnimSprite;
    public tk2dAnimatedSprite LightSprite;

    public BtmBeamBoxCollider BeamBoxCollider;
    public BtmBeamBoxCollideDatabase BeamBoxColliderDatabase;


    [SerializeField]
    [HideInInspector]
    private bool m_bLinkOtherScreen = false;

    /// <summary>
    /// The default 0xC sets bits 2 and 3, a west-east straight pipe.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    protected int m_availableLinksMask = 0xC;

    protected BtmBlockPipeEntrance m_entrance1;
    protected BtmBlockPipeEntrance m_entrance2;

    /// <summary>
    /// _setup only ever clears this; nothing in this class sets it back to true.
    /// </summary>
    protected bool m_bCanFall = true;


    public override BtmBeamBoxCollider GetBeamCollider()
    {
        return BeamBoxCollider;
    }

    [BtmEditorLiveTweakData("LightOffset")]
    public Vector2 LightOffset
    {
        get
        {
            return LightSprite.gameObject.transform.localPosition;
        }
        set
        {
            Vector3 loc = LightSprite.gameObject.transform.localPosition;
            loc.x = value.x;
            loc.y = value.y;
            LightSprite.gameObject.transform.localPosition = loc;
            // Assigning true runs the write setter below, which saves the collider and light
            // placement under the current mask.
            WriteBeamColliderToDB = true;
        }
    }

    [BtmEditorLiveTweakData("LightAngle")]
    public float LightAngle
    {
        get
        {
            return LightSprite.gameObject.transform.localEulerAngles.z;
        }
        set
        {
            Vector3 eulerAngle = LightSprite.gameObject.transform.localEulerAngles;
            eulerAngle.z = value;
            LightSprite.gameObject.transform.localEulerAngles = eulerAngle;
            WriteBeamColliderToDB = true;
        }
    }


    [BtmEditorLiveTweakData("RayColliderCenter")]
    public Vector2 RayColliderCenter
    {
        get { return BeamBoxCollider.Center; }
        set
        {
            if(BeamBoxCollider.Center != value)
            { 
                BeamBoxCollider.Center = value;
                WriteBeamColliderToDB = true;
            }
        }
    }

    [BtmEditorLiveTweakData("RayColliderSize")]
    public Vector2 RayColliderSize
    {
        get { return BeamBoxCollider.Size; }
        set
        {
            if (BeamBoxCollider.Size != value)
            { 
                BeamBoxCollider.Size = value;
                WriteBeamColliderToDB = true;
            }
        }
    }

    [BtmEditorLiveTweakData("RebuildBeamColliderFromDB")]
    public bool RebuildBeamCollider
    {
        // Always reads false, so the editor field acts as a button: setting it to true runs the
        // rebuild once.
        get { return false; }
        set
        {
            if (value)
            {
                Debug.Log("Mask " + m_availableLinksMask);
                _rebuildBeamBoxCollider();
            }
            
        }
    }

    protected void _rebuildBeamBoxCollider()
    {
        // The collider and the light transform are both loaded from the database entry for the
        // current mask, so each mask shape keeps its own tuning.
        BeamBoxColliderDatabase.TweakBeamCollider(m_availableLinksMask, ref BeamBoxCollider);
        BeamBoxColliderDatabase.TweakLightOffsetsAngle(m_availableLinksMask, LightSprite.transform);

    }


    [BtmEditorLiveTweakData("WriteBeamColliderToDB")]
    public bool WriteBeamColliderToDB
    {
        // Also reads false, so it behaves as a one-shot button; the tweak setters above press it
        // after each change.
        get { return false; }
        set
        {
            if (value)
            {
                Debug.Log("Mask " + m_availableLinksMask);
                BeamBoxColliderDatabase.WriteBeamColliderTweak(m_availableLinksMask, BeamBoxCollider);
                BeamBoxColliderDatabase.WriteLightOffsetsAngle(m_availableLinksMask, LightSprite.transform);
            }

        }
    }

    [BtmEditorData("PipeN", true, true)]
    public bool PipeN
    {
        get { return (m_availableLinksMask & (1 << 0)) > 0; }
        set
        {
            // The current getter value is passed as the reference, so the mask and visuals change
            // only when the bit actually flips.
            _setMask(value, 1, PipeN);
        }
    }

    [BtmEditorData("PipeS", true, true)]
    public bool PipeS
    {
        get { return (m_availableLinksMask & (1 << 1)) > 0; }
        set
        {
            _setMask(value, 1 << 1, PipeS);
        }
    }

    [BtmEditorData("PipeW", true, true)]
    public bool PipeW
    {
        get { return (m_availableLinksMask & (1 << 2)) > 0; }
        set
        {
            _setMask(value, 1 << 2, PipeW);
        }
    }

    [BtmEditorData("PipeE", true, true)]
    public bool PipeE
    {
        get { return (m_availableLinksMask & (1 << 3)) > 0; }
        set
        {
            _setMask(value, 1 << 3, PipeE);
        }
    }

    [BtmEditorData("LinkOtherScreen")]
    public bool LinkOtherScreen
    {
        get { return m_bLinkOtherScreen; }
        set
        {
            if (value != m_bLinkOtherScreen)
            {
                m_bLinkOtherScreen = value;
                _onLinkToOtherScreenChanged();
            }
        }
    }

    protected void _setMask(bool value, int _mask, bool _refValue)
    {
        if (value != _refValue)
        {
            if (value)
            {
                m_availableLinksMask |= _mask;
            }
            else
            {
                m_availableLinksMask &= ~_mask;

            }
            _onDirMaskChanged();
        }
    }

    [BtmEditorLiveDebugViewData("LinkMask")]
    public string DbgLinkMask
    {
        get
        {
            // Example: mask 0xC yields "W|E|", and mask 0 yields "none".
            string s = string.Empty;

            if (m_availableLinksMask == 0)
            {
                s = "none";
            }

            if ((m_availableLinksMask & (1 << 0)) > 0)
            {
                s += "N|";
            }

            if ((m_availableLinksMask & (1 << 1)) > 0)
            {
                s += "S|";
            }

            if ((m_availableLinksMask & (1 << 2)) > 0)
            {
                s += "W|";
            }

            if ((m_availableLinksMask & (1 << 3)) > 0)
            {
                s += "E|";
            }

            return s;
        }
        
    }




    public override void Start()
    {
        base.Start();
        registerRewindCallbacks();
        // Runs the same setup used after a rewind load; the callbacks registered here are removed
        // in OnDestroy.
        _setup(true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        unregisterRewindCallbacks();
    }

    private void registerRewindCallbacks()
    {
        BtmRewind.onRewindLoadBegin += onRewindLoadBegin;
        BtmRewind.onRewindLoadEnd += onRewindLoadEnd;
    }

    private void unregisterRewindCallbacks()
    {
        BtmRewind.onRewindLoadBegin -= onRewindLoadBegin;
        BtmRewind.onRewindLoadEnd -= onRewindLoadEnd;
    }

    void onRewindLoadBegin()
    {
        // Clearing both entrances also switches the light off until the links are recomputed.
        SetEntrances(null, null);
    }

    protected virtual void onRewindLoadEnd()
    {
        _setup(true);
    }

    void _setup(bool _bStart)
    {
        _onDirMaskChanged();
        _computeLinkMask(_bStart);
        // An empty mask falls back to west-east, the same default as the field.
        if (m_availableLinksMask == 0)
        {
            m_availableLinksMask = 0xC;
        }

        if (m_bCanFall && m_level != null)
        {
            // A vertical pipe is pinned when it sits on a border void, or when void blocks lie
            // directly at rows +1 and -1 of its column.
            if (CanConnectFromDir(N) && CanConnectFromDir(S) == true)
            {
                if (BtmGridUtil.IsBorderVoidAt(m_level, GlobalLiID, GlobalCoID))
                {
                    m_bCanFall = false;
                    _checkSubSpriteClamp();
                }
                else
                {
                    BtmBlockVoid voidup = m_level.GetActorAt(m_layer, GlobalLiID + 1, GlobalCoID) as BtmBlockVoid;
                    if (voidup != null)
                    {
                        BtmBlockVoid voidDown = m_level.GetActorAt(m_layer, GlobalLiID - 1, GlobalCoID) as BtmBlockVoid;
                        if(voidDown != null)
                        {
                            m_bCanFall = false;
                        }
                    }
                }

            }
            else if (CanConnectFromDir(E) && CanConnectFromDir(W) == true)
            {
                // A horizontal pipe is pinned only when it sits on a border void.
                if (BtmGridUtil.IsBorderVoidAt(m_level, GlobalLiID, GlobalCoID))
                {
                    m_bCanFall = false;
                    _checkSubSpriteClamp();
                }
            }


        }

        if (m_level != null && m_level.IsInEditMode())
        {
            // In edit mode setup can delete this pipe and put ground in its place.
            _editorClean();
        }
    }

    void _checkSubSpriteClamp()
    {
        // Only the plain pipe ID gets the clamp.
        if (ID != PipeID) return;

        // Matches pipes in a screen's first column or in row FullScreenH-1 of a screen; for
        // example, with FullScreenW 16, columns 0, 16 and 32 match.
        if (GlobalCoID % m_level.FullScreenW == 0 || GlobalLiID % m_level.FullScreenH == m_level.FullScreenH - 1)
        {
            tk2dAnimatedSubSpriteSimple simpleSprite = (tk2dAnimatedSubSpriteSimple)AnimSprite;

            // Rebuilds only when the value differs, so repeated setups do not rebuild the sprite.
            if (simpleSprite.tLeft != tLeft)
            {
                simpleSprite.tLeft = tLeft;
                simpleSprite.Build();
            }
        }
    }

    #region BtmBeamCollider

    public override void RayCastCollider(float _fromx, float _fromy, int _dirx, int _diry, out float _x, out float _y)
    {
        BeamBoxCollider.RayCast(_fromx, _fromy, _dirx, _diry, out _x, out _y);
    }

    public override bool IsPlayerCollectable()
    {
        // A grouped pipe cannot be collected while any open side meets a neighbouring pipe that
        // opens back; Neighbour[i,0] is the column step and Neighbour[i,1] the row step.
        if (Group != null)
        {
            for (int i = 0; i < 4; i++)
            {
                if (CanConnectFromDir(i))
                {
                    int liID = GlobalLiID + Neighbour[i, 1];
                    int coID = GlobalCoID + Neighbour[i, 0];

                    BtmBlockPipe pipe = m_level.GetActorAt(m_layer, liID, coID) as BtmBlockPipe;
                    if (pipe != null && pipe.CanConnectFromDir(m_OppositeNSWE[i]))
                    {
                        return false;
                    }
                }
            }
        }

        return base.IsPlayerCollectable();
    }

    #endregion

    public virtual bool CanBeExited()
    {
        return false;
    }

    public virtual int EvaluateDirectionnalChoice(Arrows _arrows)
    {
        return -1;
    }


    protected virtual void _editorClean()
    {
        // Only pipes on a border void are checked. For each open side it walks outward while the
        // cells hold pipes, looking for one that opens back toward this pipe and stands off the
        // void.
        if (BtmGridUtil.IsBorderVoidAt(m_level, GlobalLiID, GlobalCoID))
        {
            bool bLinkedtoGround = false;
            for (int i = 0; i < 4; i++)
            {
                if ((m_availableLinksMask & (1 << i)) > 0)
                {
                    int diry = Neighbour[i, 1];
                    int dirx = Neighbour[i, 0];

                    int liID = GlobalLiID;
                    int coID = GlobalCoID;

                    BtmBlockPipe pipe;
                    do
                    {
                        liID += diry;
                        coID += dirx;


                        pipe = m_level.GetActorAt(m_layer, liID, coID) as BtmBlockPipe;
                        if (pipe != null && pipe.CanConnectFromDir(OppositeDirId(i)) &&
                            BtmGridUtil.IsBorderVoidAt(m_level, liID, coID) == false)
                        {
                            bLinkedtoGround = true;
                        }

                    }
                    while (bLinkedtoGround == false && pipe != null);

                    // One grounded side is enough to keep this pipe.
                    if (bLinkedtoGround)
                    {
                        break;
                    }
                }
            }

            if (bLinkedtoGround == false)
            {
                // The position is captured before DestroyEditor so the ground is created on the
                // same spot.
                float xx = x;
                float yy = y;

                DestroyEditor();

                BtmFactory.CreateActor(GroundID, xx, yy, m_level, m_layer);
            }
        }
    }

    protected virtual void _onLinkToOtherScreenChanged()
    {
        // Acts only for a live editor change, not during load, and only when the flag is turned
        // on.
        if (m_level == null || !m_level.IsInEditMode() || m_level.Loading)
        {
            return;
        }

        if (LinkOtherScreen == false)
        {
            return;
        }


        // Find in to where we should extend
        if (BtmMain.onPreLinkPipe != null)
        {
            BtmMain.onPreLinkPipe();
        }

        // For each open side whose neighbour cell is a border void, void cells are replaced one by
        // one with bridge pipes until the next cell is outside every screen or is not border void.
        // Example: open toward column +1, columns +1 and +2 void, +3 solid: bridges go in at +1
        // and +2 and the walk stops at +3.
        for (int i = 0; i < 4; i++)
        {
            if(CanConnectFromDir(i) == false)
            {
                continue;
            }
            int liID = GlobalLiID + Neighbour[i, 1];
            int coID = GlobalCoID + Neighbour[i, 0];

            if (BtmGridUtil.IsBorderVoidAt(m_level, liID, coID) == false)
            {
                continue;
            }

            int ToCOx = Neighbour[i, 0];
            int ToLIy = Neighbour[i, 1];

            int FromDirId = DirIdFromDirxDiry(ToCOx, ToLIy);
            int FromDirIdOpp = OppositeDirId(FromDirId); // Entrance

            while (true)
            {
                int fromPosLy = liID;
                int fromPosCox = coID;
                // Whatever stands in the cell is removed in the editor before the bridge pipe is
                // created there.
                ActorBase actorVoid = m_level.GetActorAt(m_layer, fromPosLy, fromPosCox);
                if (actorVoid != null)
                {
                    actorVoid.DestroyEditor();
                }

                float pointToChangex = 0;
                float pointToChangey = 0;

                BtmGridUtil.SnapToGrid(fromPosLy, fromPosCox, out pointToChangex, out pointToChangey);

                BtmBlockPipe pipeBridge = BtmFactory.CreateActor(PipeID, pointToChangex, pointToChangey, m_level, m_layer) as BtmBlockPipe;
                liID += ToLIy;
                coID += ToCOx;

                // OppositeDirId(FromDirIdOpp) is FromDirId again, so each bridge is a straight
                // pipe along the direction of travel.
                pipeBridge._initMask((1 << OppositeDirId(FromDirIdOpp)) | (1 << FromDirIdOpp));
                BtmLevelScreen ToScreen = m_level.GetScreenAtSafe(liID, coID);
                if (ToScreen == null)
                {
                    break;
                }

                if (BtmGridUtil.IsBorderVoidAt(m_level, liID, coID) == false)
                {
                    break;
                }
            }
        }
        if (BtmMain.onPostLinkPipe != null)
        {
            BtmMain.onPostLinkPipe();
        }
    }

    protected int _numBitInMask()
    {
        int nBit = 0;
        for (int i = 0; i < 4; i++)
        {
            if ((m_availableLinksMask & (1 << i)) > 0)
            {
                nBit++;
            }
        }
        return nBit;
    }

    protected virtual void _onDirMaskChanged()
    {
        // Visuals change only for masks of 3 or more with at most two open sides. Masks 1 and 2 (N
        // or S alone) and any three- or four-way mask leave the sprite as it is.
        if (m_availableLinksMask >= 3)
        {
            if ((_numBitInMask() > 2))
            {
                return;
            }

            AnimSprite.Play(AnimLinkDictionnary[m_availableLinksMask]);
            // Mask 3 is N|S; that shape is drawn by rotating the visual -90 degrees, and every
            // other shape uses no rotation.
            if (m_availableLinksMask == 3)
            {
                VisualBase.eulerAngles = new Vector3(0, 0, -90);
            }
            else
            {
                VisualBase.eulerAngles = Vector3.zero;
            }

            _rebuildBeamBoxCollider();
        }
    }

    /// <summary>
    /// Empty here; subclasses override it to derive the mask, and both _setup and the entrance
    /// recompute call it.
    /// </summary>
    protected virtual void _computeLinkMask(bool _bStart = false)
    {

    }

    public virtual bool CanConnectFromDir(int _dir)
    {
        return (m_availableLinksMask & (1 << _dir)) > 0;
    }

    public override void OnContact(ActorBase _actorContact, int _dirx, int _diry)
    {
        base.OnContact(_actorContact, _dirx, _diry);
        if (_actorContact.ID == PipeID || _actorContact.ID == PipeEntranceID)
        {
            // dirx and diry point from the contact to this pipe, so directionId is the contact's
            // side facing this pipe and directionIdOpp this pipe's side facing the contact; both
            // must be open.
            int dirx = GlobalCoID - _actorContact.GlobalCoID;
            int diry = GlobalLiID - _actorContact.GlobalLiID;

            BtmBlockPipe pipe = (BtmBlockPipe)_actorContact;

            int directionId = DirIdFromDirxDiry(dirx, diry);
            int directionIdOpp = OppositeDirId(directionId);

            if (CanConnectFromDir(directionIdOpp) && pipe.CanConnectFromDir(directionId))
            {
                _recomputeLinkFromEntrance();
            }
        }
    }

    public override void OnElementContact(ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry)
    {
        base.OnElementContact(_sourceOrNil, _element, _dirx, _diry);

        // Relinking happens only once the element has put this block into the destroying state.
        if (State == eBlockState.BS_Destroying)
        {
            _recomputeLinkFromEntrance();
        }
    }

    protected override bool ConsideredAsStaticOverride()
    {
        // A pinned pipe counts as static.
        return !m_bCanFall;
    }

    protected override bool CanBeDestroyedByTNTOverride()
    {
        // The block manager blocks TNT while this pipe is part of pipe handling.
        return m_level.BlockManager.IsInvolvedInPipeHandling(this) == false;
    }

    protected override bool CanFallOverride()
    {
        return m_bCanFall;
    }

    protected override bool _canSameMaterialStickInDir(BtmBlockBase _other, int _dirId)
    {
        // Beyond the base rule, a pipe sticks only to another pipe when both sides open toward
        // each other; non-pipe neighbours never stick.
        if(base._canSameMaterialStickInDir(_other, _dirId) == false)
        {
            return false;
        }

        BtmBlockPipe pipeOther = _other as BtmBlockPipe;
        if(pipeOther != null)
        {
            int dirId = DirIdFromDirxDiry(_other.GlobalCoID - GlobalCoID, _other.GlobalLiID - GlobalLiID);
            int dirIdOpp = OppositeDirId(dirId);

            if(CanConnectFromDir(dirId) && pipeOther.CanConnectFromDir(dirIdOpp))
            {
                return true;
            }
        }

        return false;
    }


    #region editor

    public override void OnEditorInstanciateDir(BtmEditorCursor _cursor)
    {
        int nMove = _cursor.MoveHistoryCount;
        int dirx = 0, diry = 0;
      
        int thisdir = 0;
        int oppdir = 0;

        // History entry 0 is used as the latest move and entry 1 as the one before. This pipe
        // becomes straight along the latest move. The pipe behind it opens toward this pipe and
        // back toward the cell before it, which makes an elbow when the cursor turned.
        if (nMove > 1)
        {

            _cursor.GetMoveHistory(0, out dirx, out diry);
            thisdir = BtmBlockPipe.DirIdFromDirxDiry(dirx, diry);

            _cursor.GetMoveHistory(1, out dirx, out diry);
            oppdir = OppositeDirId(BtmBlockPipe.DirIdFromDirxDiry(dirx, diry));

            int thisOppDir = OppositeDirId(thisdir);
            _initMask(1 << thisdir | 1 << thisOppDir);

            BtmBlockPipe neiPipe = m_level.GetActorAt(m_layer, GlobalLiID + Neighbour[thisOppDir, 1], GlobalCoID + Neighbour[thisOppDir, 0]) as BtmBlockPipe;
            if (neiPipe != null)
            {
                neiPipe._initMask(1 << thisdir | 1 << oppdir);
            }
        }
        else if (nMove > 0)
        {
            // With a single move, this pipe and the one behind it both become straight along that
            // move.
            _cursor.GetMoveHistory(0, out dirx, out diry);
            
            thisdir = DirIdFromDirxDiry(dirx, diry);
            oppdir = OppositeDirId(thisdir);
            _initMask(1 << thisdir | 1 << oppdir);

            BtmBlockPipe neiPipe = m_level.GetActorAt(m_layer, GlobalLiID + Neighbour[oppdir, 1], GlobalCoID + Neighbour[oppdir, 0]) as BtmBlockPipe;
            if (neiPipe != null)
            {
                neiPipe._initMask(1 << thisdir | 1 << oppdir);
            }
        }
    }

    public override void OnEditiorDestroyed()
    {
        base.OnEditiorDestroyed();
        // Only linking pipes clean up bridges. For each open side facing a border void, it
        // collects the pipes on void cells in that direction, stopping at the first cell without a
        // pipe or the first pipe off the void.
        if (LinkOtherScreen)
        {
            List<BtmBlockPipe> listDestroyed = new List<BtmBlockPipe>();
            bool bCanRemoveDestroyed = false;

            int toLy, toCox;

            for (int i = 0; i < 4; i++)
            {
                if (CanConnectFromDir(i))
                {
                    // Reset for every open side, so a bridge kept on one side does not protect the
                    // others.
                    bCanRemoveDestroyed = true;

                    int ToCOx = Neighbour[i, 0];
                    int ToLIy = Neighbour[i, 1];

                    toLy = ToLIy + GlobalLiID;
                    toCox = ToCOx + GlobalCoID;


                    if (BtmGridUtil.IsBorderVoidAt(m_level, toLy, toCox))
                    {
                        BtmBlockPipe toPipe;
                        do
                        {
                            toPipe = m_level.GetActorAt(m_layer, toLy, toCox) as BtmBlockPipe;
                            if (toPipe != null)
                            {
                                if (BtmGridUtil.IsBorderVoidAt(m_level, toLy, toCox))
                                {
                                    listDestroyed.Add(toPipe);
                                }
                                else
                                {
                                    // If the far end is another linking pipe that opens back, the
                                    // bridge still serves it and is kept.
                                    if (toPipe.LinkOtherScreen && toPipe.CanConnectFromDir(OppositeDirId(i)))
                                    {
                                        bCanRemoveDestroyed = false;
                                    }
                                    toPipe = null;
                                }
                            }
                            toLy += ToLIy;
                            toCox += ToCOx;
                        }
                        while (toPipe != null);
                    }

                    // Otherwise each collected bridge pipe is replaced by ground at its position;
                    // the list is then cleared for the next side.
                    if (bCanRemoveDestroyed && listDestroyed.Count > 0)
                    {
                        foreach (BtmBlockPipe destroyed in listDestroyed)
                        {
                            float pointToChangex = destroyed.x;
                            float pointToChangey = destroyed.y;

                            destroyed.DestroyEditor();

                            BtmFactory.CreateActor(GroundID, pointToChangex, pointToChangey, m_level, m_layer);
                        }
                    }

                    listDestroyed.Clear();
                }
            }

            
   
        }
    }

    #endregion

    protected void _initMask(int value)
    {
        // Sets the whole mask at once, with no per-bit change check, then refreshes visuals.
        m_availableLinksMask = value;
        _onDirMaskChanged();
    }

    protected void _recomputeLinkFromEntrance()
    {
        // The entrances are copied to locals, so both recomputes run on the pair held on entry
        // even if the first call changes this pipe's entrances.
        BtmBlockPipeEntrance e1 = m_entrance1;
        BtmBlockPipeEntrance e2 = m_entrance2;
        if (e1 != null)
        {
            e1._computeLinkMask(false);
        }
        if (e2 != null)
        {
            e2._computeLinkMask(false);
        }
    }

    public virtual void SetEntrances(BtmBlockPipeEntrance _e1, BtmBlockPipeEntrance _e2)
    {
        m_entrance1 = _e1;
        m_entrance2 = _e2;

        // The light is on only when both ends are set.
        if (_e1 != null && _e2 != null)
        {
            LightSprite.Play("on");
        }
        else
        {
            LightSprite.Play("off");
        }
    }

    public BtmBlockPipeEntrance GetEntranceInScreen(BtmLevelScreen _screen)
    {
        // The first entrance wins if both lie in the screen; the result is null when neither does.
        if (_isEntranceInScreen(m_entrance1, _screen)) return m_entrance1;
        if (_isEntranceInScreen(m_entrance2, _screen)) return m_entrance2;

        return null;
    }

    bool _isEntranceInScreen(BtmBlockPipeEntrance _entrance, BtmLevelScreen _screen)
    {
        if(_entrance != null && _entrance.getScreen() == _screen)
        {
            return true;
        }

        return false;
    }
}
