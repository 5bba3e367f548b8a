using UnityEngine;

// The decoration prefabs that dress blocks and the HUD (fire on burning wood, the inventory background), by eDecoBranch slot.
public class BtmBlockDecorationPalette : PaletteTemplate<GameObject, eDecoBranch>
{
}
