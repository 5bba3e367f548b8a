/*
 * Samples primary input once per frame from Manager.input into properties that menu buttons read,
 * and converts the pointer into world space through the assigned camera. The static allowInput
 * switch turns the registered instance on or off, and turning it off clears the samples so no
 * stale press remains.
 */
using UnityEngine;

public class MenuManager : BaseMonoBehaviour
{
    public Camera camera;

    public static int popupCount;
    public static bool popupVisible { get; private set; }

    private static bool _allowInput = true;

    protected void Awake()
    {
        Manager.menu = this;
    }

    protected void OnDestroy()
    {
        Manager.menu = null;
    }
    
    public static bool allowInput
    {
        get 
        {
            return _allowInput;
        }
        set 
        {
            if (_allowInput == value)
            {
                return;
            }
            
            _allowInput = value;
            
            if (Manager.menu)
            {
                Manager.menu.enabled = value;
            }
        }
    }

    /// <summary>
    /// Keeps the component off when it is re-enabled while input is blocked.
    /// </summary>
    protected void OnEnable()
    {
        if (!allowInput)
        {
            enabled = false;
        }
    }

    protected void OnDisable()
    {
        isJustDown = false;
        isJustUp = false;
        isPressed = false;
        mousePosition = new Vector2(-1, -1);
    }

    public bool isJustDown { get; private set; }

    public bool isJustUp { get; private set; }

    public bool isPressed { get; private set; }

    public Vector2 mousePosition { get; private set; }

    protected void Update()
    {
        isJustDown = Manager.input.isInputJustDown(0);
        isJustUp = Manager.input.isInputJustUp(0);
        isPressed = Manager.input.isInputDown(0);

        mousePosition = camera.ScreenToWorldPoint(Manager.input.InputScreenPosition);
        // popupVisible is only updated here, so it lags popupCount by up to a frame and stops
        // changing while the component is disabled.
        popupVisible = popupCount > 0;
    }

    public bool isFocused(ScreenButton _button)
    {
		// The pointer is moved into the button's local space before its rect is tested.
		Vector3 mouseInButtonSpace = _button.transform.InverseTransformPoint(mousePosition);
		return _button.rect.Contains(mouseInButtonSpace);
    }
}
