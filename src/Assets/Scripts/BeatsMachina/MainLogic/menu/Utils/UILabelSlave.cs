using UnityEngine;

/// <summary>
/// Gives an NGUI label of the menus the combined color of the menu element that owns it.
/// </summary>
[ExecuteInEditMode]
public class UILabelSlave : BaseSlaveColor
{
    public UILabel label;

    private BaseSlaveColor _parentColor;

    public BaseSlaveColor parentColor
    {
        get { return _parentColor; }
        set
        {
            _parentColor = value;
            setParentColor(this, value);
        }
    }

    protected override void findParentColor()
    {
        if (_parentColor) setParentColor(this, _parentColor);
        else base.findParentColor();
    }

    protected void Update()
    {
        updateColor();
    }

    protected override void updateColor()
    {
        label.color = combinedColor;
    }
}
