/*
 * Builds a HUD root object under the camera and routes events to registered HUD items. Every item
 * in m_items is told when borders change, and items in m_itemsInputListener receive the HUD-space
 * position of each new press from Update. Size, depth and overlap queries are passed straight to
 * the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtmHud
{
	protected GameObject
		m_hudRoot;

	protected Transform
		m_hudRootTR;

    protected BtmCamera
        m_camera;

    protected BtmLayer
        m_layer;

	protected List<BtmHudItem>
		m_items = new List<BtmHudItem>(100),
		m_itemsInputListener = new List<BtmHudItem>(100);

	private BtmMain
		m_main;

	public BtmHud( BtmMain _main, BtmCamera _camera )
	{
		m_main = _main;

		// Create the root
		m_hudRoot = new GameObject("hud");
		m_hudRootTR = m_hudRoot.transform;
        _camera.AddChildHud(m_hudRootTR);

		m_hudRootTR.localPosition = Vector3.zero;

		// Actors moved in by ConfigureActorToBeInHud take this same layer.
		m_hudRoot.layer = 8;

		m_camera = _camera;
	}

	public GameObject Root
	{
		get{ return m_hudRoot; }
	}

	public Transform RootTR
	{
		get { return m_hudRootTR; }
	}

	public float Width
	{
		get { return m_camera.HudWidth; }
	}

	public float Height
	{
		get { return m_camera.HudHeight; }
	}

	public BtmMain Main
	{
		get { return m_main; }
	}

	public void ConfigureActorToBeInHud( ActorBase _actor )
	{
		_actor.gameObject.transform.parent = m_hudRootTR;
		_actor.Level = null;
		_actor.gameObject.setLayerRecursively(m_hudRoot.layer);
	}

	/// <summary>
	/// List.Add accepts duplicates, so an item registered twice is notified twice; Remove drops
	/// only the first match.
	/// </summary>
	public void RegisterItem( BtmHudItem _item )
	{
		m_items.Add(_item);
	}

	public void UnregisterItem( BtmHudItem _item )
	{
		// Clears the item's InputListener flag before dropping it from m_items; this method does
		// not remove it from m_itemsInputListener directly.
		_item.InputListener = false;
		m_items.Remove(_item);
	}

	public void RegisterItemInputListerner( BtmHudItem _item)
	{
		m_itemsInputListener.Add(_item);
	}

	public void UnregisterItemInputListerner( BtmHudItem _item)
	{
		m_itemsInputListener.Remove(_item);
	}

	public void AdjustBorders( float _widthDisplayed, float _heightDisplayed, float _marginUpDown, float _marginLeftRight )
	{
		// Update all hud items
		foreach( BtmHudItem item in m_items )
		{
			// Each item recomputes its own layout; the size arguments are not passed on.
			item.OnBorderAdjusted();
		}
	}

	public void Update()
	{
		// Input is read only on the press frame and only when some item listens.
		if( m_itemsInputListener.Count > 0 && Manager.input.InputJustDown )
		{
            // The input mode to grab the coordinate for the hud
            //	is not platform based. It uses a mouse / touch / click.
			float fInputHudPositionX = Manager.input.InputHudPositionX;
			float fInputHudPositionY = Manager.input.InputHudPositionY;

			// Dispatch input positions to the input listener hud item
			for( int i = 0 ; i < m_itemsInputListener.Count ; i++ )
			{
				m_itemsInputListener[ i ].OnInputDown( fInputHudPositionX, fInputHudPositionY );
			}
		}
	}

	protected void _setBorderVisible( bool _bVisible )
	{
	}

	public bool IsScreenPointOverlap( float _screenx, float _screeny, Transform _tr, float _width, float _height )
	{
		return m_camera.IsScreenPointOverlap( _screenx, _screeny, _tr, _width, _height );
	}

	public float GetDepth( int _depthId )
	{
        return m_camera.GetHudDepth(_depthId);
	}
}
