using UnityEngine;

/// <summary>
/// Gives the NGUI label of its object the combined color of the menu element that owns it.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(UILabel))]
public class UILabelSlave : BaseSlaveColor
{
    private UILabel label;

    private BaseSlaveColor _parentColor;

    public BaseSlaveColor parentColor
    {
        get { return _parentColor; }
        set
        {
            _parentColor = value;
            // The new parent is linked at once, without waiting for findParentColor.
            setParentColor(this, value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        label = GetComponent<UILabel>();
    }

    protected override void findParentColor()
    {
        // An assigned parent takes precedence over the lookup done by the base class.
        if (_parentColor) setParentColor(this, _parentColor);
        else base.findParentColor();
    }

    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor, so the label colour updates there too.
    /// </summary>
    protected void Update()
    {
        updateColor();
    }

    protected override void updateColor()
    {
        label.color = combinedColor;
    }
}
