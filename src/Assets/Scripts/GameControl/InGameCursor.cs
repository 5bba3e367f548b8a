/*
 * Draws a software cursor on the HUD in place of the hidden system cursor. In the Classic control
 * scheme it also shows a second cursor and a grid-cell marker that eases toward the cell under the
 * input. Start caches the HUD and game cameras and applies the current scheme, and the input
 * manager's scheme-change event applies it again later. LateUpdate moves both cursors every frame
 * and, in Classic, refreshes visibility and eases the cell marker. Positions go from game world to
 * screen to HUD world, and each keeps the mouse cursor's own z.
 */
using UnityEngine;

public class InGameCursor : BaseMonoBehaviour
{
    /// <summary>
    /// Frame rate the smoothing is tuned for: multiplying by deltaTime and this value makes
    /// classicCellSmooth the fraction of the gap covered per frame at 60 fps.
    /// </summary>
    private const float targetFramerate = 60.0f;

    public Transform mouseCursor;

    public Transform classicCursor;

    public Transform classicCell;

    protected Camera hudCamera;

    protected Camera gameCamera;

    /// <summary>
    /// Fraction of the remaining distance the cell marker covers per 60 fps frame; 1 lands on the
    /// target in one such frame, 0 never moves it.
    /// </summary>
    public float classicCellSmooth = 0.5f;

    private bool mouseCursorVisible
    {
        get { return mouseCursor.gameObject.activeSelf; }
        set { mouseCursor.gameObject.SetActive(value); }
    }

    private bool classicCursorVisible
    {
        get { return classicCursor.gameObject.activeSelf; }
        set { classicCursor.gameObject.SetActive(value); }
    }

    private bool classicCellVisible
    {
        get { return classicCell.gameObject.activeSelf; }
        set { classicCell.gameObject.SetActive(value); }
    }

    protected void Awake()
    {
        // Subscribing here and unsubscribing in OnDestroy keeps the static event from calling into
        // a destroyed component.
        BtmInputManager.onControlSchemeChange += onControlSchemeChange;
    }

    protected void OnDestroy()
    {
        BtmInputManager.onControlSchemeChange -= onControlSchemeChange;
    }

    protected void Start()
    {
        Screen.showCursor = false;
        hudCamera = BtmMain.Instance.MainCamera.m_HudCamera;
        gameCamera = BtmMain.Instance.MainCamera.m_MainCamera;

        // Applies the current scheme at startup, after the cameras are cached, because the Classic
        // case converts positions through both of them.
        onControlSchemeChange();
    }

    private Vector3 getMousePos()
    {
        var screenPos = Manager.input.InputScreenPosition;
        var pos = hudCamera.ScreenToWorldPoint(screenPos);
        // Keeps the cursor's existing depth so only x and y follow the input.
        pos.z = mouseCursor.position.z;

        return pos;
    }

    private Vector3 worldToHud(Vector3 _worldPos)
    {
        var screenPos = gameCamera.WorldToScreenPoint(_worldPos);
        var pos = hudCamera.ScreenToWorldPoint(screenPos);
        pos.z = mouseCursor.position.z;

        return pos;
    }

    protected void LateUpdate()
    {
        // Hidden again every frame, so the system cursor stays hidden even if other code shows it.
        Screen.showCursor = false;

        mouseCursor.position = getMousePos();

        classicCursor.position = mouseCursor.position;

        if (Manager.input.controlScheme == ControlScheme.Classic)
        {
            updateClassic();
        }
    }

    private void onControlSchemeChange()
    {
        switch (Manager.input.controlScheme)
        {
            case ControlScheme.Touch:
                mouseCursorVisible = true;
                classicCursorVisible = false;
                classicCellVisible = false;
                break;

            case ControlScheme.Classic:
                updateClassicVisibility();
                // A smoothing of 1 places the marker at once: at deltaTime 1/60 the step is the
                // full gap.
                updateClassicCellPosition(1.0f);
                break;

            default:
                // Any scheme other than Touch or Classic throws.
                throw new System.ArgumentOutOfRangeException();
        }
    }

    private void updateClassic()
    {
        updateClassicVisibility();

        if (classicCellVisible)
        {
            updateClassicCellPosition(classicCellSmooth);
        }
    }

    private void updateClassicVisibility()
    {
        var isMenuScheme = Manager.input.isInMenu;

        mouseCursorVisible = isMenuScheme;
        classicCursorVisible = !isMenuScheme;
        // The cell marker is also hidden while classic input is paused, not only in menus.
        classicCellVisible = !isMenuScheme && !Manager.input.classicPaused;
    }

    private void updateClassicCellPosition(float _smooth)
    {
        var worldPos = Manager.input.InputWorldPosition;
        var cell = BtmGridUtil.GetCellID(worldPos.x, worldPos.y);
        var snapped = BtmGridUtil.SnapToGrid(cell);
        
        var hudPos = (Vector2)worldToHud(snapped);
        var cellPosition = (Vector2)classicCell.position;
        var target = hudPos - cellPosition;

        // Example: smooth 0.5, deltaTime 1/60 and a 10-unit gap move the marker 5 units, then 2.5
        // the next frame.
        cellPosition += target * _smooth * Time.deltaTime * targetFramerate;

        classicCell.position2d(cellPosition);
    }
}
