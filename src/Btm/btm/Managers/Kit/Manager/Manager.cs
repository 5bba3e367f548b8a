/*
 * Static registry giving global access to one instance of each game manager. Most fields are plain
 * assignments, while menu keeps a stack so nested menus open and close in order.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Manager
{
    public static AudioManager audio;

    public static CustomManager custom;

    public static FeedbackManager feedback;

    public static ParticleManager particle;

    public static CameraEffectManager camera;

    public static BtmGamepadManager gamepad;

    public static BtmInputManager input;

    public static BtmInputProfile action;

    public static IngameButtonManager ingameButtons;

    public static IngameMenu ingameMenu;

    public static ScreenLevelEnd levelEnd;

    public static MainMenu mainMenu;

    /// <summary>
    /// Assigning a menu pushes it and makes it current. Assigning null pops the current one and
    /// restores the one below it, re-applying MenuManager.allowInput to its enabled flag. Each null
    /// must follow an earlier push, since Stack.Pop throws on an empty stack.
    /// </summary>
    public static MenuManager menu
    {
        get { return _menu; }
        set
        {
            if (value != null)
            {
                DebugExt.AssertError(_menu != value, "MenuManager '{0}' already registered!", value);
                _menu = value;
                menuStack.Push(value);
                _menu.enabled = MenuManager.allowInput;
            }
            else
            {
                menuStack.Pop();
                if (menuStack.Count > 0)
                {
                    _menu = menuStack.Peek();
                    _menu.enabled = MenuManager.allowInput;
                }
                else
                {
                    _menu = null;
                }
            }
        }
    }
    private static MenuManager _menu;
    private static readonly Stack<MenuManager> menuStack = new Stack<MenuManager>();

    public static QualitySettingsManager quality;

    public static UserSettingsManager settings;

    public static AchievementManager achievement;
}
