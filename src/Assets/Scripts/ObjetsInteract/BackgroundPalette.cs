using System;
using UnityEngine;

// The screen backgrounds of each ground (void mecanic, slime, water) and its skins: the background prefabs
// a screen can take, the ambiant colour of the skin and the colour of the playground behind it.
public class BackgroundPalette : ScriptableObject
{
	[Serializable]
	public class Skin
	{
		public Color m_ambiantColor = Color.white;
		public Color m_playGroundColor = Color.black;
		public ScreenBackground[] m_backgrounds = new ScreenBackground[0];
	}

	[Serializable]
	public class Ground
	{
		public BtmBlockPalette.PaletteSlot m_ground;
		public Skin[] m_skins = new Skin[0];
	}

	public Ground[] m_grounds = new Ground[0];

	public int GetNumSkin(BtmBlockPalette.PaletteSlot _ground)
	{
		Ground ground = _findGround(_ground);
		return (ground != null) ? ground.m_skins.Length : 0;
	}

	public ScreenBackground[] GetBackgroundList(BtmBlockPalette.PaletteSlot _ground, int _subSkinID)
	{
		return _getSkin(_ground, _subSkinID).m_backgrounds;
	}

	public ScreenBackground GetBackground(BtmBlockPalette.PaletteSlot _ground, int _subSkinID, int _backgroundID)
	{
		return GetBackgroundList(_ground, _subSkinID)[_backgroundID];
	}

	public Color GetBackgroundAmbiantColor(BtmBlockPalette.PaletteSlot _ground, int _subSkinID)
	{
		return _getSkin(_ground, _subSkinID).m_ambiantColor;
	}

	// The camera clears to the playground colour of the level's skin.
	public void ApplyPlayGroundBackgroundColors(BtmBlockPalette.PaletteSlot _ground, int _subSkinID)
	{
		BtmMain.Instance.MainCamera.m_MainCamera.backgroundColor = _getSkin(_ground, _subSkinID).m_playGroundColor;
	}

	private Ground _findGround(BtmBlockPalette.PaletteSlot _ground)
	{
		return Array.Find(m_grounds, g => g.m_ground == _ground);
	}

	// The skin _subSkinID of the ground (its first one past its count); the first ground's for a ground without skins.
	private Skin _getSkin(BtmBlockPalette.PaletteSlot _ground, int _subSkinID)
	{
		Ground ground = _findGround(_ground);
		if (ground == null || ground.m_skins.Length == 0)
		{
			ground = m_grounds[0];
		}
		return ground.m_skins[(_subSkinID >= 0 && _subSkinID < ground.m_skins.Length) ? _subSkinID : 0];
	}
}
