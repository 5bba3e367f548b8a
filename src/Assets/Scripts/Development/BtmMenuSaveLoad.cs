/*
 * Draws a development menu with Unity's immediate-mode GUI that either saves the current level or
 * loads a level or chapter, switching between the two modes on the same panel. _show sets the mode
 * and fills the name field, and in load mode it also starts an asynchronous level listing that
 * _onListFilled completes. OnGUI reads the text field every frame, filters the listing by it, and
 * in save mode writes screen size, margins, skin, move par and inventory edits straight into the
 * current level. The static TabLoad selects which level list and level type are used, and
 * _doSaveLoad, _loadLevel and _loadChapter all hide the menu once they act.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BtmMenuSaveLoad : BtmMenu
{
	private const float TabWidth = 150f;

	/// <summary>
	/// Set while a listing request is pending, so OnGUI shows "Listing..." instead of "Nothing to
	/// load!" until _onListFilled clears it.
	/// </summary>
	protected bool m_bListing = false;
	protected bool m_bDownloading = false;

	protected bool m_bSave = true;
	protected string m_textField = String.Empty;
	protected List<string> m_existingLevelsList = new List<string>();

	/// <summary>
	/// Static, so the chosen load tab is shared by every instance and kept between openings of the
	/// menu.
	/// </summary>
	static protected BtmLevelFactory.eLevelListType TabLoad = BtmLevelFactory.eLevelListType.GamePackage;

	private Vector2 scrollPosition = Vector2.zero;
	private Vector2 scrollPosition2 = Vector2.zero;

	public override void ManagedUpdate()
	{
		
	}

	protected override void _onShow()
	{
		_show(m_bSave);
	}

	protected override void _onHide()
	{
		Manager.input.OnlyListener(null);
	}

	/// <summary>
	/// Hands m_listener to Manager.input.OnlyListener for as long as the menu is shown, and _onHide
	/// passes null to it again.
	/// </summary>
	protected void _show(bool _bSave)
	{
		Manager.input.OnlyListener(m_listener);
		m_bSave = _bSave;
		if (_bSave == true)
		{
			_initTextField();
		}
		else
		{
			_initTextField();
			_initButtonList();
		}
	}

	protected void _initButtonList()
	{
		m_bListing = true;
		m_existingLevelsList.Clear();
		// The result comes back through _onListFilled, which may run later, so the list stays
		// empty and m_bListing stays true until then.
		BtmLevelFactory.ListLevelNames(TabLoad, _onListFilled);
	}

	/// <summary>
	/// Copies the received list so later changes to the caller's list do not alter the buttons, and
	/// treats null as an empty result.
	/// </summary>
	protected void _onListFilled(List<string> _list)
	{
		if (_list != null)
		{
			m_existingLevelsList = new List<string>(_list);
		}
		else
		{
			m_existingLevelsList.Clear();
		}
		m_bListing = false;
	}

	/// <summary>
	/// Leaves the field unchanged when no level is loaded, so the last typed name survives.
	/// </summary>
	protected void _initTextField()
	{
		BtmLevel level = m_manager.Main.Level;
		if (level != null)
		{
			m_textField = level.Name;
		}
	}

	protected void _do()
	{
		_doSaveLoad();
	}

	/// <summary>
	/// Does nothing for an empty name; a save writes the level under the typed name and then
	/// reloads it in Edit mode.
	/// </summary>
	protected void _doSaveLoad()
	{
		if (m_textField != null && m_textField.Length > 0)
		{
			if (m_bSave == true)
			{
				m_manager.Main.SaveLevel(m_textField);
				m_manager.Main.ReloadLevel(BtmLevel.LevelMode.Edit, false);
			}
			else
			{
				// Load tabs map to level types: GamePackage loads a GamePackage level, and any
				// other tab loads a Community level.
				BtmLevel.LevelType type = BtmLevel.LevelType.GamePackage;
				if (TabLoad != BtmLevelFactory.eLevelListType.GamePackage)
				{
					type = BtmLevel.LevelType.Community;
				}
				m_manager.Main.LoadLevel(m_textField, BtmLevel.LevelMode.Edit, type, false);
			}
            
			Hide();
		}
	}

	protected void _loadChapter(BtmLevelChapter _chapter)
	{
		// The menu is hidden before the chapter starts, so its input listener is released first.
		Hide();
		BtmMain.Instance.PlayChapter(_chapter);
	}

	protected void _loadLevel(string _levelName, BtmLevel.LevelMode _startMode)
	{
		if (String.IsNullOrEmpty(_levelName) == true)
		{
			return;
		}
		BtmLevel.LevelType type = (TabLoad == BtmLevelFactory.eLevelListType.GamePackage) ? BtmLevel.LevelType.GamePackage : BtmLevel.LevelType.Community;
		_realLoadLevel(_levelName, _startMode, type);
	}

	protected void _realLoadLevel(string _levelName, BtmLevel.LevelMode _startMode, BtmLevel.LevelType _type)
	{
		m_manager.Main.LoadLevel(_levelName, _startMode, _type, false);
		Hide();
	}

	/// <summary>
	/// _displayTab has already written the new tab into TabLoad through its ref argument, so the
	/// relisting here reads the new tab.
	/// </summary>
	protected void _onTabLoad(BtmLevelFactory.eLevelListType _tab)
	{
		_initButtonList();
	}

	void OnGUI()
	{
		_pushScaleGUI();
		float screenWidth = _scaledScreenWidth();
		GUILayout.BeginArea(new Rect(0,0, screenWidth, _scaledScreenHeight()));
		GUILayout.BeginHorizontal();
		_scaleDownGUI();
		if (GUILayout.Button("Close"))
		{
			Hide();
		}
		_scaleUpGUI();
		GUILayout.EndHorizontal();

		if (GUILayout.Button("Switch to " + ((m_bSave == true) ? "load" : "save") + " menu"))
		{
			_show(!m_bSave);
		}

		if (m_bSave == false)
		{
			GUILayout.BeginHorizontal();
			_displayTab(BtmLevelFactory.eLevelListType.GamePackage, _onTabLoad, ref TabLoad);
			_displayTab(BtmLevelFactory.eLevelListType.Community, _onTabLoad, ref TabLoad);
			GUILayout.EndHorizontal();    
		}
		// Converts design sizes into the scaled GUI space; if the scaled width equals
		// Screen.width, tabWidth is 45, and if it is half of it, tabWidth is 22.5.
		float scale = 1.0f / Screen.width;
		float tabWidth = screenWidth * scale * 45.0f;

		float labelWidth = screenWidth * scale * 100f;
		float mediumLabelWidth = screenWidth * scale * 200f;
		float bigLabelWidth = screenWidth * scale * 500f;
		float smallLabelWidth = screenWidth * scale * 50f;

		GUILayout.BeginHorizontal();

		GUILayout.Label("Name", GUILayout.Width(tabWidth));
		
		// level name field
		string path = GUILayout.TextField(m_textField, 50);
        
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();

		// update level name
		if (m_textField != path)
		{
			m_textField = path;
		}

		// Filtering is used only when the field is non-empty, a level is loaded and the field
		// differs from that level's name, so opening the menu on the current level lists
		// everything.
		bool canFilter = false;
		if (m_textField.Length > 0 &&
			m_manager.Main.Level != null &&
			m_textField != m_manager.Main.Level.Name)
		{
			canFilter = true;
		}

		if (m_bSave == true)
		{
			// file save button
			if (GUILayout.Button(m_bSave == true ? "Save" : "Load") || (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return))
			{
				_do();
			}
		}
		
		if (m_bSave == false)
		{
			// levels list

			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			scrollPosition = GUILayout.BeginScrollView(scrollPosition);
			if (m_bDownloading == true)
			{
				GUILayout.Button("Downloading...");
			}
			else if (m_existingLevelsList.Count > 0)
			{
				foreach (string levelName in m_existingLevelsList)
				{
					// Case-insensitive substring match: typing "cave" keeps "Cave01" and
					// "DarkCave".
					if ((canFilter == false) || (canFilter == true && levelName.ToLower().Contains(m_textField.ToLower())) == true)
					{
						if (GUILayout.Button(levelName))
						{
							_loadLevel(levelName, BtmLevel.LevelMode.Edit);
						}
					}
				}
			}
			else if (m_bListing == true)
			{
				GUILayout.Button("Listing...");
			}
			else
			{
				GUILayout.Button("Nothing to load!");
			}
			GUILayout.EndScrollView();
            

			scrollPosition2 = GUILayout.BeginScrollView(scrollPosition2);
			BtmLevelChapters defaultChapters = BtmMain.Instance.GameplayTable.m_defaultChapters;
			if (defaultChapters != null && defaultChapters.Chapters.Length > 0)
			{
				for (int i = 0; i < defaultChapters.Chapters.Length; i++)
				{
					if (GUILayout.Button(defaultChapters.Chapters[i].ToString()))
					{
						_loadChapter(defaultChapters.Chapters[i]);
					}
				}
			}
			else
			{
				GUILayout.Button("No chapter found!");
			}
			
			GUILayout.EndScrollView();

			GUILayout.EndHorizontal();
			GUILayout.EndVertical();

		}
		GUILayout.EndHorizontal();

		if (m_bSave == true && m_manager.Main.Level != null)
		{
			GUILayout.BeginHorizontal();
			int sHeigth;
			int sWidth;

			// The fields are redrawn from the stored values each frame, and if either one fails to
			// parse, both width and height revert to the stored values.
			try
			{
				GUILayout.Label("New Width", GUILayout.Width(labelWidth));
				sWidth = Int32.Parse(GUILayout.TextField(m_manager.Main.Level.ScreenWforSave.ToString(), GUILayout.Width(smallLabelWidth)));
            
				GUILayout.Label("New Height", GUILayout.Width(labelWidth));
				sHeigth = Int32.Parse(GUILayout.TextField(m_manager.Main.Level.ScreenHforSave.ToString(), GUILayout.Width(smallLabelWidth)));
			}
			catch (Exception)
			{
				sHeigth = m_manager.Main.Level.ScreenHforSave;
				sWidth = m_manager.Main.Level.ScreenWforSave;
			}
			
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			BtmLevel.KeepRatio = GUILayout.Toggle(BtmLevel.KeepRatio, "Keep Ratio", GUILayout.Width(labelWidth));
			GUILayout.EndHorizontal();
			// A mask of zero is replaced by 16, the centre toggle of the 3x3 grid below.
			if (BtmLevel.ResizeMask == 0)
			{
				BtmLevel.ResizeMask = 16;
			}
			GUILayout.BeginHorizontal();

			_guiResizeMask(5, tabWidth);
			_guiResizeMask(1, tabWidth);
			_guiResizeMask(9, tabWidth);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();

			_guiResizeMask(4, tabWidth);
			_guiResizeMask(16, tabWidth);
			_guiResizeMask(8, tabWidth);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();

			_guiResizeMask(6, tabWidth);
			_guiResizeMask(2, tabWidth);
			_guiResizeMask(10, tabWidth);
			GUILayout.EndHorizontal();

			// A height change takes precedence: a new height of 300 gives a width of
			// (int)(5/3*300) = 500, and otherwise a new width of 500 gives a height of 300.
			if (BtmLevel.KeepRatio == true)
			{
				float gameRatio = 5.0f / 3.0f;

				if (m_manager.Main.Level.ScreenHforSave != sHeigth)
				{
					sWidth = (int)(gameRatio * sHeigth);
				}
				else
				{
					if (m_manager.Main.Level.ScreenWforSave != sWidth)
					{
						sHeigth = (int)(1.0f / gameRatio * sWidth);
					}
				}
			}

			m_manager.Main.Level.ScreenHforSave = sHeigth;
			m_manager.Main.Level.ScreenWforSave = sWidth;

			GUILayout.BeginHorizontal();
			int hArround;
			int vArround;

			try
			{
				GUILayout.Label("Horizontal Margin", GUILayout.Width(labelWidth));
				hArround = Int32.Parse(GUILayout.TextField(m_manager.Main.Level.ScreenVoidWidthForSave.ToString(), GUILayout.Width(smallLabelWidth)));
			}
			catch (Exception)
			{
				hArround = 0;
			}
			try
			{
				GUILayout.Label("Vertical Margin", GUILayout.Width(labelWidth));
				vArround = Int32.Parse(GUILayout.TextField(m_manager.Main.Level.ScreenVoidHeightForSave.ToString(), GUILayout.Width(smallLabelWidth)));
			}
			catch (Exception)
			{
				vArround = 0;
			}
			m_manager.Main.Level.ScreenVoidWidthForSave = hArround;
			m_manager.Main.Level.ScreenVoidHeightForSave = vArround;
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Current Skin: " + m_manager.Main.Level.GroundSkin + " " + m_manager.Main.Level.SubSkinID);
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
            
			BackgroundPalette groundTable = BtmGameplayTable.Current.m_defaultBackgroundPalette;
			int nSkin = groundTable.GetNumSkin(BtmBlockPalette.PaletteSlot.VoidMecanic);
			for (int i = 0; i < nSkin; i++)
			{
				if (GUILayout.Button("Mecanic Skin " + (i + 1)))
				{
					m_manager.Main.Level.GroundSkin = BtmBlockPalette.PaletteSlot.VoidMecanic;
					m_manager.Main.Level.SubSkinID = i;
					// Each skin button also triggers a save and reload under the typed name, which
					// only happens if that name is non-empty.
					_doSaveLoad();
				}
			}

			if (GUILayout.Button("Slime Skin"))
			{
				m_manager.Main.Level.GroundSkin = BtmBlockPalette.PaletteSlot.VoidSlime;
				m_manager.Main.Level.SubSkinID = 0;
				_doSaveLoad();
			}

			if (GUILayout.Button("Water Skin"))
			{
				m_manager.Main.Level.GroundSkin = BtmBlockPalette.PaletteSlot.VoidWater;
				m_manager.Main.Level.SubSkinID = 0;
				_doSaveLoad();
			}

			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Move Par: ");
			string movePar = GUILayout.TextField(m_manager.Main.Level.MovePar.ToString());
			int validMove;
			// Negative or unparsable values are ignored, and the field shows the stored value
			// again on the next frame.
			if (Int32.TryParse(movePar, out validMove) && validMove >= 0 && validMove != m_manager.Main.Level.MovePar)
			{
				m_manager.Main.Level.MovePar = validMove;
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Empty Level"))
			{
				m_manager.Main.Level.Clear();
			}
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			m_manager.Main.Level.IgnoreEmptyScreens = GUILayout.Toggle(m_manager.Main.Level.IgnoreEmptyScreens, "Ignore Empty Screens", GUILayout.Width(bigLabelWidth));
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Max Inventory Size", GUILayout.Width(mediumLabelWidth));
			int maxSize;
			if (Int32.TryParse(GUILayout.TextField(m_manager.Main.Level.InventoryMaxSizeInGame.ToString(), GUILayout.Width(smallLabelWidth)), out maxSize))
			{
				m_manager.Main.Level.InventoryMaxSizeInGame = maxSize;
			}
			else
			{
				// An unparsable entry, such as a cleared field, resets the maximum to 4.
				m_manager.Main.Level.InventoryMaxSizeInGame = 4;
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndArea();
		_popScaleGUI();
	}

	/// <summary>
	/// Draws one toggle of the resize grid; the toggles act like radio buttons, because clicking
	/// one sets the shared ResizeMask and the others then draw unchecked.
	/// </summary>
	protected void _guiResizeMask(int _maskID, float _width)
	{
		if (GUILayout.Toggle((BtmLevel.ResizeMask == _maskID), string.Empty, GUILayout.Width(_width)))
		{
			BtmLevel.ResizeMask = _maskID;
		}
	}

	protected delegate void OnTabButtonPressed(BtmLevelFactory.eLevelListType _tab);
	/// <summary>
	/// The selected tab is drawn as a Box, so it cannot be clicked again; clicking another tab
	/// updates _selectedTab before _callback runs. Its width is 145 design units in scaled space.
	/// </summary>
	protected void _displayTab(BtmLevelFactory.eLevelListType _type, OnTabButtonPressed _callback, ref BtmLevelFactory.eLevelListType _selectedTab)
	{
		float scale = 1.0f / Screen.width;
		float tabWidth = _scaledScreenWidth() * scale * (TabWidth - 5f);
		if (_type == _selectedTab)
		{
			GUILayout.Box(_type.ToString(), GUILayout.Width(tabWidth));
		}
		else
		{
			if (GUILayout.Button(_type.ToString(), GUILayout.Width(tabWidth)))
			{
				_selectedTab = _type;
				_callback(_type);
			}
		}
	}
}
