/*
 * Tints every tk2dSprite under the actor, including inactive ones, with the combined color, and
 * can switch the actor off when it is transparent.
 */
using UnityEngine;


[ExecuteInEditMode]
public class MenuActor : BaseMenuElement
{
    public ActorBase actor;

    private tk2dSprite[] sprites;
    
    protected override void Awake()
    {
        findParentColor();
        sprites = actor.getComponentsInChildren<tk2dSprite>(true);
    }
    
    protected override void updateColor()
    {
        var _combinedColor = combinedColor;
        // An alpha at or below 1e-6 counts as invisible, and the sprites then keep their last
        // color.
        bool enable = _combinedColor.a > 1e-6f;
        if (enable)
        {
            applyColor(_combinedColor);
        }
        if (disableGameObject)
        {
            actor.gameObject.SetActive(enable);
        }
    }

    private void applyColor(Color _combinedColor)
    {
        for (int i = 0; i < sprites.Length; ++i)
        {
            var spr = sprites[i];
            spr.color = _combinedColor;
        }
    }
}
