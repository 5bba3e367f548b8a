/*
 * Abstract base for a menu on its own GameObject, where visibility maps to SetActive. The manager
 * drives ManagedUpdate, and Show or Hide set visibility before calling the subclass hook. Helpers
 * scale immediate-mode GUI by a whole-number factor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BtmMenu : MonoBehaviour
{
    protected GameObject m_gao;
    protected bool m_bVisible;
    protected BtmMenuListener m_listener;
    protected BtmMenuManager m_manager;

	public bool Visible
	{
		get { return m_bVisible; }
	}
	public void Init(BtmMenuManager _manager)
	{
		m_manager = _manager;
	}

	private void Start()
    {
        m_gao = gameObject;
        m_listener = new BtmMenuListener(this);
		// Flipping the flag first makes _setVisible see a change, so SetActive is applied once
		// with the value m_bVisible held before Start.
		bool bTemp = m_bVisible;
		// force visibility change.
		m_bVisible = !m_bVisible;
		_setVisible(bTemp);
    }

	// ONLY MANAGER SHOULD CALL THIS UPDATE.
	public abstract void ManagedUpdate();

	public void Show()
	{
		_setVisible(true);
		_onShow();
	}
	public void Hide()
	{
		_setVisible(false);
		_onHide();
	}
	protected abstract void _onShow();
	protected abstract void _onHide();

	protected void _setVisible(bool _bVisible)
    {
		// m_gao is assigned only in Start.
		if (_bVisible != m_bVisible)
        {
            m_gao.SetActive(_bVisible);
			m_bVisible = _bVisible;
        }
    }

	// HELPER. Helps scale gui.
	protected Matrix4x4 m_mtxMenuScale = Matrix4x4.identity;
	/// <summary>
	/// Shared by all menus, so each push needs a matching pop in the same GUI pass; popping an
	/// empty stack throws.
	/// </summary>
	private static Stack<Matrix4x4> save = new Stack<Matrix4x4>(1);
	protected void _pushScaleGUI()
	{
		save.Push(GUI.matrix);
		GUI.matrix = m_mtxMenuScale;
	}
	protected void _popScaleGUI()
	{
		GUI.matrix = save.Pop();
	}
	protected float m_factorScale = 1.0f;
	protected void _scaleUpGUI()
	{
		if (GUILayout.Button("+", GUILayout.Width(Screen.width*.25f)))
		{
			m_factorScale++ ;
			m_mtxMenuScale =Matrix4x4.Scale(new Vector3(m_factorScale, m_factorScale, m_factorScale));
		}
	}
	protected void _scaleDownGUI()
	{
		if (GUILayout.Button("-", GUILayout.Width(Screen.width * .25f)))
		{
			m_factorScale-- ;
			// The factor never drops below 1, e.g. 2 becomes 1 and 1 stays 1.
			if (m_factorScale<1)
				m_factorScale = 1;
			m_mtxMenuScale =Matrix4x4.Scale(new Vector3(m_factorScale, m_factorScale, m_factorScale));
		}
	}
	protected float _scaledScreenWidth()
	{
		// Width in GUI units under the scaled matrix, e.g. 1200 pixels at factor 3 gives 400.
		return Screen.width/m_factorScale;
	}
	protected float _scaledScreenHeight()
	{
		return Screen.height/m_factorScale;
	}
}
