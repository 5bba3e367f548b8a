using UnityEngine;

/// <summary>
/// Inventory HUD item: a dock bar of slots parented to a background bar, kept at the bottom centre
/// of the hud.
/// </summary>
public class BtmHudAlimentaryStack : BtmHudItem
{
	// The inventory root will be :
	//		- at the bottom of the screen (so 0, screen_height * -0.5f) in world space
	//		- but parented to a cursor transform that will simulate the dock bar dynamic
	//		- the slots will be positioned above this cursor

	// The depth of the background
	protected const float
		BackgroundDepth = 2.9f,
		ItemDepth = -0.3f; // should displayed behind all the stuffs, the HUD is not depthsorted

	protected DockBar
		m_dockBar;

	protected BtmSprite
		m_tempBackground;

	protected InventoryBar
		m_backgroundBar;

	protected int
		m_slotNum;

	protected float
		m_slotSize;

	protected Vector3
		m_hudCenter = Vector3.zero;

	protected bool
		m_bCenterHud = true;

	public BtmHudAlimentaryStack( BtmHud _hud, int _numSlot )
		:base( "AlimentaryStack", _hud, null )
	{
		m_slotNum = _numSlot;
		m_slotSize = 1f; // Should be base sprite size * hud scale factor

		// Background
		m_tempBackground = BtmSprite.CreateBtmSprite( "InventoryRoot", _hud.Root, null );
		m_tempBackground.Visible = false;

        GameObject _go = _hud.Main.GameplayTable.m_decorationPalette.GetItem(eDecoBranch.HUDInventoryBackground);
        m_backgroundBar = (GameObject.Instantiate(_go) as GameObject).GetComponent<InventoryBar>();
		m_backgroundBar.transform.parent = m_tempBackground.RootTR;
		m_tempBackground.SetLayer(8);

		// Dock bar
        m_dockBar = GameObject.Instantiate(BtmMain.Instance.MainCamera.m_PrefabDockBar) as DockBar;
		// The dock bar must exist before _positionnateBackground runs, because that method sets
		// the dock bar's position.
		m_dockBar.NumSlot = m_slotNum;
		m_dockBar.NumSlotInUse = 0;

		_positionnateBackground( 0.5f, 0f );

		// The cursor is hierarchically linked to the background
		RootTR.parent = m_backgroundBar.transform;

		// Initialize the background bar (localisation, etc...)
		m_backgroundBar.Init();
		// Zeroed after Init so the slot root sits exactly on the background bar origin.
		m_rootTR.localPosition = Vector3.zero;

		// Init dock bar.
		m_dockBar.transform.parent = m_backgroundBar.transform;
		m_dockBar.transform.localPosition = Vector3.zero;
		m_backgroundBar.DockBar = m_dockBar;
		m_backgroundBar.Hud = this;
	}

	public bool IsPointOverSlot( int _slotId, float _screenx, float _screeny )
	{
		// _slotId must be a valid index into InventoryActors; an empty slot returns false.
		ActorBase visu = Controller.InventoryActors[ _slotId ];

		if( visu != null )
		{
			// The hit box is the collider size times the actor scale.
			if( m_hud.IsScreenPointOverlap( _screenx, _screeny, visu.VisualBase, visu.m_collider.Size.x * visu.sx,
				visu.m_collider.Size.y * visu.sy ) )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// With hud 20x10, percentages (0.5, 0) and slot size 1, the centre is (0, -4.5) and the dock
	/// bar y is -5, the bottom edge.
	/// </summary>
	protected void _positionnateBackground( float _screenPercX, float _screenPercY )
	{
		m_hudCenter = Vector3.zero;
		m_hudCenter.z = BackgroundDepth;

		float
			fWidth = m_hud.Width,
			fHeight = m_hud.Height;
		m_hudCenter.x = _screenPercX * fWidth;
		m_hudCenter.y = _screenPercY * fHeight;

		m_hudCenter.x -= fWidth * 0.5f;
		m_hudCenter.y -= fHeight * 0.5f;

		// The 0 of y must be at the ground of the slots
		m_hudCenter.y += m_slotSize * 0.5f;

		// Background
        //-----------------
        //|   MENU - this resolution is visible, so no menu should be displayed here to force a correct resize
		//-----------------
        //|   EMPTY - displayed  empty for this resolution (so prefab should make the correct adjustment for masked parts)
        //-----------------
        //|   MASK - displayed only for this resolution
        //-----------------
        //|   GROUND (ingame ground)
        //-----------------
        //|   INVENTORY - centered on the ground with multiple height support
        //-----------------
        //|   UNDER_GROUND - must have limited height, and ideally have the same size as the ground one
        //-----------------

		float
			fOffsetX = 0f;
		fOffsetX = 0;

		m_tempBackground.rz = 0; // All backgrounds are at the same rotation
		m_tempBackground.x = m_hudCenter.x;
		m_tempBackground.y = m_hudCenter.y;
		m_tempBackground.z = m_hudCenter.z;

        Vector3 dockcenter = m_hudCenter;
        dockcenter.y -= m_slotSize * 0.5f;
        m_dockBar.transform.localPosition = dockcenter;
	}

	public void AddActor( ActorBase _actorBase, bool _bUseHudAsRoot = false )
	{
		// The count is synced from the controller first so the appear animation and resize use the
		// new count.
		m_dockBar.NumSlotInUse = Controller.InventoryActorsNum;

		// Parent the actor to the content of the dock bar
		_actorBase.transform.parent = _bUseHudAsRoot ? m_hud.RootTR : m_rootTR;
		_actorBase.gameObject.setLayerRecursively( 8 );

		// Memory actors are parented and layered but get no dock animation, resize or blink.
		if( _actorBase.Material == eMaterial.Memory )
		{
			return;
		}

		m_dockBar.MakeAppear( Controller.FindActor( _actorBase, false ), BtmMain.Instance.Level == null || BtmMain.Instance.Level.IsInEditMode());

		_resizeBackgroundBar();

		_updateBackgroundBarVisibility();

		_checkUpdateBlinks();
	}

	public void PrepareReject()
	{
		// Scale down the dock bar to let the actor take the size
		m_dockBar.MakeDisAppear( Controller.SelectedActorSlot(), false );
	}

	public void RejectDone()
	{
		m_dockBar.RestoreScaleFactor();
	}

	public void RemoveActor( ActorBase _actorBase )
	{
		m_dockBar.NumSlotInUse = Controller.InventoryActorsNum;

		// Layer 0 moves the actor off the hud layer.
		_actorBase.gameObject.setLayerRecursively( 0 );

		_resizeBackgroundBar();

		_updateBackgroundBarVisibility();
	}

	public void ReposionnateActors( ActorBase[] _inventory, int _len )
	{
		m_dockBar.NumSlotInUse = _len;

		// extract the slot position, a slot is a square...
		Vector3 camerapos = m_hudCenter;

		// If the number of inventory slot is even, we should offset the origin by 0.5
		//	to manually align slots centers right in the middle of the screen
		float fOffset = 0f;
		if( m_slotNum % 2 == 0 ) // even
		{
			fOffset = m_slotSize * 0.5f;
		}

		// Center the inventory in the middle, if the inventory is empty,
		//	we still need to center the lifeless origin so it will be placed as it should
		//	when the user will add the first actor
		int centeredSlotNum = m_slotNum;
		if( m_bCenterHud )
		{
			centeredSlotNum = _len;
		}

		camerapos.x -= m_slotSize * centeredSlotNum * 0.5f;
		camerapos.x += fOffset;

		// Sort the dock items in the desired depth
		float depth = ItemDepth;
		float incre = 0.001f;
		// _len must not exceed _inventory.Length, and the first _len entries must be non-null.
		for( int i = 0 ; i < _len ; i++ )
		{
			m_dockBar.PositionnateActor( i, _inventory[i], depth );
			_inventory[i].Visible = true;
			depth += incre;
		}
	}

	public void RepositionnateMemoryBlocks( BtmBlockMemory[] _memoryBlocks )
	{
		// Memory blocks are displayed above the key inventory item slots
		float
			height = m_hud.Height;

		// 90 % max is affected to the inventory
		float y = ( 0.9f * height ) * 0.5f;

		// The width of this inventory is 9% of the hud height
        float w = height * 0.09f;

        // x is left aligned
		float x = 0f - w;

		for( int i = 0 ; i < _memoryBlocks.Length ; i++ )
		{
			BtmBlockMemory block = _memoryBlocks[ i ];
			if( block != null )
			{
				block.x = x;
				block.y = y;
				block.z = 0.5f;

				block.sx = 0.5f;
				block.sy = 0.5f;
				block.ForceSyncTransform( false );
			}

			// A null entry still advances x, so each block keeps its index position.
			x += w;
		}
	}

	public void RepositionnateKeyBlock( BtmBlockKey _keyBlock )
	{
		float
			height = m_hud.Height;

		float y = ( 0.9f * height ) * 0.5f;

		BtmBlockKey block = _keyBlock;
		if( block != null )
		{
			block.x = 0;
			block.y = y;
			block.z = 0.5f;

			block.sx = 0.5f;
			block.sy = 0.5f;
			block.ForceSyncTransform( false );
		}
	}

	public void UpdateVisibility( bool _bInstant = false )
	{
		_updateBackgroundBarVisibility( _bInstant );
	}

	public void InventoryNoGrabBlink()
	{
		if( BtmMain.Instance.Level.IsInEditMode() )
			return;

		m_backgroundBar.Blink( InventoryBar.BlinkType.FullShake );
	}

	private void _checkUpdateBlinks()
	{
		// No blink with no level or in edit mode; a full stack blinks Full, otherwise Added.
		if( BtmMain.Instance.Level == null || BtmMain.Instance.Level.IsInEditMode() )
			return;

		if( Controller.IsFull() )
		{
			m_backgroundBar.Blink( InventoryBar.BlinkType.Full );
		}
		else
		{
			m_backgroundBar.Blink( InventoryBar.BlinkType.Added );
		}
	}

	protected void _resizeBackgroundBar()
	{
		float width = m_dockBar.GetSlotsWidth();
		float additionnalWidth = m_dockBar.GetMagnifierOffset();

		// With no slots in use the width is left as is; the bar is hidden by the visibility update
		// instead.
		if( m_dockBar.NumSlotInUse > 0 )
		{
			m_backgroundBar.Width = width;
			m_backgroundBar.AdditionnalOffset = additionnalWidth;
			// The bar is never marked full with no level or in edit mode.
			m_backgroundBar.Full = BtmMain.Instance.Level == null || BtmMain.Instance.Level.IsInEditMode() ? false : m_dockBar.Full;
		}
	}

	protected void _updateBackgroundBarVisibility( bool _bInstant = false )
	{
		if( _bInstant )
		{
			m_backgroundBar.SetVisibilityForced( m_dockBar.NumSlotInUse > 0 );
		}
		else
		{
			m_backgroundBar.Visible = m_dockBar.NumSlotInUse > 0;
		}
	}

	public override void OnBorderAdjusted()
	{
		_positionnateBackground( 0.5f, 0f );
	}


	protected override void _onDestroy()
	{
		// The temporary background is destroyed here before the base cleanup.
		m_tempBackground.Destroy();
		m_tempBackground = null;
		base._onDestroy();
	}

	public void UpdateManaged()
	{
		Dock.UpdateManaged();
		// Resized after the dock update so the bar reads the dock's new widths.
		_resizeBackgroundBar();
	}

	public BtmAlimentaryStack Controller
	{
		get; set;
	}

	public DockBar Dock
	{
		get { return m_dockBar; }
	}

	public int SlotNum
	{
		get { return m_slotNum; }
	}
}
