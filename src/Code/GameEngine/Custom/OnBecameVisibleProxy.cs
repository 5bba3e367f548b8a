/*
 * Forwards Unity's visibility messages for this object's renderer to two callbacks that a caller
 * sets through Register.
 */
using UnityEngine;

public class OnBecameVisibleProxy : MonoBehaviour {

    public delegate void OnBecameVisibleCallback();
    public delegate void OnBecameInvisibleCallback();

	protected OnBecameVisibleCallback m_OnBecameVisibleCallback;
	protected OnBecameInvisibleCallback m_OnBecameInvisibleCallback;

	/// <summary>
	/// Each call replaces both callbacks, and passing null turns that event off.
	/// </summary>
	public void Register(OnBecameVisibleCallback _visibleCallback, OnBecameInvisibleCallback _invisibleCallback)
	{
		m_OnBecameVisibleCallback = _visibleCallback;
		m_OnBecameInvisibleCallback = _invisibleCallback;
	}

	protected void OnBecameVisible()
	{
		// The null check skips messages that arrive before Register is called.
		if (m_OnBecameVisibleCallback != null)
		{
			m_OnBecameVisibleCallback.Invoke();
		}
	}

	protected void OnBecameInvisible()
	{
		if (m_OnBecameInvisibleCallback != null)
		{
			m_OnBecameInvisibleCallback.Invoke();
		}
	}
}
