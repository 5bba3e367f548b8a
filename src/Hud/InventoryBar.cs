/*
 * Draws a HUD bar as three generated quads (a middle strip plus left and right end caps) using
 * Graphics.DrawMesh every frame, and moves device sprites to the bar's two ends. The bar slides
 * between HideOffset and ShowOffset through a four-state visibility machine that Update advances.
 * A blink state driven by animation curves tints the bar, fades the device lights and can shake it
 * sideways. LateUpdate draws an empty-slot sprite for each dock slot, a pulsing halo around the
 * highlighted slot's actor, and a mark at the selected actor's slot. Size and colour setters
 * rebuild the meshes, and Full swaps the materials; Awake caches the transform and property block
 * that later calls rely on.
 */
using UnityEngine;

public class InventoryBar : MonoBehaviour
{

    /// <summary>
    /// Deactivated in Start and drawn by hand once per dock slot in LateUpdate, so it never renders
    /// as its own object.
    /// </summary>
    public tk2dSprite EmptySlot;

    /// <summary>
    /// Drawn around the highlighted slot's actor, the front one 0.1 lower in z and the back one
    /// 0.01 higher (see OffsetFront and OffsetBack).
    /// </summary>
    public CircleTrailItem SelectionFront;
    public CircleTrailItem SelectionBack;
    /// <summary>
    /// Deactivated in Start and redrawn each LateUpdate at the selected actor's slot.
    /// </summary>
    public tk2dSprite SelectionMark;

    /// <summary>
    /// Non-full materials; the Full variants are used only when Full is set and BorderMaterialFull
    /// is assigned.
    /// </summary>
    public Material BorderMaterial;
    public Material BorderMaterialFull;

    public Material MiddleMaterial;
    public Material MiddleMaterialFull;

    public Material DecoratorMaterial;

    /// <summary>
    /// When assigned, replaces BorderMaterial for the right cap in the non-full state; when left
    /// empty, both caps share BorderMaterial.
    /// </summary>
    public Material BorderMaterialRightOrNil;

    public float BorderTextureRatio;

    /// <summary>
    /// The materials actually drawn in Update, resolved from the public ones by _setMaterials.
    /// </summary>
    Material borderMaterialLeft;

    Material borderMaterialRight;

    Material middleMaterial;


    /// <summary>
    /// Repositioned every Update to the bar's ends; they are not moved by Offset.
    /// </summary>
    public tk2dSprite DeviceRight;
    public tk2dSprite DeviceLeft;

    /// <summary>
    /// Enabled only while a blink runs; hiding the bar turns them off as well.
    /// </summary>
    public tk2dSprite DeviceRightLight;
    public tk2dSprite DeviceLeftLight;

    #region BtmEditorLiveData

    /// <summary>
    /// Showing and Hidding are transitions animated by _updateVisibilityState; Visible and Hidden
    /// are resting states that snap y to a fixed offset.
    /// </summary>
    protected enum eVisibleState
    {
        Visible,
        Hidden,
        Showing,
        Hidding,
    }

    eVisibleState visibleState = eVisibleState.Hidden;

    /// <summary>
    /// While null, LateUpdate draws nothing; once set, Hud must also be set because LateUpdate uses
    /// it without a check.
    /// </summary>
    public DockBar DockBar
    {
        set;
        get;
    }
    public BtmHudAlimentaryStack Hud
    {
        set;
        get;
    }
    #region Visibility
    /// <summary>
    /// Applies the entry side effects of a state. Without _bForce, asking for the current state
    /// does nothing. Showing only activates the object and keeps tHideToShow, so a reversed slide
    /// resumes from where it stopped. Hidding has no case, so only the state is recorded and Update
    /// starts lowering the bar.
    /// </summary>
    void _goToVisibleState(eVisibleState _state, bool _bForce = false)
    {
        if (!_bForce)
        {
            if (_state == visibleState)
            {
                return;
            }
        }

        switch (_state)
        {
            case eVisibleState.Showing:
                _setVisible(true);
            break;
            case eVisibleState.Hidden:
                {
                    // Snaps to HideOffset and deactivates the GameObject, which stops Update until
                    // Showing reactivates it.
                    Vector3 pos = tr.localPosition;
                    pos.y = HideOffset;
                    tr.localPosition = pos;
                    tHideToShow = 0f;
                    _setVisible(false);
                    DeviceLeftLight.gameObject.SetActive(false);
                    DeviceRightLight.gameObject.SetActive(false);
                }
            break;
            case eVisibleState.Visible:
                {
                    Vector3 pos = tr.localPosition;
                    pos.y = ShowOffset;
                    tr.localPosition = pos;
                    tHideToShow = 1f;
                    _setVisible(true);
                }
            break;
        }

        visibleState = _state;

    }
    void _setVisible(bool _bValue)
    {
        visible = _bValue;
        gameObject.SetActive(visible);
    }
    
    /// <summary>
    /// The setter starts transitions only: true from Hidden or Hidding begins Showing, and false
    /// from Visible or Showing begins Hidding. The getter stays false during Showing and becomes
    /// true only once the slide has finished.
    /// </summary>
    public bool Visible
    {
        set
        {
            if (value)
            {
                if (visibleState == eVisibleState.Hidden || visibleState == eVisibleState.Hidding)
                {
                    _goToVisibleState(eVisibleState.Showing);
                }


            }
            else
            {
                if (visibleState == eVisibleState.Visible || visibleState == eVisibleState.Showing)
                {
                    _goToVisibleState(eVisibleState.Hidding);
                }
            }
        }
        get
        {
            return visibleState == eVisibleState.Visible;
        }
    }
    /// <summary>
    /// Skips the slide and snaps straight to the resting state, even if that state is already
    /// current.
    /// </summary>
    public void SetVisibilityForced(bool _bVisible)
    {
        _goToVisibleState(_bVisible ? eVisibleState.Visible : eVisibleState.Hidden, true);
    }

    /// <summary>
    /// Editor hook: any write shows (or, below, hides) the bar, and reads are always false.
    /// </summary>
    [BtmEditorLiveDebugViewData("DebugShow")]
    public bool DebugShow { get { return false; } set { Visible = true; } }

    [BtmEditorLiveDebugViewData("DebugHide")]
    public bool DebugHide { get { return false; } set { Visible = false; } }

    #endregion

    #region Blink
    /// <summary>
    /// None ends blinking. Full and FullShake play SupportEmptyToFullColorCurve, and FullShake also
    /// drives x with CurveShakeFull. Added pulses white lights with AddItemColorCurve.
    /// </summary>
    public enum BlinkType
    {
        None,
        Full,
        FullShake,
        Added
    }

    /// <summary>
    /// Asking for the type already running returns at once, so a running blink is never restarted.
    /// A new type leaves the old state, enters the new one and restarts blinkTime at 0.
    /// </summary>
    public void Blink(BlinkType _type)
    {
        if (_type != blinkType)
        {
            _onLeaveBlinkState(blinkType);
            // Clearing the flag makes the block below run whenever the type changed.
            bBlinking = false;
        }
        else
        {
            return;
        }
        if (!bBlinking)
        {
            _onLeaveBlinkState(blinkType);
            _onEnterBlinkState(_type);
            blinkType = _type;
            bBlinking = _type != BlinkType.None;
            blinkTime = 0f;
        }
    }
    /// <summary>
    /// Every type resets x to 0, so a shake never leaves the bar offset. Blinking types light the
    /// devices in SupportEmptyColor, while None switches them off.
    /// </summary>
    void _onEnterBlinkState(BlinkType _type)
    {
        switch (_type)
        {
            case BlinkType.FullShake:
            case BlinkType.Full:
            case BlinkType.Added:
                {
                    SupportColor = SupportEmptyColor;
                    DeviceLeftLight.gameObject.SetActive(true);
                    DeviceRightLight.gameObject.SetActive(true);

                    DeviceLeftLight.color = SupportColor;
                    DeviceRightLight.color = SupportColor;

                    var posLocal = this.transform.localPosition;
                    posLocal.x = 0;

                    this.transform.localPosition = posLocal;
                }
                break;
            case BlinkType.None:
                {
                    DeviceLeftLight.gameObject.SetActive(false);
                    DeviceRightLight.gameObject.SetActive(false);

                    var posLocal = this.transform.localPosition;
                    posLocal.x = 0;

                    this.transform.localPosition = posLocal;

                }
                break;
        }

        // A factor of 0 applies the first frame's colours at once without advancing blinkTime.
        _updateFullInventoryBlink(0f);

    }
    /// <summary>
    /// Restores the empty colour, which also rebuilds the meshes through the SupportColor setter,
    /// and hides the lights; _type is not read.
    /// </summary>
    void _onLeaveBlinkState(BlinkType _type)
    {

        SupportColor = SupportEmptyColor;
        DeviceLeftLight.gameObject.SetActive(false);
        DeviceRightLight.gameObject.SetActive(false);
    }
    /// <summary>
    /// Each case samples its curve at blinkTime, then advances blinkTime by deltaTime * speed *
    /// _dtFactor, and calls Blink(None) once blinkTime passes the curve's last key. Example: last
    /// key at 1.0 and speed 2 gives a blink of about 0.5 s.
    /// </summary>
    void _updateFullInventoryBlink(float _dtFactor = 1f)
    {
        if (bBlinking)
        {
            switch (blinkType)
            {
                case BlinkType.Full:
                    {
                        // t blends the support colour from empty to full and also sets the light
                        // alpha. Each write to SupportColor rebuilds all three meshes.
                        float t = supportEmptyToFullColorCurve.Evaluate(blinkTime);
                        SupportColor = Color.Lerp(SupportEmptyColor, SupportFullColor, t);

                        blinkTime += Time.deltaTime * SupportEmptyToFullColorCurveSpeed * _dtFactor;

                        SupportColor = Color.Lerp(SupportEmptyColor, SupportFullColor, t);
                        var color = SupportColor;
                        color.a = t;
                        DeviceLeftLight.color = color;
                        DeviceRightLight.color = color;

                        // Reading the last key requires the curve to have at least one key.
                        if (blinkTime > supportEmptyToFullColorCurve.keys[supportEmptyToFullColorCurve.length - 1].time)
                        {
                            Blink(BlinkType.None);
                        }
                    }
                    break;
                case BlinkType.FullShake:
                    {
                        float t = supportEmptyToFullColorCurve.Evaluate(blinkTime);
                        SupportColor = Color.Lerp(SupportEmptyColor, SupportFullColor, t);

                        blinkTime += Time.deltaTime * SupportEmptyToFullColorCurveSpeed * _dtFactor;

                        SupportColor = Color.Lerp(SupportEmptyColor, SupportFullColor, t);
                        var color = SupportColor;
                        color.a = t;
                        DeviceLeftLight.color = color;
                        DeviceRightLight.color = color;

                        var posLocal = this.transform.localPosition;
                        // The shake is an x offset taken from the curve; entering None puts x back
                        // at 0.
                        posLocal.x = CurveShakeFull.Evaluate(blinkTime);

                        this.transform.localPosition = posLocal;

                        if (blinkTime > supportEmptyToFullColorCurve.keys[supportEmptyToFullColorCurve.length - 1].time)
                        {
                            Blink(BlinkType.None);
                        }
                    }
                    break;

                case BlinkType.Added:
                    {


                        float t = AddItemColorCurve.Evaluate(blinkTime);

                        blinkTime += Time.deltaTime * AddItemColorCurveSpeed * _dtFactor;

                        // The lights turn white with alpha t.
                        var color = Color.white;
                        color.a = t;
                        DeviceLeftLight.color = color;
                        DeviceRightLight.color = color;

                        // The alpha passed in goes from SupportEmptyColor.a at t=0 up to 0.15 more
                        // at t=1; for example 0.6 becomes 0.75.
                        SupportColor = SupportColor.a(Mathf.Lerp(SupportEmptyColor.a, SupportEmptyColor.a + 0.15f, t));

                        if (blinkTime > AddItemColorCurve.keys[AddItemColorCurve.length - 1].time)
                        {
                            Blink(BlinkType.None);
                        }

                    }
                    break;

            }


        }
    }
    #endregion

    /// <summary>
    /// Multiplies the actor's lossyScale to size the selection halo.
    /// </summary>
    [BtmEditorLiveTweakData("SelectionHaloFactorScale")]
    public float SelectionHaloFactorScale
    {
        set
        {
            selectionHaloFactorScale = value;
        }
        get
        { return selectionHaloFactorScale; }
    }
    [SerializeField, HideInInspector]
    float selectionHaloFactorScale = 1f;

    /// <summary>
    /// Maps tHideToShow in 0..1 to a blend from HideOffset to ShowOffset. The resting states snap
    /// to the exact offsets whatever the curve's end values are.
    /// </summary>
    [BtmEditorLiveTweakData("CurveShowHide")]
    public AnimationCurve CurveShowHide { get { return curveShowHide; } set { curveShowHide = value; } }
    [HideInInspector, SerializeField]
    AnimationCurve curveShowHide;


    /// <summary>
    /// Progress per second of tHideToShow; the default of 2 makes a full slide take about 0.5 s.
    /// </summary>
    [BtmEditorLiveTweakData("SpeedShowHide")]
    public float SpeedShowHide { get { return speedShowHide; } set { speedShowHide = value; } }
    [SerializeField, HideInInspector]
    float speedShowHide = 2f;



    [BtmEditorLiveTweakData("ShowOffset")]
    public float ShowOffset { get { return showffset; } set { showffset = value; } }
    [HideInInspector, SerializeField]
    float showffset;

    /// <summary>
    /// Extra x shift added to both the drawn meshes and the device sprites, on top of Offset.x for
    /// the meshes.
    /// </summary>
    public float AdditionnalOffset;

    [BtmEditorLiveTweakData("HideOffset")]
    public float HideOffset { get { return hideOffset; } set { hideOffset = value; } }
    /// <summary>
    /// Also used by Init and by the Hidden snap.
    /// </summary>
    [SerializeField, HideInInspector]
    float hideOffset = -2f;



    /// <summary>
    /// World-space shift applied only to the drawn meshes, not to the device sprites.
    /// </summary>
    [BtmEditorLiveTweakData("UsedBorderRatio")]
    public Vector2 Offset { get { return offset; } set { offset = value; } }
    [SerializeField, HideInInspector]
    Vector2 offset = Vector2.zero;

    /// <summary>
    /// Cap width as a fraction of the drawn height; for example height 1, HeightDecoScale 1 and
    /// ratio 0.5 give caps 0.5 wide.
    /// </summary>
    [BtmEditorLiveTweakData("UsedBorderRatio")]
    public float UsedBorderRatio { get { return usedBorderRatio; } set { usedBorderRatio = value; _buildMeshes(); } }
    [HideInInspector, SerializeField]
    float usedBorderRatio = 0.5f;



    [BtmEditorLiveTweakData("CurveShakeFull")]
    public AnimationCurve CurveShakeFull { get { return curveShakeFull; } set { curveShakeFull = value; } }
    [HideInInspector, SerializeField]
    AnimationCurve curveShakeFull;

    /// <summary>
    /// Vertex colour baked into all three meshes; the setter rebuilds them even when the value is
    /// unchanged.
    /// </summary>
    [BtmEditorLiveTweakData("SupportColor")]
    public Color SupportColor { get { return supportColor; } set { supportColor = value; _buildMeshes(); } }
    [SerializeField, HideInInspector]
    Color supportColor = Color.white;

    /// <summary>
    /// Resting colour, restored whenever a blink is entered or left.
    /// </summary>
    [BtmEditorLiveTweakData("SupportEmptyColor")]
    public Color SupportEmptyColor { get { return supportEmptyColor; } set { supportEmptyColor = value; } }
    [SerializeField, HideInInspector]
    Color supportEmptyColor = Color.white;

    [BtmEditorLiveTweakData("SupportFullColor")]
    public Color SupportFullColor { get { return supportFullColor; } set { supportFullColor = value; } }
    [SerializeField, HideInInspector]
    Color supportFullColor = Color.white;

    [BtmEditorLiveTweakData("SupportEmptyToFullColorCurve")]
    public AnimationCurve SupportEmptyToFullColorCurve { get { return supportEmptyToFullColorCurve; } set { supportEmptyToFullColorCurve = value; } }
    [HideInInspector, SerializeField]
    AnimationCurve supportEmptyToFullColorCurve;

    [BtmEditorLiveTweakData("SupportEmptyToFullColorCurveSpeed")]
    public float SupportEmptyToFullColorCurveSpeed { get { return supportEmptyToFullColorCurveSpeed; } set { supportEmptyToFullColorCurveSpeed = value; } }
    [SerializeField, HideInInspector]
    float supportEmptyToFullColorCurveSpeed = 1f;


    [BtmEditorLiveTweakData("AddItemColorCurve")]
    public AnimationCurve AddItemColorCurve { get { return addItemColorCurve; } set { addItemColorCurve = value; } }
    [HideInInspector, SerializeField]
    AnimationCurve addItemColorCurve;

    [BtmEditorLiveTweakData("AddItemColorCurveSpeed")]
    public float AddItemColorCurveSpeed { get { return addItemColorCurveSpeed; } set { addItemColorCurveSpeed = value; } }
    [SerializeField, HideInInspector]
    float addItemColorCurveSpeed = 1f;
    
    /// <summary>
    /// bBlinking is false whenever blinkType is None.
    /// </summary>
    BlinkType blinkType;
    bool bBlinking;
    float blinkTime;

    /// <summary>
    /// Added to the computed end positions of the device sprites.
    /// </summary>
    [HideInInspector, SerializeField]
    Vector3 deviceRightOffset;
    [HideInInspector, SerializeField]
    Vector3 deviceLeftOffset;

    [BtmEditorLiveTweakData("DeviceRightOffset")]
    public Vector3 DeviceRightOffset { get { return deviceRightOffset; } set { deviceRightOffset = value; } }
    [BtmEditorLiveTweakData("DeviceLeftOffset")]
    public Vector3 DeviceLeftOffset { get { return deviceLeftOffset; } set { deviceLeftOffset = value; } }

    /// <summary>
    /// Length of the middle strip; the caps sit at plus and minus half of it. Negative values are
    /// clamped to 0, and the meshes are rebuilt only on a real change.
    /// </summary>
    [BtmEditorLiveTweakData("Width")]
    public float Width
    {
        get
        {
            return width;
        }
        set
        {
            if (value < 0)
            {
                value = 0;
            }

            if (width != value)
            {
                width = value;
                _buildMeshes();
            }
        }
    }

    [BtmEditorLiveTweakData("Height")]
    public float Height
    {
        get
        {
            return height;
        }
        set
        {
            if (height != value)
            {
                height = value;
                _buildMeshes();
            }
        }
    }

    [HideInInspector, SerializeField]
    float width = 1f;
    [HideInInspector, SerializeField]
    float height = 1f;

    /// <summary>
    /// Multiplies height for all three meshes, including the cap width.
    /// </summary>
    [BtmEditorLiveTweakData("HeightDecoScale")]
    public float HeightDecoScale
    {
        set
        {
            if (heightDecoScale != value)
            {
                heightDecoScale = value;
                _buildMeshes();
            }
        }
        get
        { return heightDecoScale; }
    }

    [SerializeField, HideInInspector]
    float heightDecoScale = 1f;

    /// <summary>
    /// A change swaps the materials only; the meshes are not rebuilt.
    /// </summary>
    [BtmEditorLiveTweakData("Full")]
    public bool Full
    {
        get { return bFull; }
        set { if (bFull != value) { bFull = value; _onFullChanged(); } }
    }
    [HideInInspector, SerializeField]
    bool bFull = false;

    /// <summary>
    /// Resolves the materials and rebuilds the meshes again each time the object is reactivated,
    /// for example when Showing starts.
    /// </summary>
    void OnEnable()
    {
        _setMaterials();
        _buildMeshes();

    }

    #endregion



    /// <summary>
    /// Advances only while a highlighted actor exists, and drives the sine pulse of the halo.
    /// </summary>
    float hilightTime;



    #region Unity callbacks
    /// <summary>
    /// Creates the property block and transform cache before anything uses them. Hidden is forced
    /// so its side effects apply even though visibleState already starts Hidden.
    /// </summary>
    void Awake()
    {
        propertyBlock = new MaterialPropertyBlock();
        tr = transform;
        _setMaterials();
        _buildMeshes();
        _goToVisibleState(eVisibleState.Hidden, true);
    }
    void Start()
    {
        EmptySlot.gameObject.SetActive(false);
        SelectionMark.gameObject.SetActive(false);

        gameObject.setLayerRecursively(gameObject.layer);
    }


    #endregion

    /// <summary>
    /// Places the bar at the hidden height without changing visibleState.
    /// </summary>
    public void Init()
    {
        tr.localPosition = new Vector3(0f, HideOffset, 0);
    }
    
    #region Unity update

    /// <summary>
    /// Does nothing while there is no level. Visibility and blink are advanced first so this
    /// frame's position and colour are drawn. The middle quad is centred on offsetPos. The left cap
    /// is drawn at -width/2 and extends leftward; the right cap is drawn at +width/2 and extends
    /// rightward. Example: width 4 with caps 0.5 wide covers x from -2.5 to 2.5.
    /// </summary>
    void Update()
    {
        if (BtmMain.Instance.Level == null)
        {
            return;
        }

        _updateVisibilityState();
        
        _updateFullInventoryBlink();

        Vector3 offsetPos = tr.position;
        offsetPos.x += offset.x + AdditionnalOffset;
        offsetPos.y += offset.y;


        Vector3 meshPos = offsetPos;
        int layer = gameObject.layer;
             
        Graphics.DrawMesh(meshMiddle, meshPos, tr.rotation, middleMaterial, layer);

        meshPos.x -= width * 0.5f;
        Graphics.DrawMesh(meshBorderLeft, meshPos, tr.rotation, borderMaterialLeft, layer);
        
       // Uses AdditionnalOffset but not Offset, unlike the meshes.
       DeviceLeft.transform.localPosition = DeviceLeftOffset + new Vector3(-width * 0.5f + AdditionnalOffset, 0f);

        meshPos = offsetPos;
        meshPos.x += width * 0.5f;
        Graphics.DrawMesh(meshBorderRight, meshPos, tr.rotation, borderMaterialRight, layer);

        DeviceRight.transform.localPosition = DeviceRightOffset + new Vector3(width * 0.5f + AdditionnalOffset, 0f);
    }

    Vector3 OffsetFront = new Vector3(0,0, -0.1f);
    Vector3 OffsetBack = new Vector3(0, 0, 0.01f);

    /// <summary>
    /// Range of the pulse added to the halo scale: x by plus or minus 0.05 and y by plus or minus
    /// 0.12.
    /// </summary>
    Vector3 MinHilightScaleOffset = new Vector3(-0.05f, -0.12f, 0);
    Vector3 MaxHilightScaleOffset = new Vector3(0.05f, 0.12f, 0);
    float HilighOffsetSpeed = 6f;
    Vector3 HilighOffset = Vector3.zero;
    /// <summary>
    /// Runs after all Update calls, so actor transforms are final when the halo and marks are
    /// drawn.
    /// </summary>
    void LateUpdate()
    {
        if (this.DockBar == null)
        {
            return;
        }
        for (int i = 0; i < this.DockBar.NumSlot; ++i)
        {
            EmptySlot.DrawAt(DockBar.GetBaseSlotMatrix(i, true, 0f), null, null, 8);
        }

        if (DockBar.SlotToHilight > -1)
        {

            var actor = Hud.Controller.GetInventoryActor(DockBar.SlotToHilight);
            if (actor != null)
            {
                Transform tr = actor.VisualBase.transform;
                float factor = SelectionHaloFactorScale;

                Vector3 scale = new Vector3(factor, factor, factor);
                scale = scale.mult(tr.lossyScale);

                // t swings between 0 and 1 with a period of 2π/6, about 1.05 s. At t=0 the offset
                // is (-0.05, -0.12), and at t=1 it is (0.05, 0.12).
                float t = Mathf.Sin(hilightTime * HilighOffsetSpeed) * 0.5f + 0.5f;
                HilighOffset.x = Mathf.Lerp(MinHilightScaleOffset.x, MaxHilightScaleOffset.x, t);
                HilighOffset.y = Mathf.Lerp(MinHilightScaleOffset.y, MaxHilightScaleOffset.y, t);

                hilightTime += Time.deltaTime;

                scale += HilighOffset;

                // Colour is premultiplied by an alpha between 0.5 and 1; for example white at t=0
                // gives (0.5, 0.5, 0.5, 0.5).
                Color c = SelectionBack.Sprite.color;
                c.a = Mathf.Lerp(0.5f, 1f, t);
                c.r *= c.a;
                c.g *= c.a;
                c.b *= c.a;
                // The one property block is cleared and reused each frame instead of being
                // reallocated.
                propertyBlock.Clear();
                propertyBlock.AddColor("_Color", c);

                SelectionBack.DrawAt(tr.position + OffsetBack, tr.rotation, scale, propertyBlock, 8);
                SelectionFront.DrawAt(tr.position + OffsetFront, tr.rotation, scale, propertyBlock, 8);
            }
        }

        var seleactor = Hud.Controller.SelectedActor();
        if (seleactor != null)
        {
            Transform tr = seleactor.VisualBase.transform;

            // Draws at the selected slot's matrix using the actor's local z.
            SelectionMark.DrawAt(DockBar.GetBaseSlotMatrix(Hud.Controller.SelectedActorSlot(), false, tr.localPosition.z), null, null, 8);
        }
    }


    /// <summary>
    /// Moves tHideToShow toward 1 or 0 and places y on the curve. Example: HideOffset -2,
    /// ShowOffset 0, a linear curve and t 0.5 give y -1.
    /// </summary>
    void _updateVisibilityState()
    {
        
        switch (visibleState)
        {
            case eVisibleState.Showing:

                tHideToShow = Mathf.Clamp(tHideToShow + Time.deltaTime * speedShowHide, 0f, 1f);

                {
                    Vector3 pos = tr.localPosition;
                    pos.y = (ShowOffset - HideOffset) * curveShowHide.Evaluate(tHideToShow) + HideOffset;
                    tr.localPosition = pos;
                }
                // Reaching 1 hands over to Visible, which snaps y to exactly ShowOffset.
                if (tHideToShow >= 1f)
                {
                    _goToVisibleState(eVisibleState.Visible);
                }

            break;
            case eVisibleState.Hidding:


                tHideToShow = Mathf.Clamp(tHideToShow - Time.deltaTime * speedShowHide, 0f, 1f);
                {
                    Vector3 pos = tr.localPosition;
                    pos.y = (ShowOffset - HideOffset) * curveShowHide.Evaluate(tHideToShow) + HideOffset;
                    tr.localPosition = pos;

                }

                // Reaching 0 hands over to Hidden, which deactivates the object.
                if (tHideToShow <= 0f)
                {
                    _goToVisibleState(eVisibleState.Hidden);
                }
            break;
        }
    }
    
    #endregion
    #region protected

    /// <summary>
    /// The pivots decide each quad's placement. The middle pivot (width/2, h/2) centres it. The
    /// left cap's pivot x equals its width, so its right edge sits at the origin. The right cap's
    /// pivot x of 0 puts its left edge there.
    /// </summary>
    protected void _buildMeshes()
    {
        float usedBorderRatio = UsedBorderRatio;
        _buildMesh(ref meshMiddle, supportColor, new Vector2(width * 0.5f, heightDecoScale * height * 0.5f), new Vector2(width, height * heightDecoScale), new Vector2(1f, 1f), new Vector2(1f, 1f), false);
        _buildMesh(ref meshBorderLeft, supportColor, new Vector2(height * usedBorderRatio * heightDecoScale, heightDecoScale * height * 0.5f), new Vector2(height * usedBorderRatio * heightDecoScale, height * heightDecoScale), new Vector2(1f, 1f), new Vector2(1f, 1f), false);
        _buildMesh(ref meshBorderRight, supportColor, new Vector2(0, heightDecoScale * height * 0.5f), new Vector2(height * usedBorderRatio * heightDecoScale, height * heightDecoScale), new Vector2(1f, 1f), new Vector2(1f, 1f), false);
    }
    /// <summary>
    /// Reuses the existing mesh when one exists. Vertices 0 to 3 are top-left, top-right,
    /// bottom-left and bottom-right, relative to the pivot, with y up. Example: size (4,1) and
    /// pivot (2,0.5) give (-2,0.5), (2,0.5), (-2,-0.5), (2,-0.5).
    /// </summary>
    protected void _buildMesh(ref Mesh mesh, Color _color, Vector2 _pivot, Vector2 _size, Vector2 _uvScale, Vector2 _scale, bool _bInvertUv)
    {
        bool bValid = mesh != null;
        if (!bValid)
        {
            mesh = new UnityEngine.Mesh();
            // DontSave keeps this runtime mesh from being saved with the scene.
            mesh.hideFlags = HideFlags.DontSave;
        }

        Vector3[] points = new Vector3[4];
        points[0] = new Vector3(0f - _pivot.x, 0f + _pivot.y, 0f);
        points[1] = new Vector3(_size.x - _pivot.x, 0f + _pivot.y, 0f);
        points[2] = new Vector3(0f - _pivot.x, -_size.y + _pivot.y, 0f);
        points[3] = new Vector3(_size.x - _pivot.x, -_size.y + _pivot.y, 0f);

        // Scaling is skipped at 1, which is the value every shown caller passes.
        if (_scale.x != 1f)
        {
            for (int i = 0; i < 4; ++i)
            {
                points[i].x *= _scale.x;
            }
        }
        if (_scale.y != 1f)
        {
            for (int i = 0; i < 4; ++i)
            {
                points[i].y *= _scale.y;
            }
        }

        mesh.vertices = points;
        // The shared index array forms the triangles (0,1,2) and (2,1,3).
        mesh.triangles = triangles;

        Vector2[] uv = new Vector2[4];
        uv[0] = new Vector2(0f, _uvScale.y);
        uv[1] = new Vector2(_uvScale.x, _uvScale.y);
        uv[2] = new Vector2(0f, 0f);
        uv[3] = new Vector2(_uvScale.x, 0f);
        // Swapping the left and right UVs mirrors the texture horizontally.
        if (_bInvertUv)
        {
            Vector2 tmp = uv[0];
            uv[0] = uv[1];
            uv[1] = tmp;

            tmp = uv[2];
            uv[2] = uv[3];
            uv[3] = tmp;
        }


        mesh.uv = uv;

        Vector3[] normals = new Vector3[4];
        normals[0] = new Vector3(0f, 0f, -1f);
        normals[1] = new Vector3(0f, 0f, -1f);
        normals[2] = new Vector3(0f, 0f, -1f);
        normals[3] = new Vector3(0f, 0f, -1f);
        mesh.normals = normals;
        // Fills the shared four-entry buffer, one colour per vertex.
        for (int l = 0; l < colors.Length; l++)
        {
            colors[l] = _color;
        }
        mesh.colors = colors;
        mesh.RecalculateBounds();
    }
    private void _setColor(ref Mesh _mesh, Color _color)
    {
        for (int l = 0; l < _mesh.colors.Length; l++)
        {
            colors[l] = _color;
        }
        _mesh.colors = colors;
    }

    private void _onFullChanged()
    {
        _setMaterials();
    }

    /// <summary>
    /// The full set is used only when BorderMaterialFull is assigned; MiddleMaterialFull is taken
    /// as it is. Unity's object truth test treats a destroyed BorderMaterialRightOrNil as missing.
    /// </summary>
    private void _setMaterials()
    {
        if (bFull && BorderMaterialFull != null)
        {
            borderMaterialLeft = BorderMaterialFull;
            borderMaterialRight = BorderMaterialFull;
            middleMaterial = MiddleMaterialFull;
        }
        else
        {
            borderMaterialLeft = BorderMaterial;
            borderMaterialRight = BorderMaterialRightOrNil ? BorderMaterialRightOrNil : BorderMaterial;
            middleMaterial = MiddleMaterial;
        }
    }

    #endregion



    /// <summary>
    /// Sized 4 to match the quad's vertices.
    /// </summary>
    private Color[] colors = new Color[4];

    /// <summary>
    /// Shared by all three quads.
    /// </summary>
    private static int[] triangles = new int[] { 0, 1, 2, 2, 1, 3 };

    /// <summary>
    /// 0 means fully hidden and 1 means fully shown.
    /// </summary>
    private float tHideToShow;

    private bool visible;

    private Transform tr;

    private Mesh meshMiddle;
    private Mesh meshBorderLeft;
    private Mesh meshBorderRight;

    private MaterialPropertyBlock propertyBlock;
}
