/*
 * Wires the editor view's buttons and a grid cursor to the editor model. The constructor creates
 * the cursor, hooks each view button to a handler and fetches the tweak and save/load menus from
 * the menu manager. Each handler changes the model or the cursor mode, then re-syncs the button
 * toggles through _onUpdateButtonState, while _refreshAllButtonText rewrites the labels from the
 * cursor mode and the level mode. The owner drives the cursor by calling Update each frame and
 * tears down the cursor and view with Destroy. Layer selection remembers the last actor id of each
 * layer in a static array shared by all instances.
 */
using UnityEngine;

public class BtmEditorController
{
	protected BtmEditor			m_editorModel;
	protected BtmEditorView		m_editorView;
	protected BtmEditorCursor	m_cursor;
	protected BtmMenuTweak		m_menuTweakRef;
	protected BtmMenuSaveLoad	m_menuSaveLoad;

	#region API

	public BtmEditorController(BtmEditor _editor, BtmEditorView _view)
	{
		m_editorModel = _editor;
		m_editorView = _view;

		// The cursor gets the model's inventory stack; its change callbacks are only assigned
		// further down, so mode changes made before that point do not reach this controller.
		m_cursor = new BtmEditorCursor(this, m_editorModel, m_editorModel.EditingInventory);

		m_editorView.SetText(m_editorModel.EditingLayer.ToString());
		
		m_editorView.AddDelButton.InputDownCallback = _onAddDelModeButtonDown;
		m_editorView.PlayEditButton.InputDownCallback = _onPlayEditButtonDown;
		m_editorView.TweakButton.InputDownCallback = _onTweakButtonDown;
		m_editorView.PreviousActorButton.InputDownCallback = _onPreviousActorButtonDown;
		m_editorView.NextActorButton.InputDownCallback = _onNextActorButtonDown;
		m_editorView.LoadMenuButton.InputDownCallback = _onLoadMenu;
		m_editorView.PickButton.InputDownCallback = _onPickButton;
		m_editorView.CenterCameraButton.InputDownCallback = _onCenterCameraButton;

		m_editorView.UpdateButtonStateCallback = _onUpdateButtonState;

		m_menuTweakRef = BtmMain.Instance.MenuManager.GetMenuOfType<BtmMenuTweak>();
		m_menuSaveLoad = BtmMain.Instance.MenuManager.GetMenuOfType<BtmMenuSaveLoad>();
		
		m_cursor.CursorActorChangedCallback = _onCursorActorChanged;
		m_cursor.CursorModeChangedCallback = _onCursorModeChanged;
		// Sets the initial labels and toggle states before any input arrives.
		_refreshAllButtonText();
		_onUpdateButtonState();
	}

	#endregion

	#region Init params
	protected static BtmLayer.eBtmLayerType m_EditingLayer = BtmLayer.eBtmLayerType.BLT_Physics;
	/// <summary>
	/// Indexed by the layer enum cast to int, so every layer value must be below the number of enum
	/// names; being static, the remembered ids outlive this controller.
	/// </summary>
	protected static int[]	m_EditingActor = new int[System.Enum.GetNames(typeof(BtmLayer.eBtmLayerType)).Length];
	#endregion

	#region API

	public BtmEditorCursor Cursor
	{
		get
		{
			return m_cursor;
		}
	}

	/// <summary>
	/// When the model is not active, the exit path hides the cursor and view and fires the
	/// play-mode event before the cursor rebuilds its actor database.
	/// </summary>
	public void OnLevelLoaded()
	{
		if (!m_editorModel.Active)
		{
			OnExitEditMode(m_editorModel.EditingLevel.Mode);
		}

		m_cursor.OnLevelLoaded();
	}

	/// <summary>
	/// References are nulled, so Update and the handlers must not run after this.
	/// </summary>
	public void Destroy()
	{
		m_cursor.Destroy();
		m_cursor = null;
		
		m_editorView.Destroy();
		m_editorView = null;
	}

	public void Update()
	{
		m_cursor.Update();
	}

	public void TweakActor(ActorBase _actor)
	{
		m_menuTweakRef.TweakActor(_actor);
	}

	public void OnEnterTweaking()
	{
		m_cursor.Mode = BtmEditorCursor.eCursorMode.Tweak;
		_refreshAllButtonText();
	}

	/// <summary>
	/// Leaving tweaking always returns to Add, whatever mode was set before tweaking.
	/// </summary>
	public void OnExitTweaking()
	{
		m_cursor.Mode = BtmEditorCursor.eCursorMode.Add;
		_refreshAllButtonText();
	}

	public void OnEnterAddMode()
	{
		m_cursor.Mode = BtmEditorCursor.eCursorMode.Add;
		_refreshAllButtonText();
	}

	public void OnEnterEditMode()
	{
		_show();
		_refreshAllButtonText();

		if (BtmMain.onEnterEditMode != null)
		{
			BtmMain.onEnterEditMode();
		}
	}
	
	/// <summary>
	/// Fires the play-mode event, not an exit-edit event.
	/// </summary>
	public void OnExitEditMode(BtmLevel.LevelMode _startMode)
	{
		_hide();
		_refreshAllButtonText();

		if (BtmMain.onEnterPlayMode != null)
		{
			BtmMain.onEnterPlayMode();
		}
	}
	#endregion
	
	#region Internal
	protected void _onCursorModeChanged()
	{
		_onUpdateButtonState();
	}

	protected void _onCursorActorChanged(ActorBase _actor)
	{
		m_editorView.SetCurrentActor(_actor);
	}

	protected void _show()
	{
		m_cursor.Show();
		m_editorView.Show();
	}
	
	public void _hide()
	{
		m_cursor.Hide();
		m_editorView.Hide();
	}
	#endregion

	#region Menu callbacks

	protected void _refreshAllButtonText()
	{
		_refreshAddDelButtonText();
		_refreshTweakButtonText();
		_refreshPlayEditButtonText();
   }

	/// <summary>
	/// Add shows "Add" and Delete shows "Del"; Tweak and Pick leave the label empty.
	/// </summary>
	protected void _refreshAddDelButtonText()
	{
	   if (m_cursor.Mode == BtmEditorCursor.eCursorMode.Add)
	   {
		   m_editorView.AddDelButton.Text = "Add";
	   }
	   else if (m_cursor.Mode == BtmEditorCursor.eCursorMode.Delete)
	   {
		   m_editorView.AddDelButton.Text = "Del";
	   }
	   else
	   {
		   m_editorView.AddDelButton.Text = "";
	   }
   }

	/// <summary>
	/// In Tweak the label names the mode the button leads to ("Pick"); in any other mode it shows
	/// "Twk".
	/// </summary>
	protected void _refreshTweakButtonText()
	{
	   if (m_cursor.Mode == BtmEditorCursor.eCursorMode.Tweak)
	   {
		   m_editorView.TweakButton.Text = "Pick";
	   }
	   else
	   {
		   m_editorView.TweakButton.Text = "Twk";
	   }
   }

	/// <summary>
	/// Edit and Test levels show "Edit", any other mode shows "Play".
	/// </summary>
	protected void _refreshPlayEditButtonText()
	{
		if (m_editorModel.EditingLevel.Mode == BtmLevel.LevelMode.Edit
		 || m_editorModel.EditingLevel.Mode == BtmLevel.LevelMode.Test)
		{
			m_editorView.PlayEditButton.Text = "Edit";
		}
		else
		{
			m_editorView.PlayEditButton.Text = "Play";
		}

		if (m_editorModel.Active)
		{
			m_editorView.PlayEditButton.Show();
		}
		else
		{
			m_editorView.PlayEditButton.Hide();
		}

		// Checked last, so this gameplay-table flag hides the button even while the model is
		// active.
		if (BtmMain.Instance.GameplayTable.HudHideEditorInfoInChapter)
		{
			m_editorView.PlayEditButton.Hide();
		}
    }

	/// <summary>
	/// Only the toggle states are refreshed here, not the labels.
	/// </summary>
	protected void _onPlayEditButtonDown(BtmMenuButton _btn)
	{
		m_editorModel.ToggleEdit();
		_onUpdateButtonState();
	}

   protected void _onLayerButtonDown(BtmMenuButton _btn)
   {
		_shiftEditorLayer(1);
		_onUpdateButtonState();
   }

	/// <summary>
	/// Each toggle mirrors one state: PlayEdit while the model is active, AddDel in Delete, Tweak
	/// in Tweak, Pick in Pick.
	/// </summary>
	protected void _onUpdateButtonState()
	{
		m_editorView.PlayEditButton.Toggle(m_editorModel.Active);
		m_editorView.AddDelButton.Toggle(m_cursor.Mode == BtmEditorCursor.eCursorMode.Delete);
		m_editorView.TweakButton.Toggle(m_cursor.Mode == BtmEditorCursor.eCursorMode.Tweak);
		m_editorView.PickButton.Toggle(m_cursor.Mode == BtmEditorCursor.eCursorMode.Pick);
	}

	/// <summary>
	/// Plays a feedback sound, centres the camera on the screen holding the main player, then hides
	/// this button.
	/// </summary>
	protected void _onCenterCameraButton(BtmMenuButton _btn)
	{
		Manager.feedback.play( FeedbackBank.gui.guiReturnToPsy );
		BtmMain.Instance.MainCamera.CenterCameraOnScreenContaining( BtmMain.Instance.MainPlayer.x, BtmMain.Instance.MainPlayer.y );
		_btn.Hide();
	}

	protected void _onPickButton(BtmMenuButton _btn)
	{
		m_cursor.Mode = BtmEditorCursor.eCursorMode.Pick;
		_onUpdateButtonState();
	}

	protected void _onLoadMenu(BtmMenuButton _btn)
	{
		m_menuSaveLoad.Show();

		_onUpdateButtonState();
	}

   protected void _onNextActorButtonDown(BtmMenuButton _btn)
   {
		m_cursor.ShiftActorPage(true);
		_onUpdateButtonState();
   }

   protected void _onPreviousActorButtonDown(BtmMenuButton _btn)
   {
		m_cursor.ShiftActorPage(false);
		_onUpdateButtonState();
	}

   protected void _onTweakButtonDown(BtmMenuButton _btn)
   {
		m_editorModel.ToggleTweak();
		_onUpdateButtonState();
   }
	
   protected void _onAddDelModeButtonDown(BtmMenuButton _btn)
	{
		m_cursor.ToggleAddDeleteMode();
		_refreshAllButtonText();
		_onUpdateButtonState();
	}
	#endregion

	protected void _shiftEditorLayer(int _dir)
	{
		// A negative id means no visible layer in that direction, and the selection stays as it
		// is.
		int nextId = BtmFactory.GetNextVisibleLayer(m_editorModel.EditingLevel, m_editorModel.EditingLayer, _dir);

		if (nextId >= 0)
		{
			var nextLayer = (BtmLayer.eBtmLayerType)nextId;
			SelectLayer(nextLayer, null);
		}
	}

	/// <summary>
	/// Returns false without changing anything when the layer is not visible. It stores the current
	/// BlockID in the old layer's slot, then starts from the id remembered for the new layer.
	/// Example: leaving Physics with BlockID 7 stores 7; if the new layer remembers 3 but 3 is not
	/// visible there, the next visible id after 7 is taken. A given actor that is not found in the
	/// layer makes the result false, but the switch still goes ahead with the remembered id.
	/// </summary>
	public bool SelectLayer(BtmLayer.eBtmLayerType _layer, ActorBase _actorOrNil)
	{
		bool bValidSelection = true;
		 if (BtmFactory.IsVisibleLayer(m_editorModel.EditingLevel, _layer) == false)
		 {
			return false; 
		 }

		 int oldLayerId = (int)(m_editorModel.EditingLayer);
		 m_EditingActor[oldLayerId] = m_editorModel.BlockID;

		 int newLayerId = (int)_layer;
		 int newActor = m_EditingActor[newLayerId];

		 // Select actor if actor arg is provided
		 if (_actorOrNil != null)
		 {
			 int actorIdLayer = BtmFactory.GetActorIdLayer(m_editorModel.EditingLevel, _layer, _actorOrNil);
			 if (actorIdLayer >= 0)
			 {
				 newActor = actorIdLayer;
				 m_EditingActor[newLayerId] = actorIdLayer;
			 }
			 else
			 {
				 bValidSelection = false;
			 }
		 }

		 // New layer doesn't have same actor and not eligible to be selected
		 bool isVisibleActorInLayer;
		 isVisibleActorInLayer = BtmFactory.IsVisibleID(m_editorModel.EditingLevel, _layer, newActor);
		 if (!isVisibleActorInLayer)
		 {
			 newActor = BtmFactory.GetNextVisibleID(m_editorModel.EditingLevel, _layer, m_editorModel.BlockID, 1);
		 }

		 // Selection only runs when the id really changes; SelectActorID rebuilds the inventory
		 // page around that id.
		 if (m_editorModel.BlockID != newActor)
		 {
			 // the editing layer and block follow the inventory's selected actor
			 m_cursor.SelectActorID(newActor);
			 m_cursor.OnBlockIDChanged();
		 }

		 // The label reads the model's layer after the selection, so it shows whatever layer the
		 // inventory selection led to.
		 m_editorView.SetText(m_editorModel.EditingLayer.ToString());
		 _onUpdateButtonState();

		 return bValidSelection;
	}
}
