/*
 * Runs a fan block that owns a BtmWindArea. The fan starts and stops the wind when its activation
 * changes, and passes block-move handling through to the wind area. In play mode Start registers
 * the fan with the block manager, whose LateUpdateManaged updates the wind and pulses the visual
 * scale. While the fan is standing it is listed as a fan source. A looping sound plays while it is
 * powered, and audio distance is measured along the wind trail.
 */
using System;
using System.Linq;
using UnityEngine;

public class BtmBlockFan : OrientedBlockWithSwitchElectricBase, IBlockMoveHandler
{
    /// <summary>
    /// Light sprite position and rotation tables, indexed by (int)m_direction in
    /// _onDirectionChanged.
    /// </summary>
    private static Vector3[] Offsets = new Vector3[] {new Vector3(0.2619964f, 0.07528633f, -0.01f) ,
                                                      new Vector3(0.07681917f, -0.4383371f, -0.01f),
                                                      new Vector3(-0.08431119f, -0.0847455f, -0.01f),
                                                      new Vector3(0.4270487f, -0.2725105f, -0.01f)};

    private static Vector3[] AngleOffsets = new Vector3[] {new Vector3(0f, 0f, 0f) ,
                                                           new Vector3(0f, 0f, 180f),
                                                           new Vector3(0f, 0f, 90f),
                                                           new Vector3(0f, 0f, -90f)};

    public CircleTrailItem CircleTrailItem;
    public tk2dAnimatedSprite LightSprite;
    public Material m_windMaterial;
    public BeamImpact BeamImpactEndPrefab;
    
    [HideInInspector]
    [SerializeField]
    private Color m_windColor = Color.white;

    private BtmWindArea m_windArea;

    [SerializeField]
    protected int m_maxRange;

    private FeedbackManager.LoopInstance m_feedbackInstance;
    
    /// <summary>
    /// All three block-move handler calls are passed straight to the wind area built in Awake.
    /// </summary>
    void IBlockMoveHandler.UpdateHandleBlockMoveArea()
    {
        m_windArea.UpdateHandleBlockMoveArea();
    }

    bool IBlockMoveHandler.CanHandleBlockMove(BtmBlockBase _block, MoveInfo _moveInfo, out int _dirx, out int _diry)
    {
        return m_windArea.CanHandleBlockMove(_block, _moveInfo, out _dirx, out _diry);
    }

    void IBlockMoveHandler.HandleBlockMove(BtmBlockBase _block, int _dirx, int _diry)
    {
        m_windArea.HandleBlockMove(_block, _dirx, _diry);
    }

    [BtmEditorLiveTweakDataAttribute("WindColor")]
    public Color WindColor
    {
        get
        {
            return m_windColor;
        }
        set
        {
            // Changes reach the wind area only after Awake has created it. An earlier value is
            // picked up by the constructor.
            if (value != m_windColor)
            {
                m_windColor = value;
                if (m_windArea != null)
                {
                    m_windArea.SetColor(value);
                }
            }
        }
    }

    [BtmEditorData("MaxWindRange", "Range of the wind")]
    public int MaxWindRange
    {
        get
        {
            return m_maxRange;
        }
        set
        {
            _setMaxRange(value);
        }
    }

    /// <summary>
    /// The wind area is built with the current direction, range and colour, and starts stopped. It
    /// runs only after an activation change powers the fan on.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        float blockScale = BtmMain.Instance.GameplayTable.WindTrailUvScale * 1.00f;
        m_windArea = new BtmWindArea(this, blockScale, m_direction, MaxWindRange, m_windColor, this.CircleTrailItem);
        _setWindDir(m_direction);
        m_windArea.Stop();
        m_windArea.SetMaterial(m_windMaterial);
        m_windArea.SetUvScale(BtmMain.Instance.GameplayTable.WindTrailUvScale);
    }

    public override void Start()
    {
        base.Start();
        if (m_level != null && !m_level.IsInEditMode())
        {
            // Both the managed late update and the block-move handling are registered only outside
            // edit mode.
            m_level.BlockManager.AddToLateUpdateManaged(this);
            m_level.BlockManager.AddBlockMoveHandler(this);
        }
        _updateLightOnOff(Activated);

    }

    protected override void _showActivationElements(bool _bActivated)
    {      
        base._showActivationElements(_bActivated);
        _updateLightOnOff(_bActivated);
    }

    private void _updateLightOnOff(bool _bActivated)
    {
        LightSprite.Play(_bActivated ? "light_on" : "light_off");
    }

    protected override void _onDirectionChanged()
    {
        base._onDirectionChanged();

        _setWindDir(m_direction);

        int dirId = (int)m_direction;
        LightSprite.transform.localPosition = Offsets[dirId];
        LightSprite.transform.localEulerAngles = AngleOffsets[dirId];
    }

    protected override void _onActivatedChanged()
    {
        base._onActivatedChanged();

        if (Activated)
        {
            _powerOn();
        }
        else
        {
            _powerOff();
        }

        _updateLightOnOff(Activated);
        _updateScale(true);
    }

    protected void _powerOn()
    {
        // The wind starts in every mode, but the sound loop is started only in play mode and only
        // when none is already running.
        m_windArea.Start();

        if (m_feedbackInstance == null 
            && m_level != null && !m_level.IsInEditMode() 
            )
        {
            m_feedbackInstance = Manager.feedback.play(FeedbackBank.block.blockFanLoop, getScreen(), position, rotation, this);
        }
    }

    protected void _powerOff()
    {
        m_windArea.Stop();

        if (m_feedbackInstance != null)
        {
            // Passed by reference so the stored loop handle can be reset, which allows the next
            // power-on to start a new loop.
            Manager.feedback.stop(ref m_feedbackInstance);
        }
    }
    
    /// <summary>
    /// Entering the standing state adds the fan as a fan source, and leaving it removes the fan.
    /// Other transitions change nothing.
    /// </summary>
    protected override void _onStateChange(BtmBlockBase.eBlockState _previousState, BtmBlockBase.eBlockState _nextState)
    {
        if (m_level != null)
        {
            if (_nextState == BtmBlockBase.eBlockState.BS_Standing)
            {
                m_level.BlockManager.AddToFanSource(this);
            }
            else if (_previousState == BtmBlockBase.eBlockState.BS_Standing)
            {
                m_level.BlockManager.RemoveFromFanSource(this);
            }
        }
    }

    public override void LateUpdateManaged()
    {
        if (m_windArea != null)
        {
            m_windArea.Update();
        }
        _updateScale();
    }

    /// <summary>
    /// Returns float.MaxValue when the fan is off the current screen or its wind reaches no actor.
    /// Otherwise the distance is measured from the trail between the fan and the reached actor.
    /// </summary>
    public override float EvalutateDistance(AudioNode _node)
    {
        if (m_level == null || !m_level.CurrentScreen.Contains(x,y))
        {
            return float.MaxValue;
        }

        // note: grotesque, i know. i just don't want to modify AudioNode interface for this specific use.
        Psychobot psy = m_level.Main.MainPlayer;

        float distance;
        if (m_windArea != null && m_windArea.Visible && m_windArea.ReachedActor != null)
        {
            distance = ActorBase.DistanceFromTrail(_node, x, y, m_windArea.ReachedActor.x, m_windArea.ReachedActor.y, Direction, psy);
        }
        else
        {
            distance = float.MaxValue;
        }

        return distance;
    }

    /// <summary>
    /// A forced reinit, used on each activation change, restores a scale of one. While deactivated,
    /// the scale is left as it is.
    /// </summary>
    private void _updateScale(bool _bForceReinit = false)
    {
        if (_bForceReinit)
        {
            VisualBase.transform.localScale = Vector3.one;
            return;
        }

        if (!Activated)
        {
            return;
        }

        // amplitude swings between -1 and 1, so amplitude2 = 1 - amplitude swings between 0 and 2
        // before each is scaled per axis.
        float amplitude = Mathf.Sin(Time.time *
            BtmGameplayTable.Current.BlockFanShakeSpeed);

        float amplitude2 = 1f - amplitude;

        Vector2 amp = BtmGameplayTable.Current.BlockFanShakeAmplitudeXY;

        amplitude *= amp.x;
        amplitude2 *= amp.y;

        // shake
        if (m_diry != 0)
        {
            VisualBase.transform.localScale = new Vector3(1f + amplitude2, 1f + amplitude, 1f);
        }
        else
        {
            VisualBase.transform.localScale = new Vector3(1f + amplitude, 1f + amplitude2, 1f);
        }
    }

    protected void _setWindDir(eDirection _dir)
    {
        if (m_windArea != null)
        {
            m_windArea.SetDir(_dir);
        }
    }

    protected void _setMaxRange(int _value)
    {
        m_maxRange = _value;
        if (m_windArea != null)
        {
            m_windArea.SetMaxRange(_value);
        }
    }
}
