/*
 * Links a PlaneXY sprite's colour to this menu element and, when disableGameObject is set,
 * deactivates the sprite object once its combined alpha is effectively zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MenuSprite : BaseMenuElement
{
    public PlaneXY sprite;

    protected override void Awake()
    {
        base.Awake();
        sprite.setParentColor(this);
    }

    protected override void updateColor()
    {
        if (disableGameObject)
        {
            bool active = combinedColor.a > 0.000001f;
            sprite.gameObject.SetActive(active);
        }
    }
}
