/*
 * Tilts a breakable block by a small start angle taken from noise at its position, plus a wobble
 * that all instances share, and breaks the block when it gains input focus. The wobble lives in
 * static arrays that the first instance to update each frame advances; each block then reads the
 * slot for its column. Gaining focus only raises a flag. The next Update marks a rewind keyframe,
 * plays the break feedback, recolours its particles and destroys the block.
 */
using UnityEngine;

public class BtmBlockManualBreak : BtmBlockBase
{

    const float MaxAngle = 4.0f;



    public tk2dSprite ColorSprite;
    public tk2dSprite BreakSprite;

    [SerializeField]
    [HideInInspector]
    protected Color m_mainColor;

    [BtmEditorData("ColorMain")]
    public Color MainColor
    {
        get { return m_mainColor; }
        set
        {
            // For the hand-breakable material the colour is frozen: the setter returns without
            // touching the field or the sprite.
            if (Material == eMaterial.HandBreakable)
            {
                return;
            }

            if (m_mainColor != value)
            {
                m_mainColor = value;
                ColorSprite.color = value;
            }
        }
    }

    float angleOffset;
    float m_startAngleZ;
    bool m_bBreakThisFrame = false;

    public override void Start()
    {
        base.Start();
        // Mathf.Lerp clamps its third argument to 0..1, so whatever the noise returns, the start
        // tilt stays within -4..4 degrees; a noise value of 0.5 gives 0.
        m_startAngleZ = Mathf.Lerp(-MaxAngle, MaxAngle, Perlin.SimplexNoise.Generate(x, y)); 
       
        _updateAngle();
    }

    void _updateAngle()
    {
        Vector3 euler = VisualBase.localEulerAngles;
        euler.z = m_startAngleZ + angleOffset;
        VisualBase.localEulerAngles = euler;
    }

    /// <summary>
    /// Shared by every instance: twenty offset slots, their curve times, how many slots are active,
    /// and the frame they were last advanced.
    /// </summary>
    static int ReseterIndex = 0;
    static float[] AngleOffsetsTimes = new float[20];
    static float[] AngleOffsets = new float[20];
    static int AngleOffsetLastFrameUpdate = -1;

    void _updateOffsetAngle()
    {
        // Only the first instance to get here in a frame advances the shared arrays; the rest just
        // read them.
        if (AngleOffsetLastFrameUpdate != Time.frameCount)
        {
            AngleOffsetLastFrameUpdate = Time.frameCount;
            for (int i = 0; i < AngleOffsetsTimes.Length; i++)
            {
                // Slots up to ReseterIndex move along the rotation curve and later slots are held
                // at zero, so the wobble sweeps across columns as the index grows.
                if (i <= ReseterIndex)
                {
                    AngleOffsetsTimes[i] += Time.deltaTime * BtmGameplayTable.Current.BlockPeterRotationSpeed;
                    AngleOffsets[i] = BtmGameplayTable.Current.BlockPeterRotationCurve.Evaluate(AngleOffsetsTimes[i]) * BtmGameplayTable.Current.BlockPeterRotationAmplitude;
                }
                else
                {
                    AngleOffsetsTimes[i] = 0f;
                    AngleOffsets[i] = 0f;
                }
            }

            float t = BtmGameplayTable.Current.BlockPeterPropagationCurve.Evaluate(Time.time * BtmGameplayTable.Current.BlockPeterPropagationSpeed);
            // Computed after the loop, so it takes effect next frame; with t clamped and 20 slots
            // the index runs 0..20, and at 20 every slot is active.
            ReseterIndex = (int)(Mathf.Lerp(0, AngleOffsetsTimes.Length, t));
        }


        // Columns 0, 20, 40 and so on share slot 0, so blocks whose columns match modulo 20 tilt
        // together.
        angleOffset = AngleOffsets[GlobalCoID % AngleOffsets.Length];
    }


    protected override void Update()
    {
        base.Update();
        _updateOffsetAngle();
        _updateAngle();

        // The break runs here, not in OnInputFocusBegin; the flag is cleared first so it runs
        // once.
        if (m_bBreakThisFrame)
        {
            m_bBreakThisFrame = false;
            BtmRewind.instance.MarkLastFrameAsKeyFrame();
            Manager.feedback.play(FeedbackBank.block.manualBreakStep2, getScreen(), position + new Vector3(0, 0, -10.0f), this);
            // Must come after the feedback is played, since it recolours the particle of the most
            // recently started one-shot feedback.
            _tweakParticleColor();
            GppDestroy();
        }
    }

    void _tweakParticleColor()
    {
        ParticleManager.OneshotInstance oneShot = Manager.feedback.GetParticleInLastStartedOneshotFeedback();
        if (oneShot != null && oneShot.particle != null)
        {
            oneShot.particle.startColor = MainColor;
        }
    }

    public override bool NeedInputFocus()
    {
        // Outside a level or in edit mode the block takes no input focus, so it cannot be broken
        // there.
        if (m_level == null || m_level.IsInEditMode())
        {
            return false;
        }

        return true;
    }
    public override void OnInputFocusBegin()
    {
        // Focus is handed straight back so the block does not hold it while the break is pending.
        if (m_level.IsInputFocus(this))
        {
            m_level.ReleaseInputFocus(this);
        }

        m_bBreakThisFrame = true;

    }

    public override void OnInputFocusEnd()
    {
    }

    public override void OnInputFocusUpdate()
    {
    }
}
