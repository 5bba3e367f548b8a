/*
 * Turns mouse and keyboard input into editor actions on a grid. Each Update first converts the
 * mouse position into a cell id, then, when the input manager lets this listener hear, updates the
 * inventory stack and dispatches by mode: Add and Delete act on a click and fill every cell
 * between the last and the current cell while dragging, and Tweak and Pick act on a click. An
 * actor database built from the level feeds the inventory one page at a time; scrolling, paging
 * and picking move through that list. Mode changes report back through callbacks, and keyboard
 * shortcuts copy, paste or clear whole screens.
 */
using UnityEngine;
using System.Collections.Generic;


public class BtmEditorCursor : BtmInputListener
{
	public enum eCursorMode
	{
		Add,
		Delete,
		Tweak,
		Pick
	}
	
	public delegate void OnCursorActorChanged(ActorBase _newActor);
	public delegate void OnCursorModeChanged();

	/// <summary>
	/// World-space mouse positions of the previous and the current frame.
	/// </summary>
	protected Vector3				m_lastPosition = Vector3.zero;
	protected Vector3				m_position = Vector3.zero;

	/// <summary>
	/// Cell of the last actor actually placed; -1 means no anchor and is set again when the button
	/// is released, the mode changes or the mouse leaves the screen.
	/// </summary>
	protected int					m_lastInstanciateLi = -1;
	protected int					m_lastInstanciateCo = -1;

	protected OnCursorModeChanged	m_cursorModeChanged;
	protected OnCursorActorChanged	m_cursorActorChangedCallback;

	protected BtmEditor				m_editor;
	protected BtmEditorController	m_editorController;

	protected List<ActorBase>		m_actorDatabase = new List<ActorBase>( 50 );
	/// <summary>
	/// Previous and current cell; a difference between them drives drag filling.
	/// </summary>
	protected BtmCellID				m_lastCellID;
	protected BtmCellID				m_cellID;
	
	protected BtmBlockBase			m_currentBlock;
	/// <summary>
	/// Set by Shift+C together with the screen recorded for pasting, and never cleared here.
	/// </summary>
	protected bool					m_bCopyBuffered;
	protected bool					m_bInScreen;
	
	protected eCursorMode			m_mode;
	protected BtmLevelScreen		m_copyScreen;

	/// <summary>
	/// Offset between consecutive placed actors during one drag; cleared whenever the left button
	/// is not held.
	/// </summary>
	protected List<Point2>			m_moveHistory = new List<Point2>( 50 );

	/// <summary>
	/// Actor placed by the click that started a drag; while it is orientable, later drag steps
	/// orient it instead of placing new actors.
	/// </summary>
	protected ActorBase				m_lastFirstActorInstanciated;
	protected BtmAlimentaryStack	m_inventoryController;

	/// <summary>
	/// A repeated pick on the same cell alternates between Physics and Foreground1.
	/// </summary>
	private BtmLayer.eBtmLayerType	m_lastPickLayer = BtmLayer.eBtmLayerType.BLT_Foreground1;
	private BtmCellID				m_lastPickCellID = new BtmCellID( -1, -1 );

	public BtmEditorCursor(BtmEditorController _editorController, BtmEditor _editor, BtmAlimentaryStack _inventoryController)
	{
		m_editorController = _editorController;
		m_inventoryController = _inventoryController;
		m_editor = _editor;
	}

	public int MoveHistoryCount
	{
		get { return m_moveHistory.Count; }	
	}

	/// <summary>
	/// _id counts back from the newest entry: with 3 entries, id 0 gives the last one and id 2 the
	/// first.
	/// </summary>
	public void GetMoveHistory( int _id, out int _dx, out int _dy )
	{
		_id = m_moveHistory.Count - _id - 1;

		_dx = m_moveHistory[ _id ].x;
		_dy = m_moveHistory[ _id ].y;
	}

	#region API
	public OnCursorActorChanged CursorActorChangedCallback
	{
		set
		{
			m_cursorActorChangedCallback = value;
		}
	}

	public OnCursorModeChanged CursorModeChangedCallback
	{
		set
		{
			m_cursorModeChanged = value;
		}
	}

	public eCursorMode Mode
	{
		get
		{
			return m_mode;
		}
		
		// Setting the same mode does nothing; a real change clears the placement anchor before
		// firing the callback.
		set
		{
			if (value != m_mode)
			{
				_resetLastInstanciatedId();

				eCursorMode oldMode = m_mode;
				eCursorMode newMode = value;

				m_mode = value;
				_onModeChanged( oldMode, newMode );
			}
		}
	}

	/// <summary>
	/// The database is only built when the level is in edit mode.
	/// </summary>
	public void OnLevelLoaded()
	{
		if (m_editor.EditingLevel.IsInEditMode()) 
		{
			_buildBlockDataBase();
		}
	}

	public void Destroy()
	{
		foreach(ActorBase actor in m_actorDatabase)
		{
			actor.DestroyEditor();
		}

		m_actorDatabase.Clear();
	}

	/// <summary>
	/// Cell tracking runs every frame, even while input is withheld, so the cells stay current for
	/// the next heard frame.
	/// </summary>
	public void Update()
	{
		_computeIDs();

		if( !Manager.input.CanListen(this) )
		{
			return;
		}

		m_inventoryController.UpdateEditor();
		_inputCheck();
	}

	/// <summary>
	/// Tweak or Pick go to Add, Add goes to Delete and Delete goes back to Add.
	/// </summary>
	public void ToggleAddDeleteMode()
	{
		if(Mode != eCursorMode.Add && Mode != eCursorMode.Delete)
		{
			Mode = eCursorMode.Add;
		}
		else if(Mode == eCursorMode.Add)
		{
			Mode = eCursorMode.Delete;
		}
		else
		{
			Mode = eCursorMode.Add;
		}
	}
	#endregion

	#region Internal
	protected void _inputCheck()
	{
		if( !Manager.input.CanListen(this) )
		{
			return;
		}

		bool bCellChanged = (m_lastCellID != m_cellID);
		bool leftClickKey = Input.GetMouseButton(0);

		// The left button ends the drag history in every mode, including Delete where it is the
		// delete button.
		if(!leftClickKey)
		{
			if (m_moveHistory.Count > 0)
			{
				m_moveHistory.Clear();
			}
		}

		if(m_bInScreen)
		{
			if (Mode == eCursorMode.Pick)
			{
				if (Input.GetMouseButtonDown(0))
				{
					_pick();
				}
			}
			else if (Mode == eCursorMode.Tweak) 
			{
				if (Input.GetMouseButtonDown(0))
				{
					float x, y;
					BtmGridUtil.SnapToGrid(ref m_cellID, out x, out y);
					m_editor.TweakAt(x, y);
				}
			}
			else
			{
				// Delete mode swaps the buttons: left deletes and right places; in the other modes
				// left places and right deletes.
				int nDeleteButtonId			= (Mode == eCursorMode.Delete ? 0 : 1);
				int nInstanciateButtonId	= (Mode == eCursorMode.Delete ? 1 : 0);

				var bCursorPressed			= Input.GetMouseButton( nInstanciateButtonId );
				var bCursorPressedDown		= Input.GetMouseButtonDown( nInstanciateButtonId );
				var bMoveOver				= (bCellChanged && bCursorPressed);
				var bDeleteClick			= Input.GetMouseButtonDown(nDeleteButtonId);
				var bMoveDelete				= bCellChanged && Input.GetMouseButton(nDeleteButtonId);

				if (!bCursorPressed )
				{
					_resetLastInstanciatedId();
				}

				// A fresh place press wins over a fresh delete click, and either wins over
				// dragging.
				if ( bCursorPressedDown )
				{
					_instanciateAt(m_cellID.y, m_cellID.x, true);
				}
				else if(bDeleteClick)
				{
					_deleteAt(m_cellID.y, m_cellID.x);
				}
				else if ( bMoveOver || bMoveDelete )
				{
					int coFrom = m_lastCellID.x;
					int liFrom = m_lastCellID.y;
					int dxCell;
					int dyCell;

					do
					{
						dxCell = m_cellID.x - coFrom;
						dyCell = m_cellID.y - liFrom;

						if (dxCell != 0 || dyCell != 0)
						{
							if (Mathf.Abs( dxCell ) >= Mathf.Abs( dyCell ) )
							{
								coFrom += dxCell > 0 ? 1 : -1;
							}
							else
							{
								liFrom += dyCell > 0 ? 1 : -1;
							}
						}

						if (bMoveOver)
						{
							_instanciateAt(liFrom, coFrom, false);
						}
						else
						{
							_deleteAt(liFrom, coFrom);
						}
					}
					while (coFrom != m_cellID.x || liFrom != m_cellID.y);
				}
			}
		}
		else
		{
			_resetLastInstanciatedId();
		}

		// These shortcuts run even when the mouse is outside the screen.
		_checkItemSelect();
		_checkCopyPaste();
		_checkDeleteScreen();
	}

	protected void _resetLastInstanciatedId()
	{
		m_lastInstanciateLi = -1;
		m_lastInstanciateCo = -1;
	}

	/// <summary>
	/// Cell of the previous call, whether or not it placed anything; its step gives the free-move
	/// direction.
	/// </summary>
	int lastInstanciateLi;
	int lastInstanciateCo;

	int instanciateDx;
	int instanciateDy;
	
	protected void _instanciateAt(int _globalLi, int _globalCo, bool _bFirstInstanciate)
	{
		if( _bFirstInstanciate )
		{
			lastInstanciateLi = _globalLi;
			lastInstanciateCo = _globalCo;
		}

		instanciateDx = _globalCo - lastInstanciateCo;
		instanciateDy = _globalLi - lastInstanciateLi;
		
		lastInstanciateLi = _globalLi;
		lastInstanciateCo = _globalCo;

		float worldX;
		float worldY;
		BtmGridUtil.SnapToGrid(_globalLi, _globalCo, out worldX, out worldY);

		// Border void cells are skipped with no placement and no history entry.
		if(BtmGridUtil.IsBorderVoidAt( m_editor.EditingLevel, _globalLi, _globalCo) )
		{
			return;
		}
		
		// Check actor orientation if I'm in frieze mode (aka if I'm placing multiple actors)
		if( !_bFirstInstanciate )
		{
			// Example: the first actor sits at column 4 and the drag reaches column 7 on the same
			// line, so dx 3 clamps to 1 and OnEditorOrientate(1, 0) is called; the step direction
			// then feeds OnEditorOrientateFreeMove.
			if( m_lastFirstActorInstanciated != null && m_lastFirstActorInstanciated.IsEditorOrientable() )
			{
				int dx = _globalCo - m_lastFirstActorInstanciated.GlobalCoID;
				int dy = _globalLi - m_lastFirstActorInstanciated.GlobalLiID;

				if (dx != 0 || dy != 0)
				{
					if (dx * dy == 0) // don't do it for diagonal movement
					{
						dx = Mathf.Clamp(dx, -1, 1);
						dy = Mathf.Clamp( dy, -1, 1 );
						m_lastFirstActorInstanciated.OnEditorOrientate(dx, dy);
					}
				}
				
				dx = instanciateDx;
				dy = instanciateDy;
				
				dx = Mathf.Clamp( dx, -1, 1 );
				dy = Mathf.Clamp( dy, -1, 1 );
				
				if (dx != 0 || dy != 0)
				{
					if (dx * dy == 0) // don't do it for diagonal movement
					{
						m_lastFirstActorInstanciated.OnEditorOrientateFreeMove(dx, dy);
					}
				}

				return;
			}
		}
		else
		{
			// A new click forgets the previous drag's first actor.
			m_lastFirstActorInstanciated = null;
		}
				
		// If this returns null on the first click, null is stored and the rest of the drag places
		// actors normally.
		ActorBase actor = m_editor.InstanciateAt(worldX, worldY);
		if( _bFirstInstanciate )
		{
			m_lastFirstActorInstanciated = actor;
		}

		if (actor != null)
		{
			ActorBase currentActorInventory = m_inventoryController.SelectedActor();
			ActorBase.CopyParams(currentActorInventory, actor);
				
			// The first placement after a reset anchors at itself, so it adds no history entry.
			if(m_lastInstanciateCo < 0 || m_lastInstanciateLi < 0)
			{
				m_lastInstanciateLi = _globalLi;
				m_lastInstanciateCo = _globalCo;
			}

			int dx = _globalCo - m_lastInstanciateCo;
			int dy = _globalLi - m_lastInstanciateLi;

			actor.OnEditiorInstanciated();
			
			if (dx != 0 || dy != 0)
			{
				m_moveHistory.Add( new Point2( dx, dy ) );
				actor.OnEditorInstanciateDir(this);	
			}

			m_lastInstanciateLi = _globalLi;
			m_lastInstanciateCo = _globalCo;

			currentActorInventory.OnEditorCleanInventoryParams();
		}
	}
	
	protected void _deleteAt(int _globalLi, int _globalCo)
	{
		if(BtmGridUtil.IsBorderVoidAt( m_editor.EditingLevel, _globalLi, _globalCo) )
		{
			return;
		}
		
		float x, y;
		BtmGridUtil.SnapToGrid(_globalLi, _globalCo, out x, out y);
		m_editor.DeleteAt(x, y);
		return;
	}
	
	protected void _onModeChanged(eCursorMode _oldMode, eCursorMode _newMode)
	{
		if(m_cursorModeChanged != null)
		{
			m_cursorModeChanged();
		}
	}
	
	protected void _computeIDs()
	{	
		bool bWasInScreen = m_bInScreen;
		m_lastPosition = m_position;
		m_position = m_editor.EditingLevel.Main.MainCamera.ScreenToWorldPoint( Input.mousePosition );
		// The cell id is only updated while the mouse is inside the camera, so leaving the screen
		// keeps the last cell.
		m_bInScreen = m_editor.EditingLevel.Main.MainCamera.Contains( m_position.x, m_position.y );
		if(m_bInScreen)
		{
			m_lastCellID = m_cellID;
			BtmGridUtil.GetCellID( m_position.x, m_position.y, out m_cellID );
			if (!bWasInScreen)
			{
				// back in the screen: the drag goes on from the cell it comes in by (one short of it, so that it is
				// drawn), not from the cell it left by
				m_lastCellID = m_cellID;
				--m_lastCellID.x;
			}
		}
	}
	
	protected void _checkItemSelect()
	{	
		// Scrolling selects only while no key or button is held; back goes to the previous actor
		// and forward to the next. A middle click picks.
		if(!Input.anyKey && Input.GetAxis("Mouse ScrollWheel") < 0) // back
		{
			ShiftActor( false );
		}
		else if(!Input.anyKey && Input.GetAxis("Mouse ScrollWheel") > 0) // forward
		{
			ShiftActor( true );
		}
		else if (Input.GetMouseButtonDown( 2 ))
		{
			_pick();
		}
	}

	/// <summary>
	/// Returns the actor under the cursor without selecting it, but still updates the last-pick
	/// state, so repeated calls on one cell alternate layers.
	/// </summary>
	public ActorBase Pick()
	{
		BtmLayer.eBtmLayerType layer;
		return _pick( m_editor.EditingLayer, out layer );
	}


	protected void _pick()
	{
		BtmLayer.eBtmLayerType layer;
		ActorBase copy = _pick( m_editor.EditingLayer, out layer );

		if( copy != null )
		{
			bool bSucceed = true;

			if (layer != m_editor.EditingLayer)
			{
				// If switching to the actor's layer fails, the inventory and mode are left alone.
				bSucceed = m_editorController.SelectLayer(layer, copy);
			}

			if (bSucceed)
			{
				bool bActorStackAndFound = _selectInventoryPageIncludingActor(copy);

				if (bActorStackAndFound)
				{
					// The picked actor's parameters go into the selected inventory actor, and the
					// cursor switches to Add so the next click places a copy.
					ActorBase currentActorInventory = m_inventoryController.SelectedActor();
					if (currentActorInventory != null)
					{
						ActorBase.CopyParams(copy, currentActorInventory);
						if(Mode != eCursorMode.Add)
						{
							Mode = eCursorMode.Add;
						}
					}
				}
			}
		}
		else
		{
			Debug.Log("Nothing to copy");
		}
	}
	
	/// <summary>
	/// If the actor is already in the inventory, it is just selected. Otherwise the page holding it
	/// is rebuilt: with a page size of 10 and database index 23, items 20 to 29 are loaded (fewer
	/// at the end). An actor missing from the database gives index -1, which integer division turns
	/// into page 0. Always returns true.
	/// </summary>
	protected bool _selectInventoryPageIncludingActor(ActorBase _actor)
	{
		int inventoryI = m_inventoryController.FindActor(_actor, true);

		// copy is contained in inventory
		if(inventoryI > -1)
		{
			m_inventoryController.SelectedActor( inventoryI );
			OnBlockIDChanged();

			return true;
		}

		int databaseIndex = _getActorDatabaseIndex(_actor);
		int iPage = databaseIndex / m_inventoryController.InventoryActorsCount;

		int iStart = iPage * m_inventoryController.InventoryActorsCount;

		m_inventoryController.Clear( true, true );
		int iEnd = Mathf.Min( m_inventoryController.InventoryActorsCount, m_actorDatabase.Count - iStart );
		for (int i = 0; i < iEnd; ++i)
		{
			m_inventoryController.AddItem( m_actorDatabase[iStart + i] );
		}

		var actors = m_inventoryController.InventoryActors;
		foreach(ActorBase actor in actors)
		{
			if (actor != null)
			{
				actor.OnEditorCleanInventoryParams();
			}
		}

		m_inventoryController.SelectedFirstActor( _actor );

		return true;
	}
	
	/// <summary>
	/// Selects the page of the first database actor with that id; does nothing if no actor matches.
	/// </summary>
	public void SelectActorID(int _id)
	{
		foreach(ActorBase actor in m_actorDatabase)
		{
			if (actor.ID == _id)
			{
				_selectInventoryPageIncludingActor(actor);
				return;
			}
		}
	}

	/// <summary>
	/// Matches by ID, not by reference; -1 when absent.
	/// </summary>
	protected int _getActorDatabaseIndex(ActorBase _actor)
	{
		for (int i = 0; i < m_actorDatabase.Count; ++i)
		{
			if (m_actorDatabase[i].ID == _actor.ID)
			{
				return i;
			}
		}

		return -1;
	}

	protected ActorBase _pick(BtmLayer.eBtmLayerType _priorityLayer, out BtmLayer.eBtmLayerType _layerPick)
	{
		// A pick on the same cell as the last one overrides the given layer, alternating Physics
		// and Foreground1.
		if (m_lastPickCellID == m_cellID)
		{
			if (m_lastPickLayer == BtmLayer.eBtmLayerType.BLT_Physics)
			{
				m_lastPickLayer = BtmLayer.eBtmLayerType.BLT_Foreground1;
				_priorityLayer = m_lastPickLayer;
			}
			else if (m_lastPickLayer == BtmLayer.eBtmLayerType.BLT_Foreground1)
			{
				m_lastPickLayer = BtmLayer.eBtmLayerType.BLT_Physics;
				_priorityLayer = m_lastPickLayer;
			}
		}

		m_lastPickCellID = m_cellID;
			

		_layerPick = _priorityLayer;

		ActorBase actor = m_editor.EditingLevel.GetActorAt(_priorityLayer, m_cellID.y, m_cellID.x);

		if ( actor == null )
		{
			// Falls back to the other visible layers in enum order, and the first actor found
			// wins.
			foreach(BtmLayer.eBtmLayerType layer in System.Enum.GetValues(typeof(BtmLayer.eBtmLayerType)))
			{
				if(layer == _priorityLayer)
				{
					continue;
				}

				if ( !BtmFactory.IsVisibleLayer(m_editor.EditingLevel, layer) )
				{
					continue;
				}

				actor = m_editor.EditingLevel.GetActorAt(layer, m_cellID.y, m_cellID.x);
				if( actor != null )
				{
					_layerPick = layer;
					break;
				}
			}
		}

		// Recorded even when nothing is found, in which case it is the priority layer.
		m_lastPickLayer = _layerPick;

		return actor;
	}

	public void ShiftActorPage(bool _bNext)
	{
		_shift(_bNext, m_inventoryController.InventoryActorsCount);
	}

	public void ShiftActor(bool _bNext)
	{
		_shift(_bNext, 1);
	}

	protected void _shift(bool _bNext, int _step)
	{
		ActorBase selectedActor = null;
		// A page step starts from the first inventory actor and a single step from the selected
		// one; squaring also covers negative steps.
		if(_step * _step > 1)
		{
			selectedActor = m_inventoryController.FirstActor();
		}
		else
		{
			selectedActor = m_inventoryController.SelectedActor();
		}

		if( selectedActor != null )
		{
			int pickedActorIndex = _getActorDatabaseIndex(selectedActor);
			int newIndex = pickedActorIndex + _step * (_bNext ? 1 : -1);

			// Wraps to the opposite end rather than by modulo: with 25 actors and a page size of
			// 10, index 20 stepping forward reaches 30 and becomes 0.
			if( newIndex >= m_actorDatabase.Count )
			{
				newIndex = 0;
			}
			else if( newIndex < 0 )
			{
				newIndex = m_actorDatabase.Count - 1;
			}

			ActorBase newActor = m_actorDatabase[newIndex];

			_selectInventoryPageIncludingActor( newActor );

			OnBlockIDChanged();

			m_editorController.OnEnterAddMode();
		}
	}

	protected void _checkCopyPaste()
	{
		// Shift+C records the current screen; Shift+V pastes it only when both screens exist and
		// differ.
		if(Input.GetKeyDown(KeyCode.C) && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
		{
			m_bCopyBuffered = true;
			m_copyScreen = m_editor.EditingLevel.CurrentScreen;
		}
		else if(Input.GetKeyDown(KeyCode.V))
		{
			if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				if(m_bCopyBuffered)
				{
					var currentScreen = m_editor.EditingLevel.CurrentScreen;

					if(m_copyScreen != null && currentScreen != null && m_copyScreen != currentScreen)
					{
						m_editor.EditingLevel.PasteScreenInCurrentScreen(m_copyScreen);
					}
				}
			}
		}
	}

	/// <summary>
	/// Ctrl+Delete clears the screen containing the cursor cell.
	/// </summary>
	protected void _checkDeleteScreen()
	{
		if(Input.GetKeyDown(KeyCode.Delete))
		{
			if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				m_editor.EditingLevel.ClearScreenContaining(m_cellID.y, m_cellID.x);
			}
		}
	}

	protected void _setCursorActor(ActorBase _actor)
	{
	}
	
	public void OnBlockIDChanged()
	{
	}
	
	/// <summary>
	/// The database list is replaced by the factory's; the first page goes into the inventory only
	/// while the editor is active.
	/// </summary>
	protected void _buildBlockDataBase()
	{
		BtmFactory.BuildDataBase(m_editor.EditingLevel, out m_actorDatabase);

		if (m_editor.Active)
		{
			int iEnd = Mathf.Min(m_actorDatabase.Count, m_inventoryController.InventoryActorsCount);
			for (int i = 0; i < iEnd; ++i)
			{
				m_inventoryController.AddItem(m_actorDatabase[i]);
			}
		}
	}
	
	public void Show()
	{
		_setVisible(true);
	}
	
	public void Hide()
	{
		_setVisible(false);
	}
	
	protected void _setVisible(bool _bValue)
	{
	}
	#endregion
}
