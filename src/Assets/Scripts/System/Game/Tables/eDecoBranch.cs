// The slots of the decoration palette (BtmGameplayTable.m_decorationPalette): prefabs that dress blocks and the HUD.
public enum eDecoBranch
{
	Fire,						// the flames on burning wood (WoodMaterialBehavior asks Fire)
	/// <summary>
	/// The background prefab shown behind the inventory in the HUD.
	/// </summary>
	HUDInventoryBackground,
}
