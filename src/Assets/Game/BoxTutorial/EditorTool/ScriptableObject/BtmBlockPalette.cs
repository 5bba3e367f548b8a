using UnityEngine;

[System.Serializable]
public class BtmBlockPaletteItem
{
	// the block model: a prefab holding the actor component, instantiated by BtmFactory
	public GameObject	m_prefab;
	// shown among the faceblocks of the gallery once collected
	public bool			showInFaceblock		= false;
}

// The blocks a level is made of: a palette ID (the 'id' of the items of a level file) gives its block model.
public class BtmBlockPalette : PaletteTemplate<BtmBlockPaletteItem,BtmBlockPalette.PaletteSlot>
{
	public enum PaletteSlot
	{
		invalid				= -1,
		Glass				= 0,
		Iron				= 1,
		Wood				= 2,
		Ice					= 3,
		Sand				= 4,
		TNT					= 5,
		Fence				= 6,
		Cloud				= 7,
		LaserMirror			= 8,
		Laser				= 9,
		Magnet				= 10,
		Fan					= 11,
		Canon				= 12,
		Switch				= 13,
		ManualSwitch		= 14,
		Receiver			= 15,
		Psychobot			= 16,
		Slime				= 17,
		SlimeBlock			= 18,
		SlimeRecycler		= 19,
		Electric			= 20,
		ElectricLink		= 21,
		Battery				= 22,
		ElectricAntenna		= 23,
		Door				= 24,
		DoorItem			= 25,
		Key					= 26,
		Memory1				= 27,
		Memory2				= 28,
		Memory3				= 29,
		GhostSwitch			= 30,	// beams go through it
		Ground				= 31,	// the void border of the screens, made with the level ground skin
		Pipe				= 32,
		PipeEntrance		= 33,
		ManualBreak			= 34,
		Obsidian			= 35,
		ProximitySwitch		= 36,
		InventoryCleaner	= 37,
		Trigger				= 38,
		PlayerSpawn			= 39,
		Collector			= 40,
		ScreenBackground	= 41,
		VoidGlitch			= 42,
		VoidWater			= 43,	// ground skins
		VoidMecanic			= 44,
		VoidSlime			= 45,
		PortalExit			= 46,	// the level's way out
	}

	public BtmMaterialPalette	m_materialPalette;
	public Material				m_btmSpriteSharedMaterial;
	public GameObject			m_hudButtonBackground;

	public BtmBlockPaletteItem this[PaletteSlot _slot]
	{
		get { return GetItem(_slot); }
	}

	// The sprite of a block made of this material (its sprite id is left as is when the material has an animated sprite)
	public bool GetMaterialSpriteId( eMaterial _material, ref int _spriteId )
	{
		BtmMaterialPaletteItem item = (m_materialPalette != null) ? m_materialPalette.GetItem((int)_material) : null;
		if( item == null || item.m_bAnimSprite )
			return false;

		_spriteId = item.m_spriteIndex;
		return true;
	}
}
