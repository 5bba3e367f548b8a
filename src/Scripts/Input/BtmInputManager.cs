/*
 * Keeps a per-frame pointer position and two button states for the game and for UICamera, whose
 * mouse interface it replaces, and decides whether the player is on mouse/touch or on a gamepad.
 * update must be driven from outside with a delta time. Each call may switch the control scheme,
 * then takes the screen position either from the real mouse or from a virtual cursor steered by
 * the gamepad, converts it to world and HUD space, and derives just-down, just-up and double-press
 * state. Switching the scheme also swaps Manager.action between the mouse and gamepad profiles,
 * which the Classic path reads for movement and buttons. Listeners are held weakly, and one
 * listener can be given exclusive access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BtmInputManager : MonoBehaviour, IMouseOrGamepad
{
    /// <summary>
    /// Only LeftClic and RightClic have slots, so any index passed to the per-button getters must
    /// be 0 or 1.
    /// </summary>
    private const int inputCount = 2;
    /// <summary>
    /// This is the number of seconds allowed between presses for them to chain into a combo.
    /// </summary>
    private const float m_maxDelayBetweenTouchCombo = 0.5f;
    /// <summary>
    /// The cell-centering step is normalised to this rate: scaling by Time.deltaTime * 60 makes the
    /// per-frame step equal classicCenterOnCellSmooth at 60 fps.
    /// </summary>
    private const float targetFramerate = 60f;

    public BtmInputProfile defaultMouseProfile = null;
    public BtmInputProfile defaultGamepadProfile = null;

    private readonly bool[] m_bInputDownLast = new bool[inputCount];
    private readonly bool[] m_bInputDown = new bool[inputCount];
    private readonly bool[] m_bInputJustDown = new bool[inputCount];
    private readonly bool[] m_bInputJustUp = new bool[inputCount];
    private Vector3 m_inputPosition = new Vector3();
    /// <summary>
    /// The previous world position is kept so the delta properties return the movement since the
    /// last position update.
    /// </summary>
    private Vector3 m_inputWorldPositionLast = new Vector3();
    private Vector3 m_inputWorldPosition = new Vector3();
    private Vector3 m_inputHudPosition = new Vector3();
    /// <summary>
    /// The press count of the previous update is compared with the current count to catch the exact
    /// update in which the second press lands.
    /// </summary>
    private int m_touchComboLast = 0;
    private int m_touchCombo = 0;
    /// <summary>
    /// Seconds since the last press; it is reset on each press, or when it exceeds the combo
    /// window.
    /// </summary>
    private float m_delayTouch = 0f;

    #region listeners
    // weak: a listener that the game drops is collected, its finalizer removes it
    private List<WeakReference> m_listeners = new List<WeakReference>(10);
    /// <summary>
    /// When this is set, CanListen admits only this listener.
    /// </summary>
    private BtmInputListener m_maxPrioListener = null;
    #endregion


    #region IMouseOrGamepad

    /// <summary>
    /// These members let UICamera read this class as if it were the mouse, whichever scheme is
    /// active.
    /// </summary>
    bool IMouseOrGamepad.GetMouseButton(int _index)
    {
        return isInputDown(_index);
    }

    bool IMouseOrGamepad.GetMouseButtonUp(int _index)
    {
        return isInputJustUp(_index);
    }

    bool IMouseOrGamepad.GetMouseButtonDown(int _index)
    {
        return isInputJustDown(_index);
    }

    Vector2 IMouseOrGamepad.mousePosition
    {
        get { return m_inputPosition; }
    }
    #endregion

    #region KEEP

    protected void Awake()
    {
        init();
    }

    protected void OnEnable()
    {
        init();
    }
    #endregion


    /// <summary>
    /// Awake and OnEnable both run this, which re-registers the instance as Manager.input and as
    /// UICamera's mouse, and reinitialises both profiles.
    /// </summary>
    private void init()
    {
        Manager.input = this;
        UICamera.mouseInterface = this;
        loadProfile();
    }


    #region profiles

    public BtmInputProfile mouseProfile { get; private set; }

    public BtmInputProfile gamepadProfile { get; private set; }

    /// <summary>
    /// Both default profiles must be assigned in the inspector. The active action profile is picked
    /// from the current controlScheme, and any value other than Touch or Classic throws.
    /// </summary>
    private void loadProfile()
    {
        defaultMouseProfile.init(false);
        defaultGamepadProfile.init(true);

        mouseProfile = defaultMouseProfile;
        gamepadProfile = defaultGamepadProfile;

        switch (controlScheme) {
        case ControlScheme.Touch:
            Manager.action = mouseProfile;
            break;
        case ControlScheme.Classic:
            Manager.action = gamepadProfile;
            break;
        default:
            throw new ArgumentOutOfRangeException();
        }
    }
    #endregion


    #region 

    private BtmCamera MainCamera
    {
        get { return BtmMain.Instance.MainCamera; }
    }
  
    public bool InputDown
    {
        get { return m_bInputDown[(int)IndexType.LeftClic]; }
    }
  
    public bool InputJustDown
    {
        get { return m_bInputJustDown[(int)IndexType.LeftClic]; }
    }
  
    public bool InputJustUp
    {
        get { return m_bInputJustUp[(int)IndexType.LeftClic]; }
    }
  
    public bool InputUp
    {
        get { return !m_bInputDown[(int)IndexType.LeftClic]; }
    }
  
    /// <summary>
    /// True only in the update where the combo count steps from 1 to 2, which means a second press
    /// within 0.5 s of the first.
    /// </summary>
    public bool InputJustDoubleDown
    {
        get { return m_touchCombo == 2 && m_touchComboLast == 1; }
    }
  
    public bool isInputDown(int _index)
    {
        return m_bInputDown[_index];
    }
  
    public bool isInputJustDown(int _index)
    {
        return m_bInputJustDown[_index];
    }
  
    public bool isInputJustUp(int _index)
    {
        return m_bInputJustUp[_index];
    }
  
    public Vector3 InputWorldPosition
    {
        get { return m_inputWorldPosition;}
    }
  
    public float InputWorldPositionX
    {
        get { return m_inputWorldPosition.x; }
    }
  
    public float InputWorldPositionY
    {
        get { return m_inputWorldPosition.y; }
    }
  
    public float InputHudPositionX
    {
        get { return m_inputHudPosition.x; }
    }
  
    public float InputHudPositionY
    {
        get { return m_inputHudPosition.y; }
    }
  
    public float InputWorldPositionDeltaX
    {
        get { return m_inputWorldPosition.x - m_inputWorldPositionLast.x; }
    }
  
    public float InputWorldPositionDeltaY
    {
        get { return m_inputWorldPosition.y - m_inputWorldPositionLast.y; }
    }
  
    public Vector3 InputScreenPosition
    {
        get { return m_inputPosition; }
    }
  
    public float InputScreenPositionX
    {
        get { return m_inputPosition.x; }
    }
  
    public float InputScreenPositionY
    {
        get { return m_inputPosition.y; }
    }
  
    public void Add(BtmInputListener _listener)
    {
        lock (m_listeners) m_listeners.Add(new WeakReference(_listener));
    }
  
    public void Remove(BtmInputListener _listener)
    {
        // Entries whose target has been collected are also dropped, so the list does not keep dead
        // references.
        lock (m_listeners) m_listeners.RemoveAll(_ref => !_ref.IsAlive || _ref.Target == _listener);
    }
  
    /// <summary>
    /// Passing null to OnlyListener lifts the restriction and lets every listener through again.
    /// </summary>
    public bool CanListen(BtmInputListener _listener)
    {
        if (m_maxPrioListener != null) {
            return _listener == m_maxPrioListener;
        }
        return true;
    }
  
    public void OnlyListener(BtmInputListener _listener)
    {
        m_maxPrioListener = _listener;
    }

    #endregion


    /// <summary>
    /// Reads true for a standing pause, or for a pause requested for the current frame only.
    /// </summary>
    public bool paused
    {
        get { return _paused || _pausedThisFrame; }
        set { _paused = value; }
    }

    private bool _paused;

    public bool pausedThisFrame
    {
        // Setting false is ignored. A true value records the current frame, and update clears the
        // flag once a later frame starts.
        set {
            if (value) {
                _pausedThisFrame = true;
                _forcePausedFrame = Time.frameCount;
            }
        }
    }

    private bool _pausedThisFrame;
    private int _forcePausedFrame;

    /// <summary>
    /// Must be called once per frame from outside, and the order matters. The scheme is settled
    /// first so the position and buttons are read from the right device. The last-frame states are
    /// saved before the new ones are read so the edge flags compare two consecutive updates.
    /// </summary>
    public void update(float _deltaTime)
    {
        if (_forcePausedFrame < Time.frameCount) {
            _pausedThisFrame = false;
        }

        updateControlScheme();

        Vector3 screenPosition;
        switch (controlScheme) {
        case ControlScheme.Touch:
            screenPosition = clampToScreenBounds(Input.mousePosition);
            break;
        case ControlScheme.Classic:
            screenPosition = getClassicInputPosition();
            break;
        default:
            throw new ArgumentOutOfRangeException();
        }

        updateInputPosition(screenPosition);

        for (int i = 0; i < inputCount; i++) {
            m_bInputDownLast[i] = m_bInputDown[i];
        }
        m_touchComboLast = m_touchCombo;

        switch (controlScheme) {
        case ControlScheme.Touch:
            m_bInputDown[(int)IndexType.LeftClic] = Input.GetMouseButton(0);
            m_bInputDown[(int)IndexType.RightClic] = Input.GetMouseButton(1);
            break;
        case ControlScheme.Classic:
            // In Classic, the two buttons come from the gamepad profile's interact and reject
            // mappings, because Manager.action was set to that profile when the scheme switched.
            m_bInputDown[(int)IndexType.LeftClic] = Manager.action.interact.isPressed;
            m_bInputDown[(int)IndexType.RightClic] = Manager.action.reject.isPressed;
            break;
        default:
            throw new ArgumentOutOfRangeException();
        }

        for (int i = 0; i < inputCount; i++) {
            m_bInputJustDown[i] = m_bInputDown[i] && !m_bInputDownLast[i];
            m_bInputJustUp[i] = !m_bInputDown[i] && m_bInputDownLast[i];
        }

        // A press made while the delay is 0.3 s increments the count, for example from 1 to 2.
        // With no press, once the delay passes 0.5 s both the delay and the count reset to 0, so a
        // later press starts a fresh chain at 1.
        if (InputJustDown) {
            if (m_delayTouch < m_maxDelayBetweenTouchCombo) {
                m_touchCombo++;
            }
            m_delayTouch = 0f;
        } else {
            if (m_delayTouch > m_maxDelayBetweenTouchCombo) {
                m_delayTouch = 0f;
                m_touchCombo = 0;
            }
        }

        m_delayTouch += _deltaTime;
    }

    private void updateInputPosition(Vector3 _screenPosition)
    {
        // The old position is saved before it is overwritten so that InputWorldPositionDeltaX/Y
        // reflect this update's movement.
        m_inputWorldPositionLast = m_inputWorldPosition;
        m_inputPosition = _screenPosition;

        m_inputWorldPosition = MainCamera.m_MainCamera.ScreenToWorldPoint(m_inputPosition);
        // The HUD position is made relative to the HUD camera by subtracting the camera's world
        // position.
        m_inputHudPosition = MainCamera.m_HudCamera.ScreenToWorldPoint(m_inputPosition) - MainCamera.m_HudCamera.transform.position;
    }

    #region classic

    public bool isInMenu
    {
        get { return Manager.mainMenu || Manager.ingameMenu || Manager.levelEnd; }
    }

    /// <summary>
    /// Only a change has any effect. Leaving the pause arms classicWaitForAxisRelease, so a stick
    /// still held from the pause does not move the cursor.
    /// </summary>
    public bool classicPaused
    {
        get { return _classicPaused; }
        set {
            if (_classicPaused == value) {
                return;
            }
            _classicPaused = value;
            if (!_classicPaused) {
                classicWaitForAxisRelease = true;
            }
        }
    }

    private bool _classicPaused;

    /// <summary>
    /// classicSpeed is measured in screen heights per second at full deflection.
    /// </summary>
    [SerializeField]
    public float classicSpeed = 10f;
    [SerializeField]
    public float classicCenterOnCellDelay = 0.1f;
    [SerializeField]
    public float classicCenterOnCellSmooth = 0.1f;

    private float classicCenterOnCellTimer;
    private bool classicWaitForAxisRelease;

    /// <summary>
    /// Builds the gamepad cursor position. It stays frozen while paused, or until the stick is
    /// released after a pause, and otherwise moves with the stick. In menus or with no level it is
    /// clamped to the screen. Otherwise it is clamped to the level screen's playable area, then
    /// eased toward the centre of its grid cell once the stick has been idle for
    /// classicCenterOnCellDelay seconds.
    /// </summary>
    private Vector3 getClassicInputPosition()
    {
        if (classicPaused) {
            return m_inputPosition;
        }
        if (classicWaitForAxisRelease) {
            if (Manager.action.isMove) {
                return m_inputPosition;
            }
            classicWaitForAxisRelease = false;
        }

        Vector2 thumb = Manager.action.moveRaw;
        // Stick values that approx treats as zero at a 0.01 tolerance count as no movement and
        // leave the position unchanged.
        bool dontIgnore = !thumb.approx(Vector2.zero, 0.01f);
        // For example, full right deflection (1, 0) with classicSpeed 10, a delta of 1/60 s and a
        // 1080-pixel-high screen moves the cursor 180 pixels this frame.
        Vector3 screenPosition = dontIgnore
            ? m_inputPosition + (Vector3)(thumb * classicSpeed * Time.deltaTime * Screen.height)
            : m_inputPosition;

        if (isInMenu || BtmMain.Instance.Level == null) {
            classicCenterOnCellTimer = 0f;
            return clampToScreenBounds(screenPosition);
        }

        BtmLevelScreen screen = BtmMain.Instance.Level.CurrentScreen;

        Vector2 playableMin, playableMax;
        screen.getPlayableBounds(out playableMin, out playableMax);

        Vector2 worldPos = screenToWorld(screenPosition);
        // The 0.01 inset keeps the point strictly inside the playable bounds rather than on their
        // edge.
        worldPos.x = Mathf.Max(worldPos.x, playableMin.x + 0.01f);
        worldPos.x = Mathf.Min(worldPos.x, playableMax.x - 0.01f);
        worldPos.y = Mathf.Max(worldPos.y, playableMin.y + 0.01f);
        worldPos.y = Mathf.Min(worldPos.y, playableMax.y - 0.01f);

        screenPosition = worldToScreen(worldPos);

        // While the stick moves, snapping is held off and its timer restarts.
        if (dontIgnore) {
            classicCenterOnCellTimer = 0f;
            return screenPosition;
        }

        classicCenterOnCellTimer += Time.deltaTime;
        if (classicCenterOnCellTimer < classicCenterOnCellDelay) {
            return screenPosition;
        }

        BtmCellID cellID = BtmGridUtil.GetCellID(worldPos.x, worldPos.y);
        Vector2 targetWorldPos = BtmGridUtil.SnapToGrid(cellID);
        Vector2 moveToTarget = targetWorldPos;
        // Each frame the point moves a fixed fraction of the remaining distance. With smoothing
        // 0.1 at 60 fps, a point 1 unit from the cell centre is 0.9 away after one frame and about
        // 0.81 after two.
        worldPos += (moveToTarget - worldPos) * classicCenterOnCellSmooth * Time.deltaTime * targetFramerate;
        return worldToScreen(worldPos);
    }

    /// <summary>
    /// Places the cursor directly on a cell's centre without clamping. Because it goes through
    /// updateInputPosition, the delta properties report the jump.
    /// </summary>
    public void teleportClassicInput(BtmCellID _cell)
    {
        if (controlScheme != ControlScheme.Classic) {
            UnityEngine.Debug.LogWarning("controlScheme must be Classic");
            return;
        }
        Vector2 targetWorldPos = BtmGridUtil.SnapToGrid(_cell);
        updateInputPosition(worldToScreen(targetWorldPos));
    }

    private Vector3 worldToScreen(Vector2 _worldPos)
    {
        return MainCamera.m_MainCamera.WorldToScreenPoint(_worldPos);
    }

    private Vector3 screenToWorld(Vector2 _screenPos)
    {
        return MainCamera.m_MainCamera.ScreenToWorldPoint(_screenPos);
    }
    
    /// <summary>
    /// Keeps the point within 0..Screen.width and 0..Screen.height, and z passes through unchanged.
    /// </summary>
    private Vector3 clampToScreenBounds(Vector3 _screenPos)
    {
        _screenPos.x = Mathf.Clamp(_screenPos.x, 0f, Screen.width);
        _screenPos.y = Mathf.Clamp(_screenPos.y, 0f, Screen.height);
        return _screenPos;
    }
    #endregion


    #region control scheme

    public ControlScheme controlScheme { get; private set; }

    #region configuration

    /// <summary>
    /// While this is true, automatic scheme switching is suspended.
    /// </summary>
    private bool isConfiguringGamepad;

    /// <summary>
    /// Forces Touch for the duration of configuration, so Manager.action is the mouse profile while
    /// the gamepad is being set up.
    /// </summary>
    public void startGamepadConfiguration()
    {
        isConfiguringGamepad = true;
        setControlScheme(ControlScheme.Touch);
    }

    /// <summary>
    /// The gamepad scheme is adopted only on success; on failure the scheme stays Touch.
    /// </summary>
    public void endGamepadConfiguration(bool _success)
    {
        if (_success) {
            setControlScheme(ControlScheme.Classic);
        }
        isConfiguringGamepad = false;
    }
    #endregion


    private static bool anyTouchInput
    {
        get { return Input.GetMouseButton(0) || Input.GetMouseButton(1); }
    }

    /// <summary>
    /// This reads the gamepad profile's flag, which is refreshed by that profile's own update.
    /// </summary>
    private bool anyClassicInput
    {
        get { return gamepadProfile.anyInput; }
    }

    /// <summary>
    /// Raised only when the scheme actually changes.
    /// </summary>
    public static Action onControlSchemeChange;

    /// <summary>
    /// The scheme switches only when one device is active and the other is idle, so using both at
    /// once keeps the current scheme. Any scheme other than Touch is handled as Classic in the
    /// default branch.
    /// </summary>
    public void updateControlScheme()
    {
        if (isConfiguringGamepad) {
            return;
        }

        switch (controlScheme) {
        case ControlScheme.Touch:
            if (anyClassicInput && !anyTouchInput) {
                setControlScheme(ControlScheme.Classic);
            }
            break;
        default:
            if (anyTouchInput && !anyClassicInput) {
                setControlScheme(ControlScheme.Touch);
            }
            break;
        }
    }

    /// <summary>
    /// Returns early when there is no change, so Manager.action and the event are touched only on a
    /// real switch.
    /// </summary>
    private void setControlScheme(ControlScheme _newScheme)
    {
        if (controlScheme == _newScheme) {
            return;
        }

        controlScheme = _newScheme;

        switch (controlScheme) {
        case ControlScheme.Classic:
            Debug.Log("switch to ControlScheme.Classic");
            controlScheme = ControlScheme.Classic;
            Manager.action = gamepadProfile;
            if (onControlSchemeChange != null) {
                onControlSchemeChange();
            }
            break;
        case ControlScheme.Touch:
            Debug.Log("switch to ControlScheme.Touch");
            controlScheme = ControlScheme.Touch;
            Manager.action = mouseProfile;
            if (onControlSchemeChange != null) {
                onControlSchemeChange();
            }
            break;
        default:
            throw new ArgumentOutOfRangeException();
        }
    }
    #endregion
}

/// <summary>
/// LeftClic and RightClic map to slots 0 and 1 of the two-slot button arrays.
/// </summary>
public enum IndexType
{
    LeftClic,
    RightClic ,
    MiddleClic
}
