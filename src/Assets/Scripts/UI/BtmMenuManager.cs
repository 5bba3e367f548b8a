/*
 * Holds menus, forwards Update to each one's ManagedUpdate and finds menus by type; the last
 * constructed manager is kept statically for CreateMenu.
 */
using System.Collections.Generic;
using UnityEngine;

public class BtmMenuManager
{
    protected static BtmMenuManager m_Instance = null;
    protected BtmMain m_main;

    public BtmMain Main
    {
        get { return m_main; }
    }

	protected List<BtmMenu> m_menus = new List<BtmMenu>(10);

	public BtmMenuManager(BtmMain _main)
    {
        m_main = _main;
		m_Instance = this;
	}

	public void AddMenu(BtmMenu _menu)
	{
		m_menus.Add(_menu);
	}
	public T GetMenuOfType<T>() where T : BtmMenu
	{
		if (m_menus.Count > 0)
		{
			System.Type type = typeof(T);
			foreach (var menu in m_menus)
			{
				// Exact type match, so subclasses of T are skipped; the first match wins.
				if (menu.GetType().Equals(type))
					return (T)menu;
			}
		}
		return null;
	}
	public void RemoveMenu(BtmMenu _menu)
	{
		m_menus.Remove(_menu);
	}
	public void Update()
    {
		foreach(var menu in m_menus)
			menu.ManagedUpdate();
	}
	/// <summary>
	/// Initialized with the static instance but not added to the list; AddMenu is needed for
	/// updates.
	/// </summary>
	public static BtmMenu CreateMenu<T>() where T : BtmMenu
	{
		GameObject gao = new GameObject("menu");
		BtmMenu menu = gao.AddComponent<T>();
		menu.Init(m_Instance);
		return menu;
	}
}
