using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>
/// Keyboard, mouse and gamepad input, the control scheme switch and the in-game cursor; the managers of the main scene.
/// </summary>
public class InputTests
{
	[Fact]
	public void EveryManagerIsSetWhenTheMainSceneStarts()
	{
		GameRun.Start();
		// One frame, so the managers' start code has run.
		GameRun.Frames(1);
		Assert.True(Manager.feedback && Manager.audio && Manager.particle && Manager.camera && Manager.custom && Manager.quality
			&& Manager.settings && Manager.input && Manager.gamepad && Manager.achievement);
		// The mouse profile is the active one at start.
		Assert.Same(Manager.input.mouseProfile, Manager.action);
	}

	[Fact]
	public void ControlSchemeFollowsTheLastDeviceUsed()
	{
		GameRun.ToMainMenu();
		Host.mousePosition = new Vector3(300f, 200f, 0f);
		GameRun.Frames(1);
		Assert.Equal(ControlScheme.Touch, Manager.input.controlScheme);
		Assert.Equal(new Vector3(300f, 200f, 0f), Manager.input.InputScreenPosition);

		// the keyboard's arrows move the cursor (the gamepad profile's stick)
		Host.SetKey(KeyCode.RightArrow, true);
		GameRun.Frames(1);
		Assert.Equal(ControlScheme.Classic, Manager.input.controlScheme);
		Assert.Same(Manager.input.gamepadProfile, Manager.action);
		GameRun.Frames(3);
		Host.SetKey(KeyCode.RightArrow, false);
		// Only the right arrow was held: x grows, y stays at 200.
		Assert.True(Manager.input.InputScreenPositionX > 300f);
		Assert.Equal(200f, Manager.input.InputScreenPositionY);

		// a click goes back to the mouse, whose position is kept on the screen
		Host.mousePosition = new Vector3(-50f, 5000f, 0f);
		Host.SetMouseButton(0, true);
		GameRun.Frames(1);
		Host.SetMouseButton(0, false);
		Assert.Equal(ControlScheme.Touch, Manager.input.controlScheme);
		Assert.Same(Manager.input.mouseProfile, Manager.action);
		Assert.True(Manager.input.InputJustDown);
		// x -50 is clamped to 0 and y 5000 to Screen.height.
		Assert.Equal(new Vector3(0f, Screen.height, 0f), Manager.input.InputScreenPosition);
	}

	// a gamepad whose left stick is mapped to the axes 0 (x) and 1 (y): an analog move, its direction the larger
	// value, nothing inside the dead zone
	[Theory]
	[InlineData(0.8f, 0f, XboxInput.LeftThumbRight)]
	[InlineData(-0.3f, -0.9f, XboxInput.LeftThumbDown)]
	[InlineData(-0.6f, 0.2f, XboxInput.LeftThumbLeft)]
	[InlineData(0.05f, 0.05f, XboxInput.None)]
	public void AnalogStickMovesInItsMainDirection(float _x, float _y, XboxInput _direction)
	{
		BtmInputProfile profile = LeftStickOnAxes01();

		Host.SetAxis("Axis0", _x);
		Host.SetAxis("Axis1", _y);
		GameRun.Frames(2);

		Assert.Equal(new Vector2(_x, _y), profile.moveRaw);
		// (0.05, 0.05) lies in the dead zone: no move, and the scheme stays Touch.
		Assert.Equal(_direction != XboxInput.None, profile.isMove);
		Assert.Equal(_direction == XboxInput.LeftThumbRight, profile.isMoveRight);
		Assert.Equal(_direction == XboxInput.LeftThumbLeft, profile.isMoveLeft);
		Assert.Equal(_direction == XboxInput.LeftThumbDown, profile.isMoveDown);
		Assert.Equal(_direction == XboxInput.None ? ControlScheme.Touch : ControlScheme.Classic, Manager.input.controlScheme);
	}

	/// <summary>At the main menu, the gamepad's left stick mapped to the axes 0 (x) and 1 (y).</summary>
	static BtmInputProfile LeftStickOnAxes01()
	{
		GameRun.ToMainMenu();
		var mappings = new GamepadMappings();
		// The axis directions are cast to KeyCode so the key mappings can hold them.
		mappings.leftThumbLeft.input = (KeyCode)InputAxisAsButton.Axis0Negative;
		mappings.leftThumbRight.input = (KeyCode)InputAxisAsButton.Axis0Positive;
		mappings.leftThumbDown.input = (KeyCode)InputAxisAsButton.Axis1Negative;
		mappings.leftThumbUp.input = (KeyCode)InputAxisAsButton.Axis1Positive;
		BtmInputProfile profile = Manager.input.gamepadProfile;
		profile.apply(mappings);
		return profile;
	}

	// the analog mapping reset to the defaults: the stick's axis no longer moves, the arrow keys do
	[Fact]
	public void ResetToDefaultsDropsTheAnalogMove()
	{
		BtmInputProfile profile = LeftStickOnAxes01();
		// After the reset the axis mapping is gone; only the default keys move.
		profile.resetToDefaults();

		Host.SetAxis("Axis0", 0.8f);
		GameRun.Frames(2);
		Assert.False(profile.isMove);
		Host.SetAxis("Axis0", 0f);
		Host.SetKey(KeyCode.RightArrow, true);
		GameRun.Frames(2);
		Assert.True(profile.isMoveRight);
		Host.SetKey(KeyCode.RightArrow, false);
	}

	// an input listener that the game drops is let go: the input manager keeps no hold on it
	[Fact]
	public void DroppedInputListenerIsCollected()
	{
		GameRun.Start();
		GameRun.Frames(1);
		// Made in a method kept from inlining, so no local of this frame still holds the listener
		// when the collector runs.
		WeakReference listener = NewListener();
		GC.Collect();
		// Lets finalizers run before the check.
		GC.WaitForPendingFinalizers();
		Assert.False(listener.IsAlive);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static WeakReference NewListener()
	{
		return new WeakReference(new BtmMenuListener(null));
	}

	// a trigger (axis 2 pushed) mapped to the interact button: pressed past half way, in its own direction
	[Theory]
	[InlineData(0.7f, true)]
	[InlineData(0.3f, false)]
	[InlineData(-0.7f, false)]
	public void TriggerMappedToAButtonPressesItPastHalfWay(float _value, bool _pressed)
	{
		GameRun.ToMainMenu();
		var mappings = new GamepadMappings();
		mappings.A.input = (KeyCode)InputAxisAsButton.Axis2Positive;
		Manager.input.gamepadProfile.apply(mappings);

		// 0.7 is past half way, 0.3 short of it, -0.7 the wrong direction.
		Host.SetAxis("Axis2", _value);
		GameRun.Frames(1);
		// Just down on the first frame, held on the next, and just up once the axis is back to 0.
		Assert.Equal(_pressed, Manager.input.gamepadProfile.isJustDown(XboxInput.ButtonA));
		GameRun.Frames(1);
		Assert.Equal(_pressed, Manager.input.InputDown);
		Host.SetAxis("Axis2", 0f);
		GameRun.Frames(1);
		Assert.Equal(_pressed, Manager.input.gamepadProfile.isJustUp(XboxInput.ButtonA));
	}

	[Fact]
	public void InGameCursorShowsTheCursorOfTheControlScheme()
	{
		SaveTests.PlayChapterLevel(0);
		InGameCursor cursor = BtmMain.Instance.MainCamera.m_HudCamera.GetComponentInChildren<InGameCursor>();
		Host.mousePosition = new Vector3(640f, 360f, 0f);
		GameRun.Frames(2);
		Assert.True(cursor.mouseCursor.gameObject.activeSelf);
		Assert.False(cursor.classicCursor.gameObject.activeSelf);
		Assert.False(cursor.classicCell.gameObject.activeSelf);

		// the gamepad in a level: the classic cursor and the cell under it
		GameRun.Key(KeyCode.RightArrow);
		Assert.Equal(ControlScheme.Classic, Manager.input.controlScheme);
		Assert.False(cursor.mouseCursor.gameObject.activeSelf);
		Assert.True(cursor.classicCursor.gameObject.activeSelf);
		Assert.True(cursor.classicCell.gameObject.activeSelf);
		GameRun.Frames(30);
		// The cell under the cursor goes to screen through the main camera and back through the
		// HUD camera, so it compares in the HUD's space.
		Vector3 cell = BtmGridUtil.SnapToGrid(BtmGridUtil.GetCellID(Manager.input.InputWorldPositionX, Manager.input.InputWorldPositionY));
		Camera hud = BtmMain.Instance.MainCamera.m_HudCamera;
		Vector3 cellOnHud = hud.ScreenToWorldPoint(BtmMain.Instance.MainCamera.m_MainCamera.WorldToScreenPoint(cell));
		// The cast drops z: x and y must agree within 0.01.
		Assert.True(((Vector2)cellOnHud).approx(cursor.classicCell.position, 0.01f));
		Assert.True(((Vector2)hud.ScreenToWorldPoint(Manager.input.InputScreenPosition)).approx(cursor.classicCursor.position, 0.01f));

		// back in a menu: the pointer only
		BtmMain.Instance.loadIngameMenu(GalleryTab.Options);
		Assert.True(GameRun.Until(() => Manager.ingameMenu));
		GameRun.Frames(1);
		Assert.True(cursor.mouseCursor.gameObject.activeSelf);
		Assert.False(cursor.classicCursor.gameObject.activeSelf);
		Assert.False(cursor.classicCell.gameObject.activeSelf);
	}
}
