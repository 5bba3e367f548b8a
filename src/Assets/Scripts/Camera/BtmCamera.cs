/*
 * Drives an orthographic main camera that frames the level and a HUD camera, plus a full-screen
 * fade sprite and a vignette sprite whose colour serves as the ambient tint. Init must run before
 * the first Update, because Update reaches the level through m_main. Camera moves go through
 * _center or CenterOnScreen. Each either snaps through _setMainPosition or starts a timed screen
 * transition, which Update advances every frame through m_updateDelegate; when the state returns
 * to Idle, the level's current screen is switched. Size and viewport are derived from the level's
 * playable size and the live-tweak properties, and fades are colour tweens that carry one pending
 * callback. Through IArchivable, the position and transition state are saved each frame and
 * restored, with the screen switch deferred to Unpause.
 */
using System.Collections;
using System;
using UnityEngine;

public class BtmCamera : MonoBehaviour , IInputBlocker, IArchivable
{
    //---------------------------------------------------------------------
    public Camera m_MainCamera = null;
    public Camera m_HudCamera = null;
    public tk2dSprite m_Vignettage;
    public GameObject m_FadeSprite;
    public DockBar m_PrefabDockBar = null;

    public BtmEditorMiniMap m_editorMinimap = null;

    protected bool m_bFadeIn = true;

    /// <summary>
    /// Idle has no per-frame work. ScreenTransition is advanced each frame by
    /// _updateScreenTransition. CenterFade only waits for the fade callbacks chained from
    /// _centerFade.
    /// </summary>
    protected enum CameraState
    {
        CS_Idle,
        CS_ScreenTransition,
        CS_CenterFade,
    };

    protected delegate void UpdateStateDelegate();

    /// <summary>
    /// Live-tweak trigger: writing any value starts a one-second fade. The getter returns false, so
    /// the toggle never reads as set.
    /// </summary>
    [BtmEditorLiveTweakDataAttribute("TestCameraFadeOut")]
    public bool TestCameraFadeOut
    {
        get { return false; }
        set
        {
            FadeOut(1f);
        }
    }

    [BtmEditorLiveTweakDataAttribute("TestCameraFadeIn")]
    public bool TestCameraFadeIn
    {
        get { return false; }
        set
        {
            FadeIn(1f);
        }
    }

    /// <summary>
    /// Remaps the eased position factor during screen transitions. When it is null, the eased
    /// factor is used unchanged.
    /// </summary>
    [UnityEngine.SerializeField]
    [HideInInspector]
    protected AnimationCurve m_animCurve = null;

    [BtmEditorLiveTweakDataAttribute("MoveAccel")]
    public AnimationCurve MoveAcceleration
    {
        get { return m_animCurve; }
        set
        {
            m_animCurve = value;
        }
    }

    [HideInInspector]
    [SerializeField]
    protected float m_viewportPercHeight = 1;

    /// <summary>
    /// Set by the viewport properties and consumed once in Update, so several tweaks in one frame
    /// cost a single _adjustViewport.
    /// </summary>
    protected bool m_bApplyChangePercHeight = false;

    [BtmEditorLiveTweakDataAttribute("ViewportPercHeight")]
    public float ViewportPercHeight
    {
        get { return m_viewportPercHeight; }
        set
        {
            m_viewportPercHeight = value;
            // Kept within 0.1 and the current maximum. For example, 1.2 with a maximum of 0.9
            // becomes 0.9.
            m_viewportPercHeight = Mathf.Clamp(m_viewportPercHeight, 0.1f, m_maxViewportPercHeight);
            m_bApplyChangePercHeight = true;
        }
    }

    [HideInInspector]
    [SerializeField]
    protected float m_maxViewportPercHeight = 0.9f;

    [BtmEditorLiveTweakDataAttribute("MaxViewportPercHeight")]
    public float MaxViewportPercHeight
    {
        get { return m_maxViewportPercHeight; }
        set
        {
            m_maxViewportPercHeight = value;
            m_maxViewportPercHeight = Mathf.Clamp(m_maxViewportPercHeight, 0.1f, 1);
            // Going back through the property re-clamps the current height under the new maximum
            // and flags the viewport for recompute.
            ViewportPercHeight = m_viewportPercHeight;
        }
    }

    [HideInInspector]
    [SerializeField]
    protected float m_maxViewportPercWidth = 0.95f;

    /// <summary>
    /// Derived by _adjustViewport from the height and the aspects. It is not serialized.
    /// </summary>
    protected float m_viewportPercWidth = 1;

    [HideInInspector]
    [SerializeField]
    protected float m_bordersOffset = 0.0f;

    [BtmEditorLiveTweakDataAttribute("MaxViewportPercWidth")]
    public float MaxViewportPercWidth
    {
        get { return m_maxViewportPercWidth; }
        set
        {
            m_maxViewportPercWidth = value;
            m_maxViewportPercWidth = Mathf.Clamp(m_maxViewportPercWidth, 0.1f, 1);
            m_bApplyChangePercHeight = true;
        }
    }

    [BtmEditorLiveTweakDataAttribute("BorderOffset")]
    public float BorderOffset
    {
        get { return m_bordersOffset; }
        set
        {
            m_bordersOffset = value;
            // Without a loaded level, the offset is only stored and takes effect at the next
            // AdjustSize.
            if(m_main != null && m_main.Level != null)
            {
                AdjustSize(m_main.Hud, m_main.Level.PlayableScreenW, m_main.Level.PlayableScreenH);
            }
        }
    }

    [HideInInspector]
    [SerializeField]
    protected Vector2 m_camOffset = Vector2.zero;

    [BtmEditorLiveTweakDataAttribute("CamOffset")]
    public Vector2 CamOffset
    {
        get { return m_camOffset; }
        set
        {
            if (m_camOffset != value)
            {
                m_camOffset = value;
                // m_mainPosition is zeroed first so that _setMainPosition sees a change and writes
                // the transform again with the new offset applied.
                Vector3 camPos = m_mainPosition;
                m_mainPosition = Vector3.zero;
                _setMainPosition(camPos);
            }
        }
    }

    //---------------------------------------------------------------------
    protected Vector3 m_helperPosFrom = Vector3.zero;
    protected Vector3 m_helperPosTo = Vector3.zero;
    protected Color m_helperAmbiantFrom = Color.white;
    protected Color m_helperAmbiantTo = Color.white;
    /// <summary>
    /// Width-to-height ratio used to turn the main camera's half height into a half width for
    /// centering and viewport sizing. It is taken from the camera in Init.
    /// </summary>
    protected float m_mainAspect = 1;

    /// <summary>
    /// Per-frame work for the current state. Only _onEnterState assigns it.
    /// </summary>
    protected UpdateStateDelegate m_updateDelegate = null;
    protected CameraState m_state = CameraState.CS_Idle;

    /// <summary>
    /// Countdown for a transition. m_helperTimeStart keeps the total, so the ratio of the two runs
    /// from 1 down to 0.
    /// </summary>
    protected float m_helperTimeLeft = 0;
    protected float m_helperTimeStart = 0;

    //---------------------------------------------------------------------
    protected float m_marginLeftRight = 0;
    protected float m_marginUpDown = 0;

    /// <summary>
    /// Fractions applied to the view's half extents in _centerOnItemWithGlobalBounds before they
    /// are clamped against the level bounds.
    /// </summary>
    protected float m_marginLeftRightPerc = 0;
    protected float m_marginUpDownPerc = 0;

    public Camera InGameCamera
    {
        get { return m_MainCamera; }
    } 

    public Camera HudGameCamera
    {
        get { return m_HudCamera; }
    }
    
    //---------------------------------------------------------------------
    protected Transform m_mainTransform = null;
    /// <summary>
    /// Logical camera position without m_camOffset. m_mainPositionOffseted is the value actually
    /// written to the transform.
    /// </summary>
    protected Vector3 m_mainPosition;
    protected Vector3 m_mainPositionOffseted;

    protected Transform m_hudTransform = null;

    /// <summary>
    /// Half height, in world units, at which the playable area fits. _adjustSize sets it, and
    /// Zoomed and CenterOnItem use it as the unzoomed reference.
    /// </summary>
    protected float m_initialHalfOrthoSize = 0;

    protected BtmMain m_main = null;

    //---------------------------------------------------------------------
    public Color AmbiantColor
    {
        // The vignette sprite's colour doubles as the ambient colour that transitions blend
        // between screens.
        get { return m_Vignettage.color; }
        set { m_Vignettage.color = value;  }
    }

    //---------------------------------------------------------------------
    public void Awake()
    {
        // The fade sprite starts hidden. FadeIn activates it and _onFadeOutDone hides it again.
        m_FadeSprite.gameObject.SetActive(false);
    }

    //---------------------------------------------------------------------
    public void Update()
    {
        // The state update runs first, so a position moved by a transition this frame is included
        // in the bounds computed below.
        _updateDependingState();
        _updateDebug();

        if(m_bApplyChangePercHeight)
        {
            m_bApplyChangePercHeight = false;
            _adjustViewport();
        }

        // Bounds are refreshed every frame, not only when _setMainPosition moves the camera. This
        // way, changes to the viewport rect, the orthographic size or tween-driven movement such
        // as a shake are seen by Contains.
        _recomputeBounds();
        _checkResize();
    }

    private void _checkResize()
    {
        if (m_main.Level != null)
        {
            // Compares the camera against the pixel size recorded in Start. Any mismatch re-fits
            // the orthographic size to the level.
            if (pixelWidth != m_MainCamera.pixelWidth || pixelHeight != m_MainCamera.pixelHeight)
            {
                AdjustSize(m_main.Hud, m_main.Level.PlayableScreenW, m_main.Level.PlayableScreenH);
            }
        }
    }

    private float pixelWidth, pixelHeight;
    private void Start()
    {
        pixelWidth = m_MainCamera.pixelWidth;
        pixelHeight = m_MainCamera.pixelHeight;
    }

    public void Init( BtmMain _btmMain )
    {
        m_mainTransform = m_MainCamera.transform;
        // Caching the real position matters because _setMainPosition only writes the transform
        // when the new position differs from m_mainPosition.
        m_mainPosition = m_mainTransform.position;

        m_hudTransform = m_HudCamera.transform;
        Vector3 pos = m_hudTransform.position;
        // Only x and y of the HUD camera are set to fixed values; its z is kept.
        pos.x = -17f;
        pos.y = -11f;
        m_hudTransform.position = pos;

        m_main = _btmMain;

        m_mainAspect = m_MainCamera.aspect;
        
        _recomputeBounds();
    }

    //---------------------------------------------------------------------
    protected iTween m_fadeTween = null;
    protected OnFadeDone m_fadeDone = null;

    public delegate void OnFadeDone();

    public void FadeIn(float _time = 1, OnFadeDone _fadeCallback = null)
    {
        FadeIn( _time, _fadeCallback, Color.black );
    }

    public void FadeIn(float _time, OnFadeDone _fadeCallback, Color _color )
    {
        _clearFade();

        m_FadeSprite.gameObject.SetActive(true);

        m_fadeDone = _fadeCallback;

        // Starts the sprite from ColorExt.a(_color, 0) and tweens its alpha up to _color.a. The
        // sprite stays active afterwards, so the view remains covered until a FadeOut.
        m_FadeSprite.renderer.material.color = ColorExt.a( _color, 0 );

        iTween.ColorTo(m_FadeSprite, new Hashtable() 
        {
                        { "a", _color.a }, 
                        { "time", _time }, 
                        { "oncompletetarget", gameObject }, 
                        { "oncomplete", "_onFadeInDone" } 
        } );
        // Kept so that a later fade can cancel this one in _clearFade.
        m_fadeTween = iTween.LastTweenLaunched;
    }

    //---------------------------------------------------------------------
    public void FadeOut(float _time = 1, OnFadeDone _fadeCallback = null)
    {
        FadeOut( _time, _fadeCallback, Color.black );
    }
    
    //---------------------------------------------------------------------
    public void FadeOut(float _time, OnFadeDone _fadeCallback, Color _color )
    {
        _clearFade();

        m_fadeDone = _fadeCallback;

        // Starts fully at _color and tweens alpha down to 0. _onFadeOutDone then deactivates the
        // sprite.
        m_FadeSprite.renderer.material.color = _color;

        iTween.ColorTo(m_FadeSprite, new Hashtable() 
                                            { 
                                                { "a", 0 }, 
                                                { "time", _time }, 
                                                { "oncompletetarget", gameObject } ,   
                                                { "oncomplete", "_onFadeOutDone" } 
                                            } );
        m_fadeTween = iTween.LastTweenLaunched;
    }

    //---------------------------------------------------------------------
    private void _clearFade()
    {
        // If a fade is still running when another starts, its callback fires early, before its
        // tween is destroyed, so the caller waiting on it is not left waiting. With no running
        // tween, nothing happens.
        if (m_fadeTween != null)
        {
            if (m_fadeDone != null)
            {
                m_fadeDone();
                m_fadeDone = null;
            }

            Destroy(m_fadeTween);
            m_fadeTween = null;
        }
    }

    //---------------------------------------------------------------------
    private void _onFadeInDone()
    {
        _onFadeDone();
    }

    //---------------------------------------------------------------------
    private void _onFadeOutDone()
    {
        _onFadeDone();

        // The sprite is hidden only after the callback has run.
        m_FadeSprite.gameObject.SetActive( false );
    }

    //---------------------------------------------------------------------
    private void _onFadeDone()
    {
        // Both fields are cleared before the callback runs. A callback that starts a new fade, as
        // _onCenterFadeInDone does, then finds no running tween in _clearFade, and its own new
        // callback and tween stay stored.
        OnFadeDone fadeDone = m_fadeDone;
        m_fadeDone = null;
        m_fadeTween = null;

        if (fadeDone != null)
        {
            fadeDone();
        }
    }

    //---------------------------------------------------------------------
    public bool Idle()
    {
        // Any non-Idle state, including CenterFade, counts as busy.
        return m_state == CameraState.CS_Idle;
    }

    //---------------------------------------------------------------------
    public float HudWidth
    {
        get
        {
            // Full HUD width in world units. For example, orthographic size 10 and aspect 1.5 give
            // 30.
            return 2.0f * m_HudCamera.orthographicSize * m_HudCamera.aspect;
        }
    }

    //---------------------------------------------------------------------
    public float HudHeight
    {
        get
        {
            return 2.0f * m_HudCamera.orthographicSize;
        }
    }

    //---------------------------------------------------------------------
    public float GetHudDepth(int _depthId)
    {
        // Depth just beyond the near plane, where each id adds 0.0001. For example, id 5 gives
        // near + 0.1005, so larger ids sit farther from the HUD camera.
        return m_HudCamera.nearClipPlane + 0.1f + _depthId * 0.0001f;
    }

    //---------------------------------------------------------------------
    public void AddChildHud(Transform _tr)
    {
        // Parenting makes the element move with the HUD camera.
        _tr.parent = m_hudTransform;
    }

    //---------------------------------------------------------------------
    public void _centerCamera(float _x, float _y)
    {
        // Snaps immediately, with no transition, no screen change and no ambient change.
        _setMainPosition(_x, _y );
    }

    //---------------------------------------------------------------------
    public void GetMinMaxVisibleCell(out int _minLi, out int _minCo, out int _maxLi, out int _maxCo)
    {
        // The visible world rect comes from the corners (0,0) and (1,1) of the main camera's
        // viewport rect.
        Vector3 min = m_MainCamera.ScreenToWorldPoint(m_MainCamera.ViewportToScreenPoint(Vector3.zero));
        Vector3 max = m_MainCamera.ScreenToWorldPoint(m_MainCamera.ViewportToScreenPoint(Vector3.one));

        BtmGridUtil.GetCellID(min.x, min.y, out _minLi, out _minCo );
        BtmGridUtil.GetCellID(max.x, max.y, out _maxLi, out _maxCo );
        // Only the lower indices are clamped to 0. The maximum indices may lie past the grid.
        if (_minLi < 0)
        {
            _minLi = 0;
        }
        if (_minCo < 0)
        {
            _minCo = 0;
        }
    }

    //---------------------------------------------------------------------
    public Vector3 ScreenToWorldPoint(Vector3 _screenPoint)
    {
        return m_MainCamera.ScreenToWorldPoint( _screenPoint );
    }

    //---------------------------------------------------------------------
    public bool MainCameraContains( float _screenx, float _screeny )
    {
        // pixelRect is the camera's viewport in screen pixels, so points in the margins left by
        // _adjustViewport return false. Edges are inclusive.
        Rect rect = m_MainCamera.pixelRect;
        if (rect.xMin <= _screenx && _screenx <= rect.xMax && rect.yMin <= _screeny && _screeny <= rect.yMax)
        {
            return true;
        }
        return false;
    }

    Vector3 worldMin;
    Vector3 worldMax;
    //This method is called every frame to update the above bounds
    private void _recomputeBounds()
    {
        worldMin = m_MainCamera.ScreenToWorldPoint(m_MainCamera.ViewportToScreenPoint(Vector3.zero));
        worldMax = m_MainCamera.ScreenToWorldPoint(m_MainCamera.ViewportToScreenPoint(Vector3.one));
    }

    public bool Contains(float _x, float _y)
    {
        // The inequalities are strict, so a point exactly on the edge counts as outside. The test
        // uses the bounds from the last _recomputeBounds.
        if (worldMin.x < _x && worldMin.y < _y && worldMax.x > _x && worldMax.y > _y)
        {
            return true;
        }
        return false;
    }

    //---------------------------------------------------------------------
    public void AdjustSize(BtmHud _hud, int _screenW, int _screenH)
    {
        _adjustSize(_hud, _screenW, _screenH);
    }

    //---------------------------------------------------------------------
    protected void _adjustSize(BtmHud _hud, int _screenW, int _screenH)
    {
        bool bTopDown = false;
        // Forces orthographic projection, since everything below works through orthographicSize.
        if (!m_MainCamera.isOrthoGraphic)
        {
            m_MainCamera.orthographic = true;
        }

        float screenWidth = (float)_screenW * 1.0f;
        float screenHeight = (float)_screenH * 1.0f;

        // The border offset is subtracted from both dimensions. For example, 32x18 with offset 2
        // becomes 30x16.
        screenWidth -= m_bordersOffset * 1.0f;
        screenHeight -= m_bordersOffset * 1.0f;

        // By default the view fits the height, so the half size is half of the remaining height.
        m_initialHalfOrthoSize = screenHeight * 0.5f;

        if (bTopDown)
        {
            m_MainCamera.orthographicSize = m_initialHalfOrthoSize;
            float aspect = screenWidth / screenHeight;
            m_MainCamera.aspect = aspect;
            m_mainAspect = aspect;

            m_marginLeftRight = 0;
            m_marginUpDown = 0;

            m_marginLeftRightPerc = 1f;
            m_marginUpDownPerc = 1f;
            ViewportPercHeight = m_viewportPercHeight;
        }
        else
        {
            float aspectRatios = (float)m_MainCamera.pixelWidth / (float)m_MainCamera.pixelHeight;

            float aspect = screenWidth / screenHeight;
            // When the playable area is wider than the camera's pixel aspect, the view fits the
            // width instead. For example, 32x18 on an 800x600 camera has aspect 1.78 > 1.33, so
            // the half size becomes 32 / 1.33 * 0.5 = 12 instead of 9.
            if (aspect > aspectRatios)
            {
                m_initialHalfOrthoSize = screenWidth / aspectRatios * 0.5f;
            }

            m_MainCamera.orthographicSize = m_initialHalfOrthoSize;
        }
        _onAdjustSizeDone();
    }

    //---------------------------------------------------------------------
    protected void _onAdjustSizeDone()
    {
        {
            Vector3 pos = m_Vignettage.transform.localPosition;
            // Places the vignette 0.5 past the near plane, in front of the level content.
            pos.z = m_MainCamera.nearClipPlane + 0.5f;
            m_Vignettage.transform.localPosition = pos;

            // Vignette scale follows the orthographic size with a 1% margin. x is the half height
            // times the aspect, and y is twice the half height.
            float size = m_MainCamera.orthographicSize * 1.01f;
            Vector3 scale = m_Vignettage.scale;
            scale.x = size * m_MainCamera.aspect;
            scale.y = size * 2;
            m_Vignettage.scale = scale;
        }
    }

    //---------------------------------------------------------------------
    protected void _adjustViewport()
    {
        if (m_HudCamera == null)
        {
            return;
        }

        // Starts from the full normalized viewport, then sets the height fraction.
        Rect rect = Rect.MinMaxRect(0, 0, 1, 1);
        rect.height = m_viewportPercHeight;

        float viewportAspect = (1.0f * Screen.width) / (1.0f * Screen.height );
        float widthPerBorder = viewportAspect;
        float percHeight = m_viewportPercHeight;
        // Width fraction that keeps the main aspect on this screen. For example, height 0.9 with
        // main aspect 1.5 on a 16:9 screen gives 0.9 * 1.5 / 1.78 ≈ 0.76.
        float percWidth = percHeight * m_mainAspect / widthPerBorder;
        
        m_viewportPercWidth = percWidth;
        rect.width = m_viewportPercWidth;

        // If the width exceeds its maximum, the width is pinned to the maximum and the height
        // shrinks to keep the ratio. For example, aspect 2 on a 4:3 screen with height 0.9 gives
        // width 1.35, so the width becomes 0.95 and the height 0.95 / 1.5 ≈ 0.63. The reduced
        // height is written back to m_viewportPercHeight, so later calls start from it.
        if (m_viewportPercWidth > m_maxViewportPercWidth)
        {
            float ratio = m_viewportPercWidth / m_viewportPercHeight;
            m_viewportPercWidth = m_maxViewportPercWidth;
            m_viewportPercHeight = m_viewportPercWidth / ratio;
            rect.height = m_viewportPercHeight;
            rect.width = m_viewportPercWidth;
        }

        float offsetHeight = m_maxViewportPercHeight - rect.height;

        // The rect is centred horizontally, and half of the unused height below the maximum is
        // left above it. In the example above, offset 0.9 - 0.63 = 0.27 gives y = 1 - 0.63 - 0.135
        // ≈ 0.23.
        rect.x = (1-rect.width) * 0.5f;
        rect.y = 1 - rect.height - offsetHeight * 0.5f;

        m_MainCamera.rect = rect;
    }

    //---------------------------------------------------------------------
    protected void _displayScreenInfo()
    {
        float sceenAspect = (1.0f * Screen.width) / (1.0f * Screen.height);
        Debug.Log("Screen aspect " + sceenAspect);
        Debug.Log("Screen w: " + Screen.width + " h: " + Screen.height + " aspect: " + sceenAspect);
        Debug.Log("Hud w: " + m_HudCamera.pixelWidth + " h: " + m_HudCamera.pixelHeight + " aspect: " + m_HudCamera.aspect );
    }

    /// <summary>
    /// When false, CenterOnItemWithScreenTickness ignores every request. Direct calls to
    /// CenterOnItem or CenterOnScreen are not affected.
    /// </summary>
    bool bCenteringAllowed = true;

    public bool CenteringAllowed
    {
        set
        {
            bCenteringAllowed = value;
        }
        get
        {
            return bCenteringAllowed;
        }
    }

    public enum eFollowType
    {
        None = 0,
        Screen_HalfScreen,
        CenterOnScreen,  
        GlobalBounds,
        GlobalBoundsOrNulScreens,
    };

    //---------------------------------------------------------------------
    public void CenterOnItemWithScreenTickness( eFollowType _type, BtmLevel _level, float _itemx, float _itemy, float _speed )
    {
        if (!bCenteringAllowed)
            return;

        // None leaves the camera where it is. Every other type computes a target and hands it to
        // _center with the given speed.
        switch(_type)
        {
            case eFollowType.None:
                break;
            case eFollowType.CenterOnScreen:
                _centerOnScreen(_level, _itemx, _itemy, _speed);
                break;
            case eFollowType.Screen_HalfScreen:
                _halfScreenMove(_level, _itemx, _itemy, _speed);
                break;
            case eFollowType.GlobalBounds:
                _centerOnItemWithGlobalBounds(_level, _itemx, _itemy, _speed, false);
                break;
            case eFollowType.GlobalBoundsOrNulScreens:
                _centerOnItemWithGlobalBounds(_level, _itemx, _itemy, _speed, true );
                break;
        }
    }

    //---------------------------------------------------------------------
    protected void _centerOnItemWithGlobalBounds( BtmLevel _level, float _itemx, float _itemy, float _speed, bool _bCollideNulScreens )
    {
        float centerx = _itemx;
        float centery = _itemy;

        float ortho = m_MainCamera.orthographicSize;
        float orthow = m_mainAspect * ortho;

        // The view's half extents are scaled by the margin fractions before they are compared with
        // the level bounds.
        ortho *= m_marginUpDownPerc;
        orthow *= m_marginLeftRightPerc;

        float refx = _itemx;
        float refy = _itemy;

        Vector2 min = _level.BoundMin;
        Vector2 max = _level.BoundMax;

        //collide with empty screens
        float refminx = refx - orthow;
        float refminy = refy - ortho;
        float refmaxx = refx + orthow;
        float refmaxy = refy + ortho;
        
        if (_bCollideNulScreens)
        {
            // The level may narrow min and max according to empty screens around the view rect
            // built from the item position.
            _level.UpdateBoundsByCollidingEmptyScreens(ref min, ref max, refminx, refminy, refmaxx, refmaxy );
        }

        //collide with limits
        if (refminx < min.x)
        {
            centerx += min.x - refminx;
        }
        else if (refmaxx > max.x)
        {
            centerx -= refmaxx - max.x;
        }

        if (refminy < min.y)
        {
            centery += min.y - refminy;
        }
        else if (refmaxy > max.y)
        {
            centery -= refmaxy - max.y;
        }

        // Second pass re-checks only the min side, so when the view is wider than the bounds the
        // min edge wins. For example, with bounds 0..10, half width 8 and the item at 9, the first
        // pass gives 2, then the left edge at -6 moves the centre to 8.
        refminx = centerx - orthow;
        refminy = centery - ortho;

        if (refminx < min.x)
        {
            centerx += min.x - refminx;
        }

        if (refminy < min.y)
        {
            centery += min.y - refminy;
        }

        _center( centerx, centery, _speed );
    }

    //---------------------------------------------------------------------
    protected void _centerOnScreen(BtmLevel _level, float _itemx, float _itemy, float _speed)
    {
    }

    //---------------------------------------------------------------------
    protected void _halfScreenMove(BtmLevel _level, float _itemx, float _itemy, float _speed)
    {
        BtmLevelScreen currentScreen = _level.GetScreenAtSafe( _itemx, _itemy );

        BtmLevelScreen nextScreen_r = null;
        BtmLevelScreen nextScreen_l = null;
        BtmLevelScreen nextScreen_u = null;
        BtmLevelScreen nextScreen_d = null;

        // The item is probed one world unit away from itself on each axis to detect that it is
        // near a screen border.
        int borderOffset = 1;
        float borderOffsetFloat = (float)(borderOffset) / 1.0f;

        // Right is probed before left, and up before down. The opposite side is only probed when
        // the first probe is still inside. A probe outside the screen fetches the neighbour in
        // that direction, which may be null.
        if (!currentScreen.Contains(_itemx + borderOffsetFloat, _itemy ))
        {
            nextScreen_r = _level.GetNeighbourScreen(currentScreen, 1, 0);
        }
        else if (!currentScreen.Contains(_itemx - borderOffsetFloat, _itemy))
        {
            nextScreen_l = _level.GetNeighbourScreen(currentScreen, -1, 0);
        }

        if (!currentScreen.Contains(_itemx, _itemy + borderOffsetFloat ))
        {
            nextScreen_u = _level.GetNeighbourScreen(currentScreen, 0, 1);
        }
        else if (!currentScreen.Contains(_itemx, _itemy - borderOffsetFloat))
        {
            nextScreen_d = _level.GetNeighbourScreen(currentScreen, 0, -1);
        }

        // With no neighbour found, both axes are clamped to the current screen. An axis that does
        // have a neighbour is left unclamped, so the camera can follow the item across that border
        // while the other axis stays clamped.
        if (nextScreen_r == null && nextScreen_l == null &&
            nextScreen_u == null && nextScreen_d ==null)
        {
            CenterOnItem(currentScreen, _itemx, _itemy, true, true, _speed);
        }
        else
        {
            bool belowWidthMax = nextScreen_r != null || nextScreen_l != null;
            bool belowHeightMax = nextScreen_u != null || nextScreen_d != null;
            CenterOnItem(currentScreen, _itemx, _itemy, !belowWidthMax, !belowHeightMax, _speed);
        }
    }

    //---------------------------------------------------------------------
    public void CenterOnItem(BtmLevelScreen _screen, float _itemx, float _itemy, bool _bCollideWithScreenBordersLeftRight, bool _bCollideWithScreenBordersUpDown, float _speed)
    {
        float centerx = _itemx;
        float centery = _itemy;

        if (_bCollideWithScreenBordersLeftRight || _bCollideWithScreenBordersUpDown)
        {
            float ortho = m_MainCamera.orthographicSize;
            float orthow = m_mainAspect * ortho;

            // Screen extents are taken from the unzoomed half size, so a screen is treated as
            // exactly one unzoomed view around its centre.
            float ortho_min = m_initialHalfOrthoSize;
            float orthow_min = m_mainAspect * ortho_min;

            BtmLevelScreen screen = _screen;
            float refx = _itemx;
            float refy = _itemy;

            float screenCenterX, screenCenterY;
            screen.GetCenterPos(out screenCenterX, out screenCenterY);

            // refmin is the view's min edge minus the screen's min edge, and refmax is the
            // screen's max edge minus the view's max edge; a negative value is an overshoot. For
            // example, with the screen centred at 0, unzoomed half 9 and aspect 16/9, the screen's
            // half width is 16. A zoomed half of 4.5 gives a view half width of 8. An item at -12
            // gives refminx -4, so centerx becomes -8 and the view spans -16..0.
            float refminx = refx - orthow - (screenCenterX - orthow_min);
            float refminy = refy - ortho - (screenCenterY - ortho_min);
            float refmaxx = screenCenterX + orthow_min - (refx + orthow);
            float refmaxy = screenCenterY + ortho_min - (refy + ortho);

            if (_bCollideWithScreenBordersLeftRight)
            {
                // Only one side is corrected per axis, min first. A view larger than the screen
                // therefore ends flush with the screen's min edge.
                if (refminx < 0)
                {
                    centerx -= refminx;
                }
                else if (refmaxx < 0)
                {
                    centerx += refmaxx;
                }
            }

            if( _bCollideWithScreenBordersUpDown)
            { 
                if (refminy < 0)
                {
                    centery -= refminy;
                }
                else if (refmaxy < 0)
                {
                    centery += refmaxy;
                }
            }
        }

        _center( centerx, centery, _speed );
    }

    //---------------------------------------------------------------------
    protected void _center( float _x, float _y, float _speed )
    {
        // _speed is seconds per world unit. For example, distance 20 at speed 0.05 gives a
        // 1-second transition. Zero or negative speed snaps.
        if (_speed > 0)
        {
            // m_helperPosTo holds the start and m_helperPosFrom the target.
            // _updateScreenTransition blends between them with a factor that falls from 1 to 0.
            m_helperPosTo = m_mainPosition;
            m_helperPosFrom = m_helperPosTo;
            m_helperPosFrom.x = _x;
            m_helperPosFrom.y = _y;

            float distance = Vector3.Distance(m_helperPosFrom, m_helperPosTo);
            float time = distance * _speed;
            m_helperTimeStart = time;
            m_helperTimeLeft = time;

            BtmLevelScreen nextScreen = m_main.Level.GetScreenAtSafe(_x, _y);

            // With no screen at the target, the ambient endpoints from the previous transition are
            // kept.
            if (nextScreen != null)
            {
                m_helperAmbiantFrom = AmbiantColor;
                m_helperAmbiantTo = nextScreen.AmbiantColor;
            }

            // Only real movement raises onScreenChanging, plays the move sound and enters the
            // transition. A target equal to the current position just snaps to it.
            if (m_helperPosFrom != m_helperPosTo)
            {
                if (BtmLevel.onScreenChanging != null)
                {
                    BtmLevel.onScreenChanging(BtmMain.Instance.Level.CurrentScreen, nextScreen);
                }

                _playMoveFeedback();
                _gotoState(CameraState.CS_ScreenTransition);
            }
            else
            {
                _centerCamera(m_helperPosTo.x, m_helperPosTo.y);
            }
        }
        else
        {
            _centerCamera(_x, _y);
        }
    }

    //---------------------------------------------------------------------
    protected void _playMoveFeedback()
    {
        FeedbackOneshot sfx = null;
        // The move sound is picked from the level's ground skin. Any other skin gets the generic
        // sound.
        switch (BtmMain.Instance.Level.GroundSkin)
        {
            case BtmBlockPalette.PaletteSlot.VoidMecanic: sfx = FeedbackBank.gui.guiCameraMoveMecanic; break;
            case BtmBlockPalette.PaletteSlot.VoidWater: sfx = FeedbackBank.gui.guiCameraMoveWater; break;
            case BtmBlockPalette.PaletteSlot.VoidSlime: sfx = FeedbackBank.gui.guiCameraMoveSlime; break;
            default: sfx = FeedbackBank.gui.guiCameraMoveGeneric; break;
        }

        if (sfx != null)
            Manager.feedback.play(sfx);
    }

    //---------------------------------------------------------------------
    public void CenterOnScreen(BtmLevelScreen _nextScreen, float _time)
    {
        // Same transition as _center, but with an explicit duration, starting from the transform
        // position and without sound. Zero or negative time snaps, sets the ambient colour and
        // switches the level's screen immediately.
        if (_time > 0)
        {
            float centerx, centery;
            _nextScreen.GetCenterPos(out centerx, out centery);

            m_helperPosTo = m_MainCamera.transform.position;
            m_helperPosFrom = m_helperPosTo;
            m_helperPosFrom.x = centerx;
            m_helperPosFrom.y = centery;
            m_helperTimeStart = _time;
            m_helperTimeLeft = _time;
            m_helperAmbiantFrom = AmbiantColor;
            m_helperAmbiantTo = _nextScreen.AmbiantColor;

            if (BtmLevel.onScreenChanging != null)
            {
                BtmLevel.onScreenChanging(BtmMain.Instance.Level.CurrentScreen, _nextScreen);
            }

            _gotoState(CameraState.CS_ScreenTransition);
        }
        else
        {
            float centerx, centery;
            _nextScreen.GetCenterPos(out centerx, out centery);
            _centerCamera(centerx, centery);
            AmbiantColor = _nextScreen.AmbiantColor;
            m_main.Level.ChangeScreen(_nextScreen, true);
        }
    }

    //---------------------------------------------------------------------
    public void RefreshAmbiantColor(BtmLevelScreen _screen)
    {
        AmbiantColor = _screen.AmbiantColor;
    }

    //---------------------------------------------------------------------
    protected void _gotoState(CameraState _state)
    {
        // The old state is left before the new one is entered, and m_state is assigned last, so
        // _onLeaveState still sees the old state. Re-entering the current state does nothing, so a
        // running transition simply continues toward the helper values just set by the caller.
        if (_state != m_state)
        {
            _onLeaveState(m_state);
            _onEnterState(_state);

            m_state = _state;
        }
    }

    //---------------------------------------------------------------------
    protected void _onEnterState(CameraState _state)
    {
        switch (_state)
        {
            case CameraState.CS_ScreenTransition:
                // Only the transition has per-frame work. Idle and CenterFade clear the delegate.
                m_updateDelegate = _updateScreenTransition;
                break;
            default:
                m_updateDelegate = null;
                break;
        }
    }

    //---------------------------------------------------------------------
    protected void _onLeaveState(CameraState _state)
    {
        switch (_state)
        {
            case CameraState.CS_ScreenTransition:
                {
                    // Leaving a transition, either on arrival or when a centre fade interrupts it,
                    // switches the level to the screen at the transition target.
                    if( m_main.Level != null )
                    {
                        BtmLevelScreen currentScreen = m_main.Level.GetScreenAtSafe(m_helperPosFrom.x, m_helperPosFrom.y);
                        m_main.Level.ChangeScreen( currentScreen, false );
                    }
                }
                break;
            default:
                break;
        }
    }

    //---------------------------------------------------------------------
    public bool Zoomed()
    {
        // Exact float comparison. Any orthographic size other than the one set by _adjustSize
        // counts as zoomed.
        return !(m_MainCamera.orthographicSize == m_initialHalfOrthoSize);
    }

    //---------------------------------------------------------------------
    protected void _updateDebug()
    {

    }

    //---------------------------------------------------------------------
    protected void _updateFollow()
    {
        // Only while idle and zoomed in, the view is pinned inside the current screen around the
        // player, without a transition.
        if (m_main.Level != null && m_state == CameraState.CS_Idle && m_MainCamera.orthographicSize < m_initialHalfOrthoSize)
        {
            CenterOnItem(m_main.Level.CurrentScreen, m_main.Level.Player.x, m_main.Level.Player.y, true, true, 0);
        }
    }

    //---------------------------------------------------------------------
    protected void _updateDependingState()
    {
        if (m_updateDelegate != null)
        {
            m_updateDelegate();
        }
    }

    //---------------------------------------------------------------------
    protected void _updateScreenTransition()
    {
        m_helperTimeLeft -= Time.deltaTime;

        // Clamping at 0 makes the last frame land exactly on the target.
        if (m_helperTimeLeft < 0)
        {
            m_helperTimeLeft = 0;
        }

        // perc falls from 1 to 0, and the sine eases it. Halfway through the time, perc 0.5
        // becomes sin(π/4) ≈ 0.71, so the camera has covered only about 29% of the way: movement
        // starts slowly and speeds up. The curve remaps only the position; the ambient colour uses
        // the sine value directly.
        float perc = m_helperTimeLeft / m_helperTimeStart;
        perc = Mathf.Sin(perc * 0.5f * Mathf.PI);
        float time = m_animCurve != null ? m_animCurve.Evaluate(perc) : perc;

        _setMainPosition(Vector3.Lerp(m_helperPosFrom, m_helperPosTo, time));
        AmbiantColor = Color.Lerp(m_helperAmbiantTo, m_helperAmbiantFrom, perc);

        if (m_helperTimeLeft <= 0)
        {
            // At the end the ambient colour is set exactly. Entering Idle runs _onLeaveState,
            // which switches the level's screen.
            AmbiantColor = m_helperAmbiantTo;
            _gotoState(CameraState.CS_Idle);
        }
    }

    //---------------------------------------------------------------------
    protected void _setMainPosition( float _x, float _y )
    {
        _setMainPosition(_x, _y, m_mainPosition.z);
    }

    //---------------------------------------------------------------------
    protected void _setMainPosition( Vector3 _position )
    {
        _setMainPosition(_position.x, _position.y, _position.z);
    }

    //---------------------------------------------------------------------
    protected void _setMainPosition( float _x, float _y, float _z )
    {
        // An unchanged position returns early, so the transform and bounds are only touched on
        // real movement.
        if (m_mainPosition.x != _x || m_mainPosition.y != _y || m_mainPosition.z != _z)
        {
            m_mainPosition.x = _x;
            m_mainPosition.y = _y;
            m_mainPosition.z = _z;

            m_mainPositionOffseted = m_mainPosition;
            // The offset is added only to the transform, never to m_mainPosition.
            m_mainPositionOffseted.x += m_camOffset.x * 1f;
            m_mainPositionOffseted.y += m_camOffset.y * 1f;
            m_mainTransform.position = m_mainPositionOffseted;

            _recomputeBounds();
        }
    }

    //---------------------------------------------------------------------
    public bool IsScreenPointOverlap( float _screenx, float _screeny, Transform _tr, float _width, float _height )
    {
        // Position of the element relative to the HUD camera, in world units.
        Vector3 camPos = _tr.position - m_hudTransform.position;

        float halfH = m_HudCamera.orthographicSize;
        float halfW = m_HudCamera.orthographicSize * m_HudCamera.aspect;

        float percx = _screenx / m_HudCamera.pixelWidth;
        float percy = _screeny / m_HudCamera.pixelHeight;

        // Pixel coordinates are mapped to HUD world units. For example, 600 on an 800-pixel-wide
        // camera with half width 15 gives 0.75, which maps to 7.5. Mathf.Lerp clamps its factor,
        // so pixels outside the camera map to its edge.
        _screenx = Mathf.Lerp( -halfW, halfW, percx );
        _screeny = Mathf.Lerp( -halfH, halfH, percy );

        float camx = camPos.x - _screenx;
        camx *= camx;

        float camy = camPos.y - _screeny;
        camy *= camy;
        // Squared per-axis test for a box of _width by _height centred on _tr. For example, width
        // 4 means the horizontal distance must be under 2.
        if (camx < _width * _width * 0.25f && camy < _height * _height * 0.25f)
        {
            return true;
        }
        return false;
    }

    //---------------------------------------------------------------------
    public void CenterCameraOnScreenContaining(float _x, float _y)
    {
        BtmLevelScreen currentScreen = m_main.Level.GetScreenAtSafe(_x, _y);
        BtmLevelScreen camScreen = m_main.Level.CurrentScreen;

        // If either screen is unknown, the camera cuts to the player's screen through a fade
        // instead of moving.
        if (currentScreen == null || camScreen == null)
        {
            _centerFade();
            return;
        }

        if (currentScreen == camScreen)
        {
            return;
        }

        int offsetx = Mathf.Abs( currentScreen.ID.x - camScreen.ID.x );
        int offsety = Mathf.Abs( currentScreen.ID.y - camScreen.ID.y );
        // Slides only to a direct neighbour. An ID difference of (1,0) or (0,1) passes; a diagonal
        // (1,1) or a jump such as (2,0) falls back to the fade.
        if( ( offsetx == 1 || offsety == 1 ) && offsetx * offsety == 0 )
        {
            float centerx, centery;
            currentScreen.GetCenterPos( out centerx, out centery );

            // Targets the neighbour's centre, clamped to the level bounds and empty screens, at
            // the gameplay table's transition speed.
            CenterOnItemWithScreenTickness( BtmCamera.eFollowType.GlobalBoundsOrNulScreens, m_main.Level, centerx, centery, BtmMain.Instance.GameplayTable.CameraScreenSpeedTransition );
        }
        else
        {
            _centerFade();
        }
    }

    //---------------------------------------------------------------------
    protected void _centerFade()
    {
        // The CenterFade state blocks input for the whole cut. If a transition was running,
        // leaving it switches the level's screen first.
        _gotoState(CameraState.CS_CenterFade);
        FadeIn( 0.1f, _onCenterFadeInDone );
    }

    //---------------------------------------------------------------------
    protected void _onCenterFadeInDone()
    {
        // While the view is covered, the camera snaps to the player's screen with zero time, then
        // reveals again.
        BtmLevelScreen screen = m_main.Level.GetScreenAtSafe( m_main.MainPlayer.x, m_main.MainPlayer.y );
        if (screen != null)
        {
            CenterOnScreen(screen, 0 );
        }

        FadeOut( 0.1f, _onCenterFadeOutDone );
    }

    //---------------------------------------------------------------------
    protected void _onCenterFadeOutDone()
    {
        _gotoState(CameraState.CS_Idle);
    }

    //---------------------------------------------------------------------
    iTween shakeTween = null;
    Vector3 shakeStartPosition;
    public void Shake( CameraEffectOneshot _profile, float _sourcex, float _sourcey )
    {
        // Shakes from sources outside the visible world bounds are ignored.
        if ( !Contains( _sourcex, _sourcey ) )
        {
            return;
        }
        // A Unity component converts to false when it is null or destroyed. A restart puts the
        // camera back at the recorded pre-shake position, so overlapping shakes do not accumulate
        // offset.
        if ( shakeTween ) 
        {
            Destroy( shakeTween );
            shakeTween = null;
            m_MainCamera.transform.position = shakeStartPosition;
        } else {
            shakeStartPosition = m_MainCamera.transform.position;
        }
        iTween.ShakePosition( m_MainCamera.gameObject, new Hashtable() { { "amount", _profile.shakeValue }, { "time", _profile.timeShake } } );
        shakeTween = iTween.LastTweenLaunched; 
    }

    //---------------------------------------------------------------------
    public void ReturnToPsychobot()
    {
        // Recentres on the main player's screen before touching the level's button and input
        // blockers.
        BtmMain.Instance.MainCamera.CenterCameraOnScreenContaining(m_main.MainPlayer.x, m_main.MainPlayer.y);
        if (m_main.Level != null)
        {
            m_main.Level.HideCenterCamButton();
            m_main.Level.ClearInputBlocker();
            // Replaces any input blockers with this camera, which blocks input while its state is
            // not Idle.
            m_main.Level.DeclareInputBlocker(this);
        }
    }

    public bool IsBlockingInput()
    {
        return m_state != CameraState.CS_Idle;
    }

    #region IArchivable
    private class FrameArchive
    {
        internal Vector3 position;
        internal CameraState m_state;

        internal float m_helperTimeLeft;
        internal float m_helperTimeStart;
        internal Vector3 m_helperPosFrom;
        internal Vector3 m_helperPosTo;
        internal Color m_helperAmbiantFrom;
        internal Color m_helperAmbiantTo;

        internal BtmLevelScreen curScreen;

        /// <summary>
        /// 12 bytes (Vector3) + 4 (enum) + 8 (two floats) + 24 (two Vector3) + 32 (two Color) = 80
        /// bytes, plus one reference for curScreen.
        /// </summary>
        public static int sizeOf { get { return 80 + IntPtr.Size; } }
    }

    BtmLevelScreen screenToLoad;

    public bool useArchive { get { return true; } }
    public Type archiveType { get { return typeof(FrameArchive); } }
    public int sizeOf { get { return FrameArchive.sizeOf; } }
    public object Save()
    {
        // Stores the logical position without m_camOffset, together with the full transition state
        // and the level's current screen.
        return new FrameArchive()
        {
            position = m_mainPosition,
            m_state = m_state,
            m_helperTimeLeft = m_helperTimeLeft,
            m_helperTimeStart = m_helperTimeStart,
            m_helperPosFrom = m_helperPosFrom,
            m_helperPosTo = m_helperPosTo,
            m_helperAmbiantFrom = m_helperAmbiantFrom,
            m_helperAmbiantTo = m_helperAmbiantTo,
            curScreen = m_main.Level.CurrentScreen
        };
    }

    public void PreLoad()
    {

    }
    public void Load(object _frame)
    {
        FrameArchive archive = (FrameArchive)_frame;
        // _setMainPosition applies the current offset and refreshes the bounds.
        _setMainPosition(archive.position);
        // The state is set directly and only _onEnterState runs. Restoring therefore never
        // triggers _onLeaveState's screen switch, yet the delegate comes back, so an archived
        // transition resumes.
        m_state = archive.m_state;
        _onEnterState(m_state);

        m_helperTimeLeft = archive.m_helperTimeLeft;
        m_helperTimeStart = archive.m_helperTimeStart;
        m_helperPosFrom = archive.m_helperPosFrom;
        m_helperPosTo = archive.m_helperPosTo;
        m_helperAmbiantFrom = archive.m_helperAmbiantFrom;
        m_helperAmbiantTo = archive.m_helperAmbiantTo;
        // Switching the level's screen is deferred to Unpause.
        screenToLoad = archive.curScreen;

        if (m_state == CameraState.CS_Idle)
        {
            // An idle restore that shows the player while a return is requested clears the
            // blockers and hides the button.
            if (m_main.Level != null && m_main.Level.RequestReturnToPsychobotIcon() && Contains(m_main.MainPlayer.x, m_main.MainPlayer.y))
            {
                m_main.Level.ClearInputBlocker();
                m_main.Level.HideCenterCamButton();
            }
        }
    }

    public void Pause()
    {
        // Disabling the component stops Update, so transitions and resize checks halt.
        enabled = false;
    }

    public void Unpause()
    {
        if (screenToLoad != null)
        {
            BtmLevelScreen curScreen = m_main.Level.CurrentScreen;
            if (screenToLoad != curScreen)
            {
                if (BtmLevel.onScreenChanging != null)
                {
                    BtmLevel.onScreenChanging(curScreen, screenToLoad);
                }
                // Only an idle restore switches the screen here. A restored transition switches it
                // when the transition ends.
                if (m_state == CameraState.CS_Idle)
                {
                    m_main.Level.ChangeScreen(screenToLoad, false);
                }
            }
            screenToLoad = null;
        }

        enabled = true;
    }
    #endregion
}
