/*
 * A HUD button is built from either a plain quad background or an animated sprite, with a centred
 * text label, and is sized and placed in percentages of the HUD. The constructor builds both
 * visuals, switches to the animated background when a model is given, and then sizes them through
 * ChangeSize. OnInputDown hit-tests a press against the button's rectangle and calls the
 * registered callback. Toggle buttons switch between two named animations on the animated sprite.
 * Animated sprite models are cached in a static dictionary by prefab name and shared by all
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class BtmMenuButton : BtmHudItem
{
    public delegate void OnInputDownDelegate(BtmMenuButton _btn);

    protected BtmSprite m_background;
    protected tk2dAnimatedSprite m_backgroundAnim;
    protected TextMesh m_textMesh;

    protected BtmMenuButton.OnInputDownDelegate m_inputDownCallback;

    protected bool m_bToggleButton;
    protected int m_toggleId;
    protected string m_text = string.Empty;
    protected Vector2 m_size = Vector2.zero;
    /// <summary>
    /// Slot 0 holds the on animation and slot 1 the off one, matching m_toggleId.
    /// </summary>
    protected string[] m_toggleAnim = new string[2];
    /// <summary>
    /// Shared across every button and keyed by prefab name, so the first prefab registered under a
    /// name is the one later instantiated for that name.
    /// </summary>
    protected static Dictionary<string, GameObject> m_AnimatedSpriteModels = new Dictionary<string, GameObject>(10);

	public BtmMenuButton(BtmHud _hud, BtmHudItem _parent, float _percentW, float _percentH, GameObject _backgroundModelOrNil) : base("button", _hud, _parent)
    {
		m_background = BtmSprite.CreateBtmSprite("background", m_root, null);
		m_background.SetLayer(m_root.layer);
		m_background.z = _hud.GetDepth(1);

        m_textMesh = UnityEngine.Object.Instantiate(_hud.Main.m_PrefabText) as TextMesh;
        m_textMesh.alignment = TextAlignment.Center;
        m_textMesh.anchor = TextAnchor.MiddleCenter;
        m_textMesh.transform.parent = m_background.RootTR;
        Vector3 vPos = Vector3.zero;
        // A small z offset keeps the label off the background's plane.
        vPos.z = -.0001f;
        m_textMesh.transform.localPosition = vPos;
        m_textMesh.text = string.Empty;

        // Makes sure the text has a renderer, because show and hide toggle it directly.
        if (m_textMesh.renderer == null)
            m_textMesh.gameObject.AddComponent<MeshRenderer>();

        InputListener = true;

        // With an animated model, the plain quad stays hidden while the animated sprite exists,
        // and the label starts hidden until _onShow.
        if (_backgroundModelOrNil != null)
        {
            SetAnimatedBackground(_backgroundModelOrNil);
            m_background.Visible = false;
            m_textMesh.renderer.enabled = false;
        }
        ChangeSize(_percentW, _percentH);
    }

    public bool ToggleOn
    {
        // True only for toggle buttons in the on state (id 0).
        get { return m_bToggleButton && m_toggleId == 0; }
    }
    public BtmMenuButton.OnInputDownDelegate InputDownCallback
    {
        get { return m_inputDownCallback; }
        set { m_inputDownCallback = value; }
    }

    public void SetToggleProperty(bool _bToggleButton, string _onAnimOrNil, string _offAnimOrNil)
    {
        m_bToggleButton = _bToggleButton;
        m_toggleAnim[0] = _onAnimOrNil;
        m_toggleAnim[1] = _offAnimOrNil;
        // A toggle button therefore starts on and a plain one starts off, and the callback is not
        // fired.
        Toggle(_bToggleButton, false);
    }
    /// <summary>
    /// Requires an animated background; a null animation name falls back to clip 0.
    /// </summary>
    public void Toggle(bool _bOn, bool _bTriggerCallback = false)
    {
        m_toggleId = (_bOn ? 0 : 1);
        if (m_toggleAnim[m_toggleId] != null)
        {
            m_backgroundAnim.Play(m_toggleAnim[m_toggleId]);
        }
        else
        {
            m_backgroundAnim.Play(0);
        }

        if (_bTriggerCallback && m_inputDownCallback != null)
            m_inputDownCallback(this);
    }

    public void SetAnimatedBackground(GameObject _prefabModel)
    {
        GameObject prefabModel = null;
        // An existing cache entry with the same name takes precedence over the passed prefab.
        if (!m_AnimatedSpriteModels.TryGetValue(_prefabModel.name, out prefabModel))
        {
            prefabModel = _prefabModel;
            if (prefabModel != null)
            {
                m_AnimatedSpriteModels.Add(_prefabModel.name, prefabModel);
            }
        }

        // Any previous animated instance is destroyed before the new one replaces it.
        if (m_backgroundAnim != null)
        {
            GameObject gao = m_backgroundAnim.gameObject;
            UnityEngine.Object.Destroy(gao);
            m_backgroundAnim = null;
        }

		if (prefabModel != null)
        {
            GameObject gao = UnityEngine.Object.Instantiate(prefabModel) as GameObject;
            m_backgroundAnim = gao.GetComponent<tk2dAnimatedSprite>();
            gao.layer = m_root.layer;
            gao.transform.parent = m_rootTR;
            Vector3 vPos = Vector3.zero;
            vPos.z = m_hud.GetDepth(1);
            gao.transform.localPosition = vPos;
        }
    }
	
	public void AddAnimtedBackgroundAnim(string _animName, bool _bDirectPlay) { }
    public void SetBackgroundColor(Color _color)
    {
        m_background.SetColor(_color);
    }
    public void SetPosition(float _percX, float _percY)
    {
        Vector3 vTemp = RootTR.localPosition;
        // Percent 0..100 maps to the HUD's centred coordinates: with width 800 and _percX 25, x =
        // 200 - 400 = -200.
        vTemp.x = m_hud.Width * _percX * .01f - m_hud.Width * .5f;
        vTemp.y = m_hud.Height * _percY * .01f - m_hud.Height * .5f;
        RootTR.localPosition = vTemp;
    }

    public string Text
    {
        get { return m_text; }
        set
        {
            if (m_text != value)
            {
                m_text = value;
                m_textMesh.text = value;
            }
        }
    }
    public void ChangeSize(float _percentageW, float _percentageH)
    {
        // Example: a HUD of 800x600 with 10% and 0% gives 80x0; the zero side then copies the
        // other, giving an 80x80 square.
        m_size.x = _percentageW * m_hud.Width * .01f;
        m_size.y = _percentageH * m_hud.Height * .01f;

        if (m_size.x <= 0)
            m_size.x = m_size.y;
        if (m_size.y <= 0)
            m_size.y = m_size.x;

		// simple background graphics is simple quad.
		m_background.LoadGraphics(m_size.x, m_size.y, m_background.GetColor());
        if (m_backgroundAnim != null)
            m_backgroundAnim.sizew = Mathf.Min(m_size.x * 2f, m_size.y * 2f);
    }

    public override void OnInputDown(float _hudx, float _hudy)
    {
        // Hidden buttons, and buttons without a callback, ignore input.
        if (Visible && m_inputDownCallback != null)
        {
            float w = m_size.x * .5f;
            float h = m_size.y * .5f;
            Vector3 vPos = m_rootTR.localPosition;
            // The inequalities are strict: the press must lie inside the half-width, half-height
            // box around the button centre, and a press exactly on the edge misses. With size
            // 80x40 at (0,0), a press at (39,19) hits and one at (40,0) does not.
            if (vPos.x > _hudx - w && vPos.x < _hudx + w &&
                vPos.y > _hudy - h && vPos.y < _hudy + h)
            {
                m_inputDownCallback(this);
            }
        }
    }
    /// <summary>
    /// Shows whichever background is in use plus the label; _onHide mirrors it.
    /// </summary>
    protected override void _onShow()
    {
        if (m_backgroundAnim == null)
            m_background.Visible = true;
        else
            m_backgroundAnim.Visible = true;

        m_textMesh.renderer.enabled = true;
    }
    protected override void _onHide()
    {
        if (m_backgroundAnim == null)
            m_background.Visible = false;
        else
            m_backgroundAnim.Visible = false;

        m_textMesh.renderer.enabled = false;
    }
}
