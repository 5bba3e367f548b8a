/*
 * Drives an oriented, switch-powered laser emitter. It owns one LaserTrail, which Init creates,
 * Start attaches toward the neighbour cell of the block's direction, and LateUpdateManaged grows
 * while the block stands and is either activated or the trail still needs to expand. Activation
 * changes turn the trail and a looping origin feedback on or off. The three impact effects live in
 * static instances, so every laser block reuses the objects that the first initialised block with
 * a prefab created. The per-direction Vector4 offsets are pushed to the trail whenever one is
 * tweaked or the base is attached.
 */
using UnityEngine;

public class BtmBlockLaserBase : OrientedBlockWithSwitchElectricBase
{
    public Material m_laserMaterial;
    public Vector3 m_laserOriginOffset;
    
    public BeamImpact BeamImpactStartPrefab;
    public BeamImpact BeamImpactEndPrefab;
    public BeamImpact BeamImpactCrossPrefab;
    
    /// <summary>
    /// These are shared by every laser block. Each is instantiated once and deactivated right away,
    /// and later blocks reuse it instead of creating their own.
    /// </summary>
    protected static BeamImpact BeamImpactStartInstance = null;
    protected static BeamImpact BeamImpactEndInstance = null;
    protected static BeamImpact BeamImpactCrossInstance = null;
    
    private LaserTrail m_baseTrail = null;
    private FeedbackManager.LoopInstance m_feedbackInstance = null;
    
    [SerializeField][HideInInspector] private Color m_rayColor = Color.white;
    [BtmEditorLiveTweakData("RayColor")]
    public  Color RayColor    { get { return m_rayColor; } set {
        // Only a real change is forwarded to the trail. m_baseTrail is created in Init, so this
        // setter expects Init to have run.
        if (value != m_rayColor) {
            m_rayColor = value;
            m_baseTrail.SetColor(value);
        }
    } }
    
    /// <summary>
    /// There is one trail offset per facing, and _updateOffset applies only the one that matches
    /// m_direction. Each setter calls it so that live tweaks show at once.
    /// </summary>
    [HideInInspector][SerializeField] private Vector4 m_offsetN = Vector4.zero;
    [BtmEditorLiveTweakData("OffsetN")]
    public  Vector4 OffsetN { get { return m_offsetN; } set { m_offsetN = value; _updateOffset(); } }
    
    [SerializeField][HideInInspector] private Vector4 m_offsetS = Vector4.zero;
    [BtmEditorLiveTweakData("OffsetS")]
    public  Vector4 OffsetS { get { return m_offsetS; } set { m_offsetS = value; _updateOffset(); } }
    
    [HideInInspector][SerializeField] private Vector4 m_offsetE = Vector4.zero;
    [BtmEditorLiveTweakData("OffsetE")]
    public  Vector4 OffsetE { get { return m_offsetE; } set { m_offsetE = value; _updateOffset(); } }
    
    [SerializeField][HideInInspector] private Vector4 m_offsetW = Vector4.zero;
    [BtmEditorLiveTweakData("OffsetW")]
    public  Vector4 OffsetW { get { return m_offsetW; } set { m_offsetW = value; _updateOffset(); } }
    
    public override void Start()
    {
        // Outside edit mode, the trail is attached and the current activation state is applied
        // before the base Start runs. In edit mode the laser stays unattached and off.
        if (m_level != null && !m_level.IsInEditMode())
        {
            _attachBase();
            _onActivatedChanged();
        }   
        
        base.Start();
    }
    
    public override void Init()
    {
        base.Init();
        
        // Each impact instance is created only if no earlier block created it and this block has
        // the matching prefab assigned.
        if (BeamImpactEndInstance == null && BeamImpactEndPrefab != null)
        {
            BeamImpactEndInstance = Instantiate(BeamImpactEndPrefab) as BeamImpact;
            BeamImpactEndInstance.gameObject.SetActive(false);
        }
        
        if (BeamImpactCrossInstance == null && BeamImpactCrossPrefab != null)
        {
            BeamImpactCrossInstance = Instantiate(BeamImpactCrossPrefab) as BeamImpact;
            BeamImpactCrossInstance.gameObject.SetActive(false);
        }
        
        if (BeamImpactStartInstance == null && BeamImpactStartPrefab != null)
        {
            BeamImpactStartInstance = Instantiate(BeamImpactStartPrefab) as BeamImpact;
            BeamImpactStartInstance.gameObject.SetActive(false);
        }
        
        // The trail is built here, before Start's _attachBase uses it, and it starts with the
        // serialized ray colour.
        m_baseTrail = new LaserTrail(this, m_rayColor, BtmMain.Instance.GameplayTable.LaserTrailWidth * 1.0f);
        m_baseTrail.SetMaterial(m_laserMaterial);
        m_baseTrail.SetUvScale(BtmMain.Instance.GameplayTable.LaserTrailUvScale);
        
        m_baseTrail.SetImpact(BeamImpactCrossInstance, BeamImpactEndInstance, BeamImpactStartInstance);
        
        // Every laser starts powered off. Start then applies the real activation state outside
        // edit mode.
        _powerOff();
        
        if (m_level != null && !m_level.IsInEditMode())
        {
            // The block is registered for LateUpdateManaged, where the trail grows, only in play
            // mode.
            m_level.BlockManager.AddToLateUpdateManaged(this);
        }
    }
    
    public override float EvalutateDistance(AudioNode _node)
    {
        // Audio distance is measured to the trail. Without a trail the block reports
        // float.MaxValue, the farthest possible.
        if (m_baseTrail != null)
            return m_baseTrail.EvaluateDistance(_node);

        return float.MaxValue;
    }
    
    public override void LateUpdateManaged()
    {
        // Nothing grows while the frozen delta time is zero. A deactivated laser still expands
        // while the trail reports NeedExpands, so the trail keeps updating for as long as it asks
        // to.
        if (BtmTime.frozenDeltaTime > 0)
        {
            if (Standing)
            {
                if (Activated || m_baseTrail.NeedExpands)
                {
                    m_baseTrail.Expands();
                }
            }
        }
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
        
        // The central link sprite is visible only while the laser is activated.
        m_linksCentralSprite.Visible = Activated;
    }
    
    protected override void _onDirectionChanged()
    {
        base._onDirectionChanged();
        
        // The animation name is looked up by the single direction bit (1 shifted by the direction
        // value), with "_output" appended.
        m_linksCentralSprite.Play(ActorBase.AnimLinkDictionnary[1 << (byte)(m_direction)] + "_output");
    }
    
    protected void _attachBase()
    {
        // Neighbour gives the x,y step for a direction id, and the trail is attached to leave this
        // block along that step.
        int dirId = (int)m_direction;
        int dirx = Neighbour[dirId, 0];
        int diry = Neighbour[dirId, 1];
        
        m_baseTrail.Attach(this, dirx, diry);
        
        _updateOffset();
    }
    
    protected void _powerOn()
    {
        // In edit mode powering on does nothing. The origin feedback loop starts only when none is
        // held, and it is kept in m_feedbackInstance until _powerOff stops it.
        if (m_level != null && m_level.IsInEditMode())
            return;
        
        m_baseTrail.Active = true;
        
        if (m_feedbackInstance == null && m_level != null && !m_level.IsInEditMode() )
        {
            // The feedback is placed at the origin offset transformed by transformPos, with the
            // block's rotation.
            Vector3 pos = transformPos(m_laserOriginOffset);
            m_feedbackInstance = Manager.feedback.play(FeedbackBank.block.laserOrigin, getScreen(), pos, rotation, this);
        }   
    }
    
    protected void _powerOff()
    {
        m_baseTrail.Active = false;
        
        if (m_feedbackInstance != null) { Manager.feedback.stop(ref m_feedbackInstance); }
    }
    
    protected void _updateOffset()
    {
        // Until both the trail and its inner Trail exist, offset changes have no effect. A
        // direction outside the four cases leaves the current offset unchanged.
        if (m_baseTrail == null || m_baseTrail.Trail == null)
            return;
        
        switch (m_direction)
        {
            case eDirection.North:  m_baseTrail.Trail.SetOffset(m_offsetN); break;
            case eDirection.South:  m_baseTrail.Trail.SetOffset(m_offsetS); break;
            case eDirection.East:   m_baseTrail.Trail.SetOffset(m_offsetE); break;
            case eDirection.West:   m_baseTrail.Trail.SetOffset(m_offsetW); break;
        }
    }
}
