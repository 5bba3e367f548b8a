/*
 * Makes this element the label's color parent and hides the label object when the combined alpha
 * is near zero.
 */
using UnityEngine;


[ExecuteInEditMode]
public class MenuLabel : BaseMenuElement
{
    public UILabelSlave label;

    
    protected override void Awake()
    {
        base.Awake();
        label.parentColor = this;
    }

    protected override void updateColor()
    {
        if (disableGameObject)
        {
            bool enable = combinedColor.a > 1e-6f;
            label.gameObject.SetActive(enable);
        }
    }
}
