/*
 * Runs the in-game level editor for one BtmLevel. It owns the controller, view and minimap built
 * in OnLevelLoaded, and m_bLoaded guards the calls that need them. While active, Update forwards
 * to the controller and polls keys for screen moves, the minimap, clearing and background cycling;
 * while inactive, it still allows screen moves in Test and Edit modes. Placement and deletion
 * resolve a world point to a grid cell and screen, clear what occupies that cell on the target
 * layer, and also remove a Foreground1 actor that depends on the removed one.
 */
using UnityEngine;
using System;

public class BtmEditor
{
	protected BtmLevel				m_level;
	protected bool 					m_bTweaking;
	protected BtmEditorController 	m_editorController;
	protected BtmEditorView			m_editorView;
	protected bool 					m_bLoaded;
	protected BtmEditorMiniMap		m_minimap;
	/// <summary>
	/// Set from the constructor and flipped by ToggleEdit; m_bLoaded separately tracks whether
	/// OnLevelLoaded has built the controller and view.
	/// </summary>
	protected bool 					m_bActive = true;
	public BtmEditor(BtmLevel _level, bool _bStartActive)
	{
		m_level = _level;
		m_bActive = _bStartActive;
	}
	
	/// <summary>
	/// 0 when the inventory has no selection, in which case EditingLayer falls back to BLT_Physics.
	/// </summary>
	public int BlockID				{ get { return EditingInventory.SelectedActor()==null?0:EditingInventory.SelectedActor().ID; } }
	public BtmLayer.eBtmLayerType EditingLayer
	{
		get
		{
			if ( EditingInventory.SelectedActor()==null )
			{
				return BtmLayer.eBtmLayerType.BLT_Physics;
			}
			return EditingInventory.SelectedActor().LayerID;
		}
	}
	public BtmAlimentaryStack EditingInventory	{ get { return m_level.Player.Inventory; } }
	public BtmLevel EditingLevel				{ get { return m_level;}}
	
	public bool Active 				{ get { return m_bActive; } }

	/// <summary>
	/// The view is built before the controller because the controller takes it. TweakAt, DeleteAt,
	/// ToggleTweak and ShowCenterCamButton use these objects without checking m_bLoaded.
	/// </summary>
	public void OnLevelLoaded()
	{  
		m_editorView = new BtmEditorView(m_level.Main.Hud,null);
		m_editorController = new BtmEditorController(this, m_editorView);
		m_minimap = m_level.Main.MainCamera.m_editorMinimap;
		
		m_editorController.OnLevelLoaded();
		m_bLoaded = true;
	}
	
	public void Destroy()
	{
		if ( m_bLoaded )
		{
			m_editorController.Destroy();
			m_editorController = null;
			m_editorView.Destroy();
			m_editorView = null;
			m_minimap = null;
		}
	}
	
	public void Update()
	{
		if ( m_bActive )
		{
			if ( m_bLoaded )
			{
				m_editorController.Update();
			}
			_checkMoveLevelScreen(false);
			_checkCycleBackground();
		}
		else 
		{
			// Outside editing, only Test and Edit modes get screen moves, and those moves also
			// move the player.
			switch(m_level.Mode)
			{
			case BtmLevel.LevelMode.Test:
			case BtmLevel.LevelMode.Edit:	_checkMoveLevelScreen(true);break;
            }
        }
    }

    public ActorBase InstanciateAt(float _x, float _y)
    {
        BtmLevelScreen screen = m_level.CurrentScreen;
        BtmLayer layer = screen.GetLayer(EditingLayer);
        BtmCellID cellID;
        BtmGridUtil.GetCellID(_x, _y, out cellID);
		ActorBase prefab = BtmFactory.GetActorModel(BlockID);

		// The selected model can veto the cell before any screen is chosen or created.
		if (prefab.IsEditorInstantiatableAt(m_level, cellID.y, cellID.x) == false)
			return null;
        if (screen.Contains(_x, _y) == true) // Current Screen First
        {
            return _createActor(screen, BlockID, m_level, layer, _x, _y, cellID.y, cellID.x);
        }
        // A point outside the current screen may create a new screen at that cell; nothing is
        // placed if the lookup returns null or the current screen.
        BtmLevelScreen targetScreen = m_level.GetScreenAtSafeOrCreate(cellID.y, cellID.x);
        if (targetScreen != null && targetScreen != screen)
        {
            return _createActor(targetScreen, BlockID, m_level, layer, _x, _y, cellID.y, cellID.x);
        }
        return null;
    }

	public ActorBase InstanciateAt(BtmLevelScreen _screen, ActorBase _model, BtmLevel _level, BtmLayer _layer, float _x, float _y, int _globalLi, int _globalCo)
	{
		ActorBase actor = _createActor(_screen,  _model.ID, _level, _layer, _x, _y, _globalLi, _globalCo);
		if (actor != null)
		{
			// Parameters are copied after creation, so the new actor takes the model's settings
			// before its editor-instantiation callback runs.
			ActorBase.CopyParams(_model, actor);
			actor.OnEditiorInstanciated();
		}
		return actor;
	}

	protected ActorBase _createActor(BtmLevelScreen _screen, int _blockID, BtmLevel _level, BtmLayer _layer, float _x, float _y, int _globalLi, int _globalCo)
	{
		// A footprint that spills out of the screen aborts the placement before the screen is
		// touched.
		if ( _colliderFeetInScreen(_blockID, _globalLi, _globalCo, _screen) == false)
			return null;
		// The first placement on an empty screen builds its void and background and centers the
		// camera on it.
		if (_screen.EditorEmpty)
		{
			_screen.CreateVoid();
			_screen.CreateBackgroundIfUnexisting(true);
			_screen.EditorEmpty = false;
			_level.Main.MainCamera.CenterOnScreen(_screen, 0f);
		}

		// Whatever occupies the cell on this layer is removed first, so placing replaces the
		// existing actor rather than stacking on it.
		EditorDestroyAt(_layer.Type, _globalLi, _globalCo, null);
		return BtmFactory.CreateActor(_blockID, _x, _y,  _level, _layer, true);
	}
	protected bool _colliderFeetInScreen(int _blockID, int _globalLi, int _globalCo, BtmLevelScreen _screen)
	{
		ActorBase model = BtmFactory.GetActorModel(_blockID);
		BtmBoxCollider collider = model.m_collider;
		// A model without a collider is logged and allowed rather than rejected.
		if ( collider == null )
		{
			Debug.LogError("Missing collider on an actor ID "+_blockID);
			return true;
		}
		float worldX;
		float worldY;
		// Converts the grid cell back to its world position, so the collider is tested at the
		// snapped spot rather than the raw point.
		BtmGridUtil.SnapToGrid(_globalLi, _globalCo, out worldX, out worldY);
		if ( _screen.Contains(worldX, worldY, collider))
		{
			return true;
		}
		return false;
	}

	public void EditorDestroyAt(BtmLayer.eBtmLayerType _layerType, int _globalLi, int _globalCo, ActorBase _avoidDestroyOrNil)
	{
		ActorBase actor = m_level.GetActorAt(_layerType, _globalLi, _globalCo);
		// _avoidDestroyOrNil lets a caller clear a cell while sparing one actor; null spares none.
		if ( actor != null && actor != _avoidDestroyOrNil )
		{
			// For the other layers, a Foreground1 actor that declares itself dependent on the
			// removed actor is destroyed first, before the actor it depends on.
			if ( _layerType != BtmLayer.eBtmLayerType.BLT_Foreground1 )
			{
				ActorBase foregroundActor = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Foreground1, _globalLi, _globalCo);
				if ( foregroundActor!=null && foregroundActor.IsEditorDependencyDestroyableAt(actor) )
				{
					// Virer ce block aussi
					foregroundActor.OnEditiorDestroyed();
					foregroundActor.DestroyEditor();
				}
			}
			actor.OnEditiorDestroyed();
			actor.DestroyEditor();
		}
	}
	
	public void TweakAt(float _x, float _y)
	{
		// searchID and cellID start equal; cellID is later overwritten with the screen-center
		// cell, while searchID keeps the screen lookup.
		BtmCellID searchID;
		BtmGridUtil.GetCellID(_x, _y, out searchID);
		BtmCellID cellID;
		BtmGridUtil.GetCellID(_x, _y, out cellID);
		ActorBase actor = null;
		BtmLevelScreen screen = m_level.GetScreenAtSafe(searchID.y, searchID.x);
        // Points outside any screen and border void cells yield no actor.
        if (screen != null && screen.Contains(_x, _y) && BtmGridUtil.IsBorderVoidAt(m_level, cellID.y, cellID.x) == false)
        {
            actor = screen.Level.GetActorAt(EditingLayer, cellID.y, cellID.x);
            if (actor == null)
            {
                // Search order: the editing layer, then the remaining layers in enum order, then
                // Background1 at the screen's center cell.
                foreach (BtmLayer.eBtmLayerType l in Enum.GetValues(typeof(BtmLayer.eBtmLayerType)))
                {
                    if (l != EditingLayer)
                    {
                        actor = screen.Level.GetActorAt(l, cellID.y, cellID.x);
                        if (actor != null)
                            break;
                    }
                }
            }
            if (actor == null)
            {
                //	cherche un block dans un background
                float worldX, worldY;
                screen.GetCenterPos(out worldX, out worldY);
                BtmGridUtil.GetCellID(worldX, worldY, out cellID);
                actor = screen.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Background1, cellID.y, cellID.x);
            }
        }

        if (actor != null)
        {
            m_editorController.TweakActor(actor);
        }
	}
	public void DeleteAt(float _x, float _y)
	{
		BtmLevelScreen screen = m_level.CurrentScreen;
		if ( screen.Contains(_x, _y) )
		{
			// Inside the current screen, the picked actor's layer decides what is deleted; on
			// another screen, the editing layer is used instead.
			ActorBase picked = m_editorController.Cursor.Pick();

			if (picked != null)
			{
				_deleteAt(screen, picked.LayerID, _x, _y);
			}

			_checkAutoDeleteScreen(screen);
		}
		else 
		{
			BtmCellID cellID;
			BtmGridUtil.GetCellID(_x, _y, out cellID);
			BtmLevelScreen doubleScreen = m_level.GetScreenAtSafe(cellID.y, cellID.x);
			if ( doubleScreen!=null && doubleScreen!=screen)
			{
				_deleteAt(doubleScreen,EditingLayer, _x, _y);
			}
			// Called even when doubleScreen is null or is the current screen;
			// _checkAutoDeleteScreen ignores null.
			_checkAutoDeleteScreen(doubleScreen);
		}
	}

	protected void _checkAutoDeleteScreen(BtmLevelScreen _screen)
	{
		if ( _screen != null && _screen.RequireAutoDestroy )
		{
			_screen.ClearContent();
		}
	}

	protected void _deleteAt(BtmLevelScreen _screen, BtmLayer.eBtmLayerType _layer, float _x, float _y)
	{
		// Applies the same Foreground1 dependency rule as EditorDestroyAt, but deletes through the
		// screen rather than through the actor.
		if ( _layer != BtmLayer.eBtmLayerType.BLT_Foreground1 )
		{
			int li, co;
			BtmGridUtil.GetCellID(_x, _y, out li, out co);
			ActorBase actor = m_level.GetActorAt(_layer, li, co);
			ActorBase foregroundActor = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Foreground1, li, co);
			if ( foregroundActor!=null && foregroundActor.IsEditorDependencyDestroyableAt(actor) )
			{
				// Virer ce block aussi
				_screen.DeleteBlockAt(BtmLayer.eBtmLayerType.BLT_Foreground1, _x, _y, true);
			}
		}

		_screen.DeleteBlockAt(_layer, _x, _y, true);
	}
	
	protected void _checkMoveLevelScreen(bool _bMovePlayer)
	{
		// The else-if chain handles one direction per frame; holding left control asks the level
		// to skip ahead to the next non-null screen.
		bool ctrl = Input.GetKey(KeyCode.LeftControl);
		if ( Input.GetKeyDown(KeyCode.Keypad6) || Input.GetKeyDown(KeyCode.RightArrow) )
		{
			_shiftScreen(1,0,_bMovePlayer,ctrl);
		}
		else if ( Input.GetKeyDown(KeyCode.Keypad4) || Input.GetKeyDown(KeyCode.LeftArrow) )
		{
			_shiftScreen(-1,0,_bMovePlayer,ctrl);
		}
		else if ( Input.GetKeyDown(KeyCode.Keypad2) || Input.GetKeyDown(KeyCode.DownArrow) )
		{
			_shiftScreen(0,-1,_bMovePlayer,ctrl);
		}
		else if ( Input.GetKeyDown(KeyCode.Keypad8) || Input.GetKeyDown(KeyCode.UpArrow) )
		{
			_shiftScreen(0,1,_bMovePlayer,ctrl);
		}
		if ( Input.GetKeyDown(KeyCode.Keypad5	) || Input.GetKeyDown(KeyCode.RightControl) )
		{
			_toggleMinimap();
		}
		else if ( Input.GetKeyDown(KeyCode.Delete) )
		{
			// Delete clears the whole current screen, and only in edit mode.
			if ( m_level.CurrentScreen !=null && m_level.IsInEditMode() )
				m_level.CurrentScreen.ClearContent();
		}
	}
	
	protected void _checkCycleBackground()
	{
		int dir = 0;
		if ( Input.GetKeyDown(KeyCode.Keypad9))
		{
			dir = 1;
		}
		else if ( Input.GetKeyDown(KeyCode.Keypad7) )
		{
			dir = -1;
		}
		else
		{
			return;
		}
		ScreenBackgroundSpawner spawner = m_level.CurrentScreen.GetBackgroundSpawner();
		// Keypad9 steps the background ID up by one and Keypad7 steps it down by one; no bounds
		// are applied here.
		spawner.IDBackground += dir;
	}
	
	protected void _toggleMinimap()
	{
		m_minimap.ToggleVisibility();
	}
	
	protected void _shiftScreen(int _dx, int _dy, bool _bMovePlayer, bool _bFindNextNotNulScreen)
	{
		BtmLevelScreen previousScreen = m_level.CurrentScreen;
		// The level receives the inverse of _bMovePlayer. When the player moves and the screen
		// actually changed, the player is placed on the first empty block of the new screen.
		m_level.ShiftScreen(_dx, _dy,!_bMovePlayer, _bFindNextNotNulScreen );
		BtmLevelScreen nextScreen = m_level.CurrentScreen;
		if (_bMovePlayer && previousScreen != nextScreen && nextScreen != null )
		{
			m_level.DebugRepositionnateOnFirstEmptyBlock(false);
		}
	}
	
	public void ToggleEdit()
	{
		m_bActive = !m_bActive;
		// The controller is notified before the level, both on entry and on exit; leaving always
		// resumes Play mode.
		if ( m_bActive )
		{
			OnEnterEditMode();
			m_level.EnterEditMode();
		}
		else
		{
			OnExitEditMode(BtmLevel.LevelMode.Play);
			m_level.ExitEditMode(BtmLevel.LevelMode.Play);
		}
	}
	
	public void ToggleTweak()
	{
		// Uses m_editorController directly, so OnLevelLoaded must have run first.
		m_bTweaking = !m_bTweaking;
		if (m_bTweaking)
		{
			m_editorController.OnEnterTweaking();
		}
		else
		{
			m_editorController.OnExitTweaking();
		}
	}
	
	public void OnEnterEditMode()
	{
		if ( m_bLoaded )
		{
			m_editorController.OnEnterEditMode();
		}
	}
	public void OnExitEditMode(BtmLevel.LevelMode _startMode)
	{
		if ( m_bLoaded )
		{
			m_editorController.OnExitEditMode(_startMode);
		}
	}

	public void ShowCenterCamButton()
	{
		m_editorView.CenterCameraButton.Show();
	}
}
