/*
 * Defines the per-material settings and a palette that reads them by material.
 * BtmMaterialPaletteItem pairs sprite and animation references with gameplay flags. Each flag is a
 * hidden serialized field exposed through a property tagged with BtmEditorLiveTweakData, which
 * takes a key and sometimes a display label. BtmMaterialPalette turns an eMaterial into its
 * integer value, fetches the item through GetItem from PaletteTemplate, and returns one flag from
 * it.
 */
using UnityEngine;

[System.Serializable]
public class BtmMaterialPaletteItem
{
	public bool m_bAnimSprite			= false;

	public tk2dSpriteCollectionData m_spriteCollection;
	public int						m_spriteCollectionIndex;
	public int						m_spriteIndex;

	public tk2dSpriteAnimation 		m_animLib;
	public int						m_animLibIndex;
	public tk2dSpriteAnimationClip	m_animClip;
	public int						m_animClipIndex;
	
	/// <summary>
	/// The backing fields are protected, so SerializeField is needed for Unity to save them.
	/// HideInInspector keeps them out of the default inspector, which leaves the properties as the
	/// way to read and set them.
	/// </summary>
	[SerializeField][HideInInspector]
	protected bool m_bDestroyedByTNT = false;
	/// <summary>
	/// Each property reads and writes its field with no extra logic. CanReceiveStickSplash is the
	/// only flag here that defaults to true.
	/// </summary>
	[BtmEditorLiveTweakData("StickSplash")]
	public bool CanReceiveStickSplash
	{
		get { return m_bCanReceiveStickSplash; }
		set { m_bCanReceiveStickSplash = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanReceiveStickSplash = true;
		
	[BtmEditorLiveTweakData("DestroyedByTNT")]
	public bool DestroyedByTNT
	{
		get { return m_bDestroyedByTNT; }
		set { m_bDestroyedByTNT = value; }
	}
	
	[SerializeField][HideInInspector]
	protected bool m_bCanFall = false;
	[BtmEditorLiveTweakData("CanFall")]
	public bool CanFall
	{
		get { return m_bCanFall; }
		set { m_bCanFall = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanStickWithSameMaterial = false;
	/// <summary>
	/// This overload takes a second string, here a readable label. The three stick flags are
	/// independent: sticking to the same material, sticking to other materials, and letting other
	/// materials stick to this one.
	/// </summary>
	[BtmEditorLiveTweakData("CanStickWithSameMaterial","Stick with same material")]
	public bool CanStickWithSameMaterial
	{
		get { return m_bCanStickWithSameMaterial; }
		set { m_bCanStickWithSameMaterial = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanStickWithOtherMaterial = false;
	[BtmEditorLiveTweakData("CanStickWithOtherMaterial","Stick like slime")]
	public bool CanStickWithOtherMaterial
	{
		get { return m_bCanStickWithOtherMaterial; }
		set { m_bCanStickWithOtherMaterial = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanStickOtherMaterials = false;
	[BtmEditorLiveTweakData("CanStickOtherMaterials","Allow to be stick by slime")]
	public bool CanStickOtherMaterials
	{
		get { return m_bCanStickOtherMaterials; }
		set { m_bCanStickOtherMaterials = value; }
	}
	
	[SerializeField][HideInInspector]
	protected bool m_bCanBurn = false;
	[BtmEditorLiveTweakData("CanBurn")]
	public bool CanBurn
	{
		get { return m_bCanBurn; }
		set { m_bCanBurn = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanFly = false;
	[BtmEditorLiveTweakData("CanFly")]
	public bool CanFly
	{
		get { return m_bCanFly; }
		set { m_bCanFly = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanBeCollected = false;
	[BtmEditorLiveTweakData("CanBeCollected")]
	public bool CanBeCollected
	{
		get { return m_bCanBeCollected; }
		set { m_bCanBeCollected = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanBeBeamCollected = false;
	/// <summary>
	/// The tweak key here differs from the property name, so anything that matches on the key must
	/// use this exact string.
	/// </summary>
	[BtmEditorLiveTweakData("CanBeBeamCollectedForced")]
	public bool CanBeBeamCollected
	{
		get { return m_bCanBeBeamCollected; }
		set { m_bCanBeBeamCollected = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanBeMagnetAttracted = false;
	[BtmEditorLiveTweakData("CanBeMagnetAttracted")]
	public bool CanBeMagnetAttracted
	{
		get { return m_bCanBeMagnetAttracted; }
		set { m_bCanBeMagnetAttracted = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanPlayerPassThrough = false;
	[BtmEditorLiveTweakData("CanPlayerPassThrough")]
	public bool CanPlayerPassThrough
	{
		get { return m_bCanPlayerPassThrough; }
		set { m_bCanPlayerPassThrough = value; }
	}
	
	[SerializeField][HideInInspector]
	protected bool m_bCanBeDestroyedBySlide = false;
	[BtmEditorLiveTweakData("CanBeDestroyedBySlide")]
	public bool CanBeDestroyedBySlide
	{
		get { return m_bCanBeDestroyedBySlide; }
		set { m_bCanBeDestroyedBySlide = value; }
	}

	[SerializeField][HideInInspector]
	protected bool m_bCanBeDestroyedByCanonSlide = false;
	[BtmEditorLiveTweakData("CanBeDestroyedByCanonSlide")]
	public bool CanBeDestroyedByCanonSlide
	{
		get { return m_bCanBeDestroyedByCanonSlide; }
		set { m_bCanBeDestroyedByCanonSlide = value; }
	}
}

/// <summary>
/// The palette is generic over its item type and the enum used to pick an item.
/// </summary>
public class BtmMaterialPalette : PaletteTemplate<BtmMaterialPaletteItem,eMaterial>
{
	public bool CanReceiveStickSplash( eMaterial _material ) 
	{
		// GetItem receives the material's underlying integer value, so a material whose value is 3
		// asks for item 3.
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanReceiveStickSplash;
	}


	public bool CanBeDestroyedByTNT( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.DestroyedByTNT;
	}

	public bool CanFall( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanFall;
	}

	/// <summary>
	/// CanStick reads only the same-material flag. The other-material stick flags have their own
	/// accessors below.
	/// </summary>
	public bool CanStick( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanStickWithSameMaterial;
	}

	public bool CanFly( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanFly;
	}

	public bool CanBeCollected( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanBeCollected;
	}

	public bool CanBeBeamCollected( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanBeBeamCollected;
	}

	public bool CanStickOtherMaterials( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanStickOtherMaterials;
	}

	public bool CanStickWithOtherMaterial( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanStickWithOtherMaterial;
	}

	public bool CanBurn( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanBurn;
	}

	public bool CanBeMagnetAttracted( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanBeMagnetAttracted;
	}

	public bool CanPlayerPassThrough( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanPlayerPassThrough;
	}

	/// <summary>
	/// Slide and canon-slide destruction are separate flags, so a material can allow one without
	/// the other.
	/// </summary>
	public bool CanBeDestroyedBySlide( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanBeDestroyedBySlide;
	}

	public bool CanBeDestroyedByCanonSlide( eMaterial _material ) 
	{
		BtmMaterialPaletteItem mat = GetItem((int)_material);
		return mat.CanBeDestroyedByCanonSlide;
	}
}
