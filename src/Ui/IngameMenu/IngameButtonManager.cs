/*
 * Drives the four HUD buttons each frame. It registers itself as Manager.ingameButtons so the
 * buttons can read cooldown and buttonsAlpha. It activates the buttons only while a level is
 * playable, sets each button's visibility from the game state and computes the shared alpha.
 */
using UnityEngine;

public class IngameButtonManager : BaseMonoBehaviour
{
	public IngameButton			buttonPause;
	public IngameButton			buttonUndo;
	public IngameButton			buttonReturnToPsychobot;
	public IngameButton			buttonEdit;

	public float notMouseOverAlpha = 0.5f;
	public float classicSchemeAlpha = 0.5f;
	public float cooldown = 0.5f;

	IngameButton[] buttons;
	public float buttonsAlpha { get; private set; }

	void Awake ()
	{
		Manager.ingameButtons = this;
		buttons = new IngameButton[] { buttonPause, buttonUndo, buttonReturnToPsychobot, buttonEdit };
	}

	void Update ()
	{
		var instance = BtmMain.Instance;
		var level = instance.Level;
		var rewind = BtmRewind.instance;

		// If any of these conditions fails, every button's GameObject is deactivated and the frame
		// ends early, skipping the menu shortcut and the input pause below.
		var bActive = level != null
			&& !level.IsInEditMode()
			&& !instance.mainMenuScene.loaded
			&& !instance.levelStartSequencePlaying
			&& !instance.levelEndSequencePlaying
			&& !instance.levelEndScene.loaded
			&& !rewind.isUndoingUntilLastKeyframe;

		setButtonsActive(bActive);

		if (!bActive)
			return;

		// Escape always toggles the menu; the controller Start button does so only while no popup
		// is visible.
		if (Input.GetKeyUp(KeyCode.Escape) || (Manager.action.isPressed(XboxInput.ButtonStart) && !MenuManager.popupVisible))
			instance.toggleIngameMenu();

		var inGame = !instance.paused;
		var touch = Manager.input.controlScheme == ControlScheme.Touch;
		{
			buttonPause.visible = inGame && touch;

			bool undoIconBlink = instance.PlayerManager.AnyPlayerStuck;
			buttonUndo .visible = inGame && rewind.hasKeyframe;
			buttonUndo .hintVisible(undoIconBlink);

			buttonReturnToPsychobot.visible = inGame && level.RequestReturnToPsychobotIcon();
			buttonReturnToPsychobot.hintVisible( buttonReturnToPsychobot.visible );

			buttonEdit .visible = inGame && level.CanEdit;
		}

		var mouseOver = false;
		for (int i=0;i<buttons.Length;i++)
		{
			var button = buttons[i];
			if (!button.visible) continue;
			if (!button.button.button.isMouseOver) continue;
			mouseOver = true;
			break;
		}

		// Under the touch scheme, alpha is 1 while a visible button is hovered in game and
		// notMouseOverAlpha otherwise; any other scheme uses classicSchemeAlpha.
		buttonsAlpha = touch ? mouseOver && inGame ? 1f : notMouseOverAlpha
							 : classicSchemeAlpha;

		// Hovering any visible button sets pausedThisFrame on the input manager for this frame.
		Manager.input.pausedThisFrame = mouseOver;
	}

	void setButtonsActive (bool _active)
	{
		for (int i=0;i<buttons.Length;i++)
		{
			var button = buttons[i];
			button.gameObject.SetActive(_active);
		}
	}
}
