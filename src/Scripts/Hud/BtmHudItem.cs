/*
 * Wraps a new GameObject as one node in a HUD tree. The constructor parents it under the parent
 * item's transform, or under the HUD root when there is no parent, and registers it with the HUD.
 * Show, Hide and Destroy act only when the state actually changes, then call protected hooks that
 * subclasses override.
 */
using UnityEngine;

public class BtmHudItem
{
	protected BtmHud
		m_hud;

	protected BtmHudItem
		m_parent;

	protected GameObject
		m_root;

	protected Transform
		m_rootTR;

	private bool
		m_bInputListener = false;

	protected bool
		m_bVisible = true;

	public BtmHudItem( string _name, BtmHud _hud, BtmHudItem _parent )
	{
		m_root = new GameObject( _name );
		m_rootTR = m_root.transform;
		m_root.layer = 8;

		m_hud = _hud;
		m_parent = _parent;

		// Parenting happens before localPosition is reset, so the item starts at its parent's
		// origin.
		if( _parent != null )
		{
			m_rootTR.parent = _parent.RootTR;
		}
		else
		{
			m_rootTR.parent = _hud.RootTR;
		}
		m_rootTR.localPosition = Vector3.zero;

		m_hud.RegisterItem( this );
	}

	public bool Visible
	{
		get { return m_bVisible; }
	}

	public bool InputListener
	{
		get { return m_bInputListener;  }
		set
		{
			// Registering or unregistering only on a real change keeps the HUD's listener set free
			// of duplicate adds and removes.
			if( m_bInputListener != value )
			{
				m_bInputListener = value;

				if( m_bInputListener )
				{
					m_hud.RegisterItemInputListerner( this );
				}
				else
				{
					m_hud.UnregisterItemInputListerner( this );
				}
			}

		}
	}

	public Transform RootTR
	{
		get { return m_rootTR; }
	}

	public virtual void OnBorderAdjusted()
	{
	}

	public void Show()
	{
		if( !m_bVisible )
		{
			m_bVisible = true;
			_onShow();
		}
	}

	public void Hide()
	{
		if( m_bVisible )
		{
			m_bVisible = false;
			_onHide();
		}
	}

	public void Destroy()
	{
		// Nulling m_root afterwards makes a repeated Destroy a no-op; the hook runs first, while
		// the object still exists.
		if( m_root != null )
		{
			_onDestroy();
			m_hud.UnregisterItem( this );
			GameObject.Destroy( m_root );
			m_root = null;
		}
	}

	public virtual void OnInputDown( float _hudx, float _hudy )
	{
	}

	protected virtual void _onShow()
	{
	}

	protected virtual void _onHide()
	{
	}

	protected virtual void _onDestroy()
	{
	}
}
