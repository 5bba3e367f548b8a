/*
 * Chains colors down the hierarchy: each element multiplies its own color by the combined color of
 * its nearest MasterColor ancestor. That ancestor is found in Awake and again when ancestors
 * change. Fades animate the local color from a coroutine, and updateColor is the hook subclasses
 * use to push the result to visuals.
 */
using System.Collections;
using UnityEngine;


public abstract class BaseSlaveColor : BaseMonoBehaviour
{
    private BaseSlaveColor parent;
    
    [ColorAlpha]
    public Color color = Color.white;

    public Color combinedColor
    {
        get
        {
            // The product is taken through every ancestor level; e.g. a parent combined alpha of
            // 0.5 times an own alpha of 0.5 gives 0.25.
            return parent ? parent.combinedColor * color : color;
        }
    }


    protected virtual void findParentColor()
    {
        parent = getComponentInAncestors<MasterColor>();
    }

    protected static void setParentColor(BaseSlaveColor _child, BaseSlaveColor _parent)
    {
        _child.parent = _parent;
    }

    protected virtual void Awake()
    {
        findParentColor();
    }

    protected void onAncestorChanged()
    {
        findParentColor();
    }


    public void fadeIn(float _duration, float _toAlpha = 1)
    {
        fade(_duration, 0, _toAlpha);
    }

    public void fadeOut(float _duration, float _fromAlpha = 1)
    {
        fade(_duration, _fromAlpha, 0);
    }

    public void fade(float _duration, float _fromAlpha, float _toAlpha)
    {
        StartCoroutine(fadeCoroutine(_duration, _fromAlpha, _toAlpha));
    }

    /// <summary>
    /// With a zero duration the loop is skipped and the target is set directly. With a duration of
    /// 2, at t equal to 1 the value is halfway.
    /// </summary>
    private IEnumerator fadeCoroutine(float _duration, float _fromAlpha, float _toAlpha)
    {
        color.a = _fromAlpha;
        updateColor();

        float oneOverDuration = 1 / _duration;
        for (float t = 0; t < _duration; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(_fromAlpha, _toAlpha, t * oneOverDuration);
            yield return null;
        }
        color.a = _toAlpha;
    }
    
    /// <summary>
    /// Unlike the alpha overload, this stops the component's other coroutines first, so a new color
    /// fade replaces a running one.
    /// </summary>
    public void fade(float _duration, Color _fromColor, Color _toColor)
    {
        StopAllCoroutines();
        StartCoroutine(fadeCoroutine(_duration, _fromColor, _toColor));
    }
    
    private IEnumerator fadeCoroutine(float _duration, Color _fromColor, Color _toColor)
    {
        color = _fromColor;
        updateColor();

        float oneOverDuration = 1 / _duration;
        for (float t = 0; t < _duration; t += Time.deltaTime)
        {
            color = Color.Lerp(_fromColor, _toColor, t * oneOverDuration);
            yield return null;
        }
        color = _toColor;
    }
    
    protected virtual void updateColor() {}
}
