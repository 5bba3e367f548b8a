using UnityEngine;

/// <summary>
/// A flat sprite of the menus (a quad in the XY plane): its material takes the combined color of the menu element that owns
/// it.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class PlaneXY : BaseSlaveColor
{
    private BaseSlaveColor parentColor;

    public void setParentColor(BaseSlaveColor _parent)
    {
        parentColor = _parent;
        setParentColor(this, _parent);
    }

    protected override void findParentColor()
    {
        if (parentColor) setParentColor(this, parentColor);
        else base.findParentColor();
    }

    protected void Update()
    {
        updateColor();
    }

    protected override void updateColor()
    {
        renderer.material.color = combinedColor;
    }
}
