/*
 * Holds gameplay and presentation tuning values as a Unity ScriptableObject, so the numbers are
 * stored in a serialized asset rather than in code. Most values sit in protected or private fields
 * marked SerializeField and HideInInspector. Each such field is paired with a public property that
 * carries BtmEditorLiveTweakDataAttribute with a string matching the property name. The property
 * is the read/write surface; the field is what Unity saves. A few public fields, such as the move
 * speeds and the palette and settings references, are serialized and shown in the default
 * inspector directly. Code reaches the active table through the static Current property, and
 * ShallowCopy makes a field-by-field duplicate.
 */
using UnityEngine;

/// <summary>
/// Being a ScriptableObject, an instance comes from an asset or from
/// ScriptableObject.CreateInstance, not from new. The field initializers below only give the values
/// of a freshly created instance. When an existing asset loads, its saved values replace them, so
/// changing an initializer does not alter tables that are already saved.
/// </summary>
public class BtmGameplayTable : ScriptableObject
{
	/// <summary>
	/// These three are public fields with no HideInInspector, so Unity serializes them and shows
	/// them in the default inspector without SerializeField. Unlike the values below, they have no
	/// live-tweak property.
	/// </summary>
	public float moveMaxSpeed = 5.0f;
	public float moveAcceleration = 1.0f;
	public float moveDeceleration = 1.0f;

	/// <summary>
	/// The string passed to the attribute is the property name itself. The property only forwards
	/// to m_RewindFadeColor, which starts as white.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("RewindFadeColor")]
	public Color RewindFadeColor { get { return m_RewindFadeColor; } set { m_RewindFadeColor = value; } }
	/// <summary>
	/// The public name StopTimeWhenMoving reads and writes m_bFrozeTimeWhenMoving, so a text search
	/// for one name will not find uses of the other.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("StopTimeWhenMoving")]
	public bool StopTimeWhenMoving { get { return m_bFrozeTimeWhenMoving; } set { m_bFrozeTimeWhenMoving = value; } }

	/// <summary>
	/// Unity stores serialized fields under their field names. Renaming m_RewindFadeColor or
	/// m_bFrozeTimeWhenMoving would leave previously saved values unread, and the initializer
	/// values (white, true) would come back.
	/// </summary>
	[HideInInspector] [SerializeField] protected Color m_RewindFadeColor = Color.white;
	[HideInInspector] [SerializeField] protected bool m_bFrozeTimeWhenMoving = true;



	// Game UI
	[BtmEditorLiveTweakDataAttribute("HudHideEditorInfoInChapter")]
	public bool HudHideEditorInfoInChapter { get { return m_bHudHideEditorInfoInChapter; } set { m_bHudHideEditorInfoInChapter = value; } }
	/// <summary>
	/// Backs HudHideEditorInfoInChapter and defaults to true on a new instance.
	/// </summary>
	[SerializeField] [HideInInspector] protected bool m_bHudHideEditorInfoInChapter = true;



	/// <summary>
	/// Has no initializer, so a new instance starts at the int default of 0. Its property,
	/// PsychobotMoveCellDecelThreshold, is declared further down in the Psychobot region, together
	/// with the companion factor m_moveCellDecelFactor.
	/// </summary>
	[HideInInspector] [SerializeField] protected int m_moveCellDecelThreshold;
	
#region Switch Pillar
	/// <summary>
	/// In the switch pillar group, each field is declared just before the property that exposes it.
	/// The propagation and target speeds both start at 1.0.
	/// </summary>
	[HideInInspector] [SerializeField] protected float m_MoveTileScalePropagationSpeed = 1.0f;
	[BtmEditorLiveTweakDataAttribute("MoveTileScalePropagationSpeed")]
	public float MoveTileScalePropagationSpeed { get { return m_MoveTileScalePropagationSpeed; } set { m_MoveTileScalePropagationSpeed = value; } }
	[HideInInspector] [SerializeField] protected float m_MoveTileScaleTargetSpeed = 1.0f;
	[BtmEditorLiveTweakDataAttribute("MoveTileScaleTargetSpeed")]
	public float MoveTileScaleTargetSpeed
	{
		get { return m_MoveTileScaleTargetSpeed; }set { m_MoveTileScaleTargetSpeed = value; }
	}
	/// <summary>
	/// Starts as Vector2.one, that is (1, 1), so both components begin equal until the asset stores
	/// something else.
	/// </summary>
	[HideInInspector] [SerializeField] protected Vector2 m_MoveTileSilouhetteMinMaxScale = Vector2.one;
	[BtmEditorLiveTweakDataAttribute("MoveTileSilouhetteMinMaxScale")]
	public Vector2 MoveTileSilouhetteMinMaxScale
	{
		get { return m_MoveTileSilouhetteMinMaxScale; }set { m_MoveTileSilouhetteMinMaxScale = value; }
	}
	[HideInInspector] [SerializeField] protected float m_MoveTileSilouhetteSpeedScale = 1.0f;
	[BtmEditorLiveTweakDataAttribute("MoveTileSilouhetteSpeedScale")]
	public float MoveTileSilouhetteSpeedScale
	{
		get { return m_MoveTileSilouhetteSpeedScale; }set { m_MoveTileSilouhetteSpeedScale = value; }
	}
	    /// <summary>
	    /// m_MoveTileScaleTargetMax and m_MoveTileScaleMagnetDist both default to 1.5 but are
	    /// independent fields, so tuning one leaves the other unchanged.
	    /// </summary>
	    [SerializeField] [HideInInspector] protected float m_MoveTileScaleTargetMax = 1.5f;
	[BtmEditorLiveTweakDataAttribute("MoveTileScaleTargetMax")]
	public float MoveTileScaleTargetMax { get { return m_MoveTileScaleTargetMax; } set { m_MoveTileScaleTargetMax = value; } }
	[HideInInspector] [SerializeField] protected float m_MoveTileScaleMagnetDist = 1.5f;
	[BtmEditorLiveTweakDataAttribute("MoveTileScaleMagnetDist")]
	public float MoveTileScaleMagnetDist
	{
		get { return m_MoveTileScaleMagnetDist; }set { m_MoveTileScaleMagnetDist = value; }
	}

	/// <summary>
	/// The three alpha speeds below (target, consume target and propagation) are separate values,
	/// each defaulting to 1.0.
	/// </summary>
	[SerializeField] [HideInInspector] protected float m_MoveTileAlphaTargetSpeed = 1.0f;
	[BtmEditorLiveTweakDataAttribute("MoveTileAlphaTargetSpeed")]
	public float MoveTileAlphaTargetSpeed { get { return m_MoveTileAlphaTargetSpeed; } set { m_MoveTileAlphaTargetSpeed = value; } }

	[HideInInspector] [SerializeField] protected float m_MoveTileConsumeAlphaTargetSpeed = 1.0f;
	[BtmEditorLiveTweakDataAttribute("MoveTileConsumeAlphaTargetSpeed")]
	public float MoveTileConsumeAlphaTargetSpeed { get { return m_MoveTileConsumeAlphaTargetSpeed; } set { m_MoveTileConsumeAlphaTargetSpeed = value; } }

	[HideInInspector] [SerializeField] protected float m_MoveTileAlphaPropagationSpeed = 1.0f;
	[BtmEditorLiveTweakDataAttribute("MoveTileAlphaPropagationSpeed")]
	public float MoveTileAlphaPropagationSpeed { get { return m_MoveTileAlphaPropagationSpeed; } set { m_MoveTileAlphaPropagationSpeed = value; } }
	#endregion

#region Psychobot
	/// <summary>
	/// The Psychobot properties carry a Psychobot prefix that their backing fields CollectRange and
	/// ConsumeTime do not. The collect range is an int, default 5, so only whole values can be
	/// stored.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("PsychobotManualCollectRange")]
	public int PsychobotManualCollectRange { get { return CollectRange; } set { CollectRange = value; } }
	[BtmEditorLiveTweakDataAttribute("PsychobotMoveConsumeTime")]
	public float PsychobotMoveConsumeTime { get { return ConsumeTime; } set { ConsumeTime = value; } }
	/// <summary>
	/// The threshold is an int and the factor is a float, default 4.0. The threshold's field is the
	/// one declared near the top of the class.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("PsychobotMoveCellDecelThreshold")]
	public int PsychobotMoveCellDecelThreshold { get { return m_moveCellDecelThreshold; } set { m_moveCellDecelThreshold = value; } }
	[BtmEditorLiveTweakDataAttribute("PsychobotMoveCellDecelFactor")]
	public float PsychobotMoveCellDecelFactor { get { return m_moveCellDecelFactor; } set { m_moveCellDecelFactor = value; } }
	
	/// <summary>
	/// Snoozing is enabled by default, with a snooze time of 10.0.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("PsychobotUseSnooze")]
	public bool PsychobotUseSnooze { get { return m_PsychobotUseSnooze; } set { m_PsychobotUseSnooze = value; } }
	[BtmEditorLiveTweakDataAttribute("PsychobotSnoozeTime")]
	public float PsychobotSnoozeTime { get { return m_PsychobotSnoozeTime; } set { m_PsychobotSnoozeTime = value; } }

	/// <summary>
	/// CollectRange and ConsumeTime do not follow the m_ prefix used elsewhere. Unity saves them
	/// under exactly these names, so renaming them drops stored values.
	/// </summary>
	[HideInInspector][SerializeField]protected int CollectRange = 5;
	[HideInInspector][SerializeField]protected float ConsumeTime = 0.1f;
	[HideInInspector][SerializeField]protected float		m_moveCellDecelFactor = 4.0f;
	[HideInInspector][SerializeField]protected bool			m_PsychobotUseSnooze = true;
	[HideInInspector][SerializeField]protected float		m_PsychobotSnoozeTime = 10.0f;

	[BtmEditorLiveTweakDataAttribute("PsyGrabBeamActive")]
	public bool PsyGrabBeamActive { get { return m_PsyGrabBeamActive; } set { m_PsyGrabBeamActive = value; } }
	/// <summary>
	/// Declared without an access modifier, so it is private. Derived classes cannot reach it
	/// directly, unlike the protected fields above, and must go through PsyGrabBeamActive.
	/// </summary>
	[HideInInspector][SerializeField] bool m_PsyGrabBeamActive = true;

	/// <summary>
	/// Explicitly initialized to null. PsyGrabBeamFadeCurve returns whatever is stored with no
	/// check, so a reader gets null unless a curve has been assigned or saved into the asset.
	/// </summary>
	[SerializeField] [HideInInspector] AnimationCurve m_PsyGrabBeamFadeCurve = null;
	[BtmEditorLiveTweakDataAttribute("PsyGrabBeamFadeCurve")]
	public AnimationCurve PsyGrabBeamFadeCurve { get { return m_PsyGrabBeamFadeCurve; } set { m_PsyGrabBeamFadeCurve = value; } }

	/// <summary>
	/// Stored as a float (default 2.0), so a fractional number of trail items per cell can be kept.
	/// </summary>
	[HideInInspector] [SerializeField] float m_PsyGrabBeamNumTrailItemPerCell = 2.0f;
	[BtmEditorLiveTweakDataAttribute("PsyGrabBeamNumTrailItemPerCell")]
	public float PsyGrabBeamNumTrailItemPerCell
	{
		get { return m_PsyGrabBeamNumTrailItemPerCell; }set { m_PsyGrabBeamNumTrailItemPerCell = value; }
	}

	/// <summary>
	/// The default is negative (-0.15), and the setter stores the sign unchanged.
	/// </summary>
	[HideInInspector] [SerializeField] float m_PsyGrabBeamShiftSpeed = -0.15f;
	[BtmEditorLiveTweakDataAttribute("PsyGrabBeamShiftSpeed")]
	public float PsyGrabBeamShiftSpeed { get { return m_PsyGrabBeamShiftSpeed; } set { m_PsyGrabBeamShiftSpeed = value; } }

	/// <summary>
	/// These scale defaults, (0.5, 1.2), offset (-0.2, 0.2) and offset speeds (1, 10), together
	/// with 2 items per cell and -0.15 shift, recur for the canon, magnet, slime recycler, block
	/// collector, wind and cleaner groups. Each group has its own fields, so changing one group
	/// leaves the others untouched.
	/// </summary>
	[SerializeField] [HideInInspector] Vector2 m_PsyGrabBeamMinMaxScale = new Vector2(0.5f, 1.2f);
	[BtmEditorLiveTweakDataAttribute("PsyGrabBeamMinMaxScale")]
	public Vector2 PsyGrabBeamMinMaxScale { get { return m_PsyGrabBeamMinMaxScale; } set { m_PsyGrabBeamMinMaxScale = value; } }

	[SerializeField] [HideInInspector] Vector2 m_PsyGrabBeamMinMaxScaleOffset = new Vector2(-0.2f, 0.2f);
	[BtmEditorLiveTweakDataAttribute("PsyGrabBeamMinMaxScaleOffset")]
	public Vector2 PsyGrabBeamMinMaxScaleOffset { get { return m_PsyGrabBeamMinMaxScaleOffset; } set { m_PsyGrabBeamMinMaxScaleOffset = value; } }

	[SerializeField] [HideInInspector] Vector2 m_PsyGrabBeamMinMaxScaleOffsetSpeeds = new Vector2(1, 10);
	[BtmEditorLiveTweakDataAttribute("PsyGrabBeamMinMaxScaleOffsetSpeeds")]
	public Vector2 PsyGrabBeamMinMaxScaleOffsetSpeeds { get { return m_PsyGrabBeamMinMaxScaleOffsetSpeeds; } set { m_PsyGrabBeamMinMaxScaleOffsetSpeeds = value; } }
#endregion
#region Camera
    /// <summary>
    /// The camera transition value is a single float, default 0.1.
    /// </summary>
    [BtmEditorLiveTweakDataAttribute("CameraScreenSpeedTransition")]
	public float CameraScreenSpeedTransition { get { return m_cameraScreenSpeedTransition; } set { m_cameraScreenSpeedTransition = value; } }
	[HideInInspector] [SerializeField] protected float m_cameraScreenSpeedTransition = 0.1f; // time from one screen to the other
#endregion
#region Block
	/// <summary>
	/// The block timings in this region start at 0.1 for falling and 0.5 for wind fly, magnet fly
	/// and shake.
	/// </summary>
	[HideInInspector][SerializeField]
	protected float m_blockTimeFall = 0.1f;
	[BtmEditorLiveTweakDataAttribute("BlockTimeFall")]
	public float BlockTimeFall { get { return m_blockTimeFall; } set { m_blockTimeFall = value; } }

	[SerializeField][HideInInspector]
	protected float m_blockTimeWindFly = 0.5f;
	[BtmEditorLiveTweakDataAttribute("BlockTimeWindFly")]
	public float BlockTimeWindFly { get { return m_blockTimeWindFly; } set { m_blockTimeWindFly = value; } }
	
	[SerializeField][HideInInspector]
	protected float m_blockTimeMagnetFly = 0.5f;
	[BtmEditorLiveTweakDataAttribute("BlockTimeMagnetFly")]
	public float BlockTimeMagnetFly { get { return m_blockTimeMagnetFly; } set { m_blockTimeMagnetFly = value; } }
	
	[HideInInspector][SerializeField]
	protected float m_blockTimeShake = 0.5f;
	[BtmEditorLiveTweakDataAttribute("BlockTimeShake")]
	public float BlockTimeShake { get { return m_blockTimeShake; } set { m_blockTimeShake = value; } }

	/// <summary>
	/// The attracting shake time is a separate field from m_blockTimeShake, although both start at
	/// 0.5.
	/// </summary>
	[SerializeField][HideInInspector]
	protected float m_blockTimeShakeAttracting = 0.5f; //used by mouth attraction
	[BtmEditorLiveTweakDataAttribute("BlockTimeShakeAttracting")]
	public float BlockTimeShakeAttracting { get { return m_blockTimeShakeAttracting; } set { m_blockTimeShakeAttracting = value; } }
	
	/// <summary>
	/// The block shake frequency (20) and amplitude (0.05) have the same defaults as the slime
	/// shake fields declared near the bottom, but they are distinct values.
	/// </summary>
	[SerializeField][HideInInspector]
	protected float m_blockFreqShake = 20f;
	[BtmEditorLiveTweakDataAttribute("BlockFreqShake")]
	public float BlockFreqShake { get { return m_blockFreqShake; } set { m_blockFreqShake = value; } }
	
	[HideInInspector][SerializeField]
	protected float m_blockAmplitudeShake = 0.05f;
	[BtmEditorLiveTweakDataAttribute("BlockAmplitudeShake")]
	public float BlockAmplitudeShake { get { return m_blockAmplitudeShake; } set { m_blockAmplitudeShake = value; } }

	/// <summary>
	/// m_blockTimeReject and m_blockTimeRejectAppearing both start at 0.2 and are tuned
	/// independently.
	/// </summary>
	[SerializeField][HideInInspector]
	protected float m_blockTimeReject = 0.2f;
	[BtmEditorLiveTweakDataAttribute("BlockTimeReject")]
	public float BlockTimeReject { get { return m_blockTimeReject; } set { m_blockTimeReject = value; } }

	/// <summary>
	/// The attraction time defaults to 0.5, the same as the block shake times.
	/// </summary>
	[HideInInspector][SerializeField]
	protected float m_blockTimeAttrackMouth = 0.5f;	
	[BtmEditorLiveTweakDataAttribute("BlockTimeAttrackMouth")]
	public float BlockTimeAttrackMouth { get { return m_blockTimeAttrackMouth; } set { m_blockTimeAttrackMouth = value; } }

	[HideInInspector] [SerializeField]
	protected float m_blockTimeRejectAppearing = 0.2f;
	[BtmEditorLiveTweakDataAttribute("BlockTimeRejectAppearing")]
	public float BlockTimeRejectAppearing { get { return m_blockTimeRejectAppearing; } set { m_blockTimeRejectAppearing = value; } }

	/// <summary>
	/// The rejecting min scale (0.8, 0.8) and max scale (1.1, 1.1) each use equal x and y by
	/// default, but the components can be set separately.
	/// </summary>
	[SerializeField][HideInInspector]
	protected Vector2 m_blockRejectingMinScale = new Vector2(0.8f, 0.8f);
	[BtmEditorLiveTweakDataAttribute("BlockRejectingMinScale")]
	public Vector2 BlockRejectingMinScale { get { return m_blockRejectingMinScale; } set { m_blockRejectingMinScale = value; } }
	
	[SerializeField][HideInInspector]
	protected Vector2 m_blockRejectingMaxScale = new Vector2(1.1f, 1.1f);
	[BtmEditorLiveTweakDataAttribute("BlockRejectingMaxScale")]
	public Vector2 BlockRejectingMaxScale { get { return m_blockRejectingMaxScale; } set { m_blockRejectingMaxScale = value; } }
	
	[SerializeField][HideInInspector]
	protected float m_blockRejectingScalesSpeed = 10; //propagation speed
	[BtmEditorLiveTweakDataAttribute("BlockRejectingScalesSpeed")]
	public float BlockRejectingScalesSpeed { get { return m_blockRejectingScalesSpeed; } set { m_blockRejectingScalesSpeed = value; } }

	/// <summary>
	/// The hologram scale starts at 0.7 and its alpha at 0.5.
	/// </summary>
	[HideInInspector][SerializeField]
	protected float m_blockHologramScale = 0.7f;
	[BtmEditorLiveTweakDataAttribute("BlockHologramScale")]
	public float BlockHologramScale { get { return m_blockHologramScale; } set { m_blockHologramScale = value; } }
	
	[SerializeField][HideInInspector]
	protected float m_blockHologramAlpha = 0.5f;
	[BtmEditorLiveTweakDataAttribute("BlockHologramAlpha")]
	public float BlockHologramAlpha { get { return m_blockHologramAlpha; } set { m_blockHologramAlpha = value; } }

	/// <summary>
	/// Has no initializer; BlockPeterRotationCurve hands back whatever is stored here as is.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected AnimationCurve m_blockPeterRotationCurve;
	[BtmEditorLiveTweakDataAttribute("BlockPeterRotationCurve")]
	public AnimationCurve BlockPeterRotationCurve { get { return m_blockPeterRotationCurve; } set { m_blockPeterRotationCurve = value; } }
	
	/// <summary>
	/// The rotation speed starts at 10 and the amplitude at 0.5.
	/// </summary>
	[HideInInspector] [SerializeField]
	protected float m_blockPeterRotationSpeed = 10;
	[BtmEditorLiveTweakDataAttribute("BlockPeterRotationSpeed")]
	public float BlockPeterRotationSpeed { get { return m_blockPeterRotationSpeed; } set { m_blockPeterRotationSpeed = value; } }
	
	[HideInInspector] [SerializeField]
	protected float m_blockPeterRotationAmplitude = 0.5f;
	[BtmEditorLiveTweakDataAttribute("BlockPeterRotationAmplitude")]
	public float BlockPeterRotationAmplitude { get { return m_blockPeterRotationAmplitude; } set { m_blockPeterRotationAmplitude = value; } }
	
	/// <summary>
	/// Like the rotation curve, this has no initializer; the propagation speed that follows
	/// defaults to 1.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected AnimationCurve m_blockPeterPropagationCurve;
	[BtmEditorLiveTweakDataAttribute("BlockPeterPropagationCurve")]
	public AnimationCurve BlockPeterPropagationCurve { get { return m_blockPeterPropagationCurve; } set { m_blockPeterPropagationCurve = value; } }
	
	[HideInInspector] [SerializeField]
	protected float m_blockPeterPropagationSpeed = 1;
	[BtmEditorLiveTweakDataAttribute("BlockPeterPropagationSpeed")]
	public float BlockPeterPropagationSpeed { get { return m_blockPeterPropagationSpeed; } set { m_blockPeterPropagationSpeed = value; } }

	
	/// <summary>
	/// The recycler properties here, and many that follow, use backing fields declared further down
	/// the class. C# allows members in any order, so the property and its field can sit far apart.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("BlockRecyclerShakeSpeed")]
	public float BlockRecyclerShakeSpeed { get { return m_blockRecyclerShakeSpeed ; } set { m_blockRecyclerShakeSpeed  = value; } }
	
	[BtmEditorLiveTweakDataAttribute("BlockRecyclerShakeAmplitudeXY")]
	public Vector2 BlockRecyclerShakeAmplitudeXY { get { return m_blockRecyclerShakeAmplitudeXY ; } set { m_blockRecyclerShakeAmplitudeXY  = value; } }

	[BtmEditorLiveTweakDataAttribute("BlockRecyclerTransformTime")]
	public float BlockRecyclerTransformTime { get { return m_blockRecyclerTransformTime ; } set { m_blockRecyclerTransformTime  = value; } }
	
	/// <summary>
	/// The setter keeps a lower bound. Assigning 0.05 stores 0.1, assigning 0.1 stores 0.1, and
	/// assigning 0.3 stores 0.3. The bound applies only when assigning through this property; a
	/// value loaded straight into m_slimeTimePivoting is returned as saved.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("SlimeTimePivoting")]
	public float SlimeTimePivoting
	{
		get { return this.m_slimeTimePivoting; }
		set 
		{ 
			// An assignment equal to the current value changes nothing. An assignment of 0.05
			// while 0.1 is held still differs, so it passes and is clamped back to 0.1.
			if (value != m_slimeTimePivoting) 
			{
				m_slimeTimePivoting = value; 
				if (m_slimeTimePivoting <= 0.1f) m_slimeTimePivoting = 0.1f;
			}
		}
	}
	
	[BtmEditorLiveTweakDataAttribute("SlimeAnimSpeedPivoting")]
	public float SlimeAnimSpeedPivoting { get { return this.m_slimeAnimSpeedPivoting; } set { m_slimeAnimSpeedPivoting = value; } }
	[BtmEditorLiveTweakDataAttribute("SlimeAnimSpeedWalking")]
	public float SlimeAnimSpeedWalking { get { return this.m_slimeAnimSpeedWalking; } set { m_slimeAnimSpeedWalking = value; } }
	[BtmEditorLiveTweakDataAttribute("SlimeAnimSpeedReception")]
	public float SlimeAnimSpeedReception { get { return this.m_SlimeAnimSpeedReception; } set { m_SlimeAnimSpeedReception = value; } }
	
	/// <summary>
	/// The setter stores the absolute value of each component. For example, (-3, 2) becomes (3, 2)
	/// and (-1, -4) becomes (1, 4).
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("SlimeMaxVelocity")]
	public Vector2 SlimeMaxVelocity
	{ 
		get { return this.m_slimeMaxVelocity; }
		set 
		{ 
			// Unity's Vector2 equality is approximate, so an assignment that differs from the
			// stored value by only a tiny amount is ignored.
			if (value != m_slimeMaxVelocity) 
			{ 
				m_slimeMaxVelocity = value; 
				// The components can be negated in place because m_slimeMaxVelocity is a field.
				// Through a property, modifying .x of the returned struct copy would not compile.
				if (m_slimeMaxVelocity.x < 0) m_slimeMaxVelocity.x *= -1;
				if (m_slimeMaxVelocity.y < 0) m_slimeMaxVelocity.y *= -1;
			} 
		}
	}
	
	[BtmEditorLiveTweakDataAttribute("SlimeDrag")]
	public Vector2 SlimeDrag{ get { return this.m_slimeDrag; } set { m_slimeDrag = value; } }
	
	/// <summary>
	/// Unlike SlimeMaxVelocity, this setter does no sign handling, so the default (2, -1) keeps its
	/// negative y, as does any value assigned.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("SlimeAcceleration")]
	public Vector2 SlimeAcceleration { get { return this.m_slimeAcceleration; } set { m_slimeAcceleration = value; } }
	
	/// <summary>
	/// The slime shake defaults are time 0.5, frequency 20 and amplitude 0.05.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute ("SlimeTimeShake")]
	public float SlimeTimeShake { get { return this.m_slimeTimeShake; } set { m_slimeTimeShake = value; } }
	
	[BtmEditorLiveTweakDataAttribute ("SlimeFreqShake")]
	public float SlimeFreqShake { get { return this.m_slimeFreqShake; } set { m_slimeFreqShake = value; } }
	
	[BtmEditorLiveTweakDataAttribute ("SlimeAmplitudeShake")]
	public float SlimeAmplitudeShake { get { return this.m_slimeAmplitudeShake; } set { m_slimeAmplitudeShake = value; } }
	
	/// <summary>
	/// The canon reject time defaults to 0.01, far shorter than the block reject time of 0.2.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute ("CanonTimeReject")]
	public float CanonTimeReject { get { return this.m_canonTimeReject; } set { m_canonTimeReject = value; } }
	/// <summary>
	/// The attribute still applies to the property after the blank line, because C# attributes
	/// attach to the next declaration.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute ("CanonFadeCurve")]

	public AnimationCurve CanonFadeCurve { get { return this.m_canonFadeCurve; } set { m_canonFadeCurve = value; } }
	[BtmEditorLiveTweakDataAttribute("CanonNumTrailItemPerCell")]

	public float CanonNumTrailItemPerCell { get { return this.m_canonNumTrailItemPerCell; } set { m_canonNumTrailItemPerCell = value; } }
	[BtmEditorLiveTweakDataAttribute("CanonShiftSpeed")]
	public float CanonShiftSpeed { get { return this.m_canonShiftSpeed; } set { m_canonShiftSpeed = value; } }
	
	[BtmEditorLiveTweakDataAttribute("CanonMinMaxScale")]
	public Vector2 CanonMinMaxScale { get { return this.m_canonMinMaxScale; } set { m_canonMinMaxScale = value; } }
	
	[BtmEditorLiveTweakDataAttribute("CanonMinMaxScaleOffset")]
	public Vector2 CanonMinMaxScaleOffset { get { return this.m_canonMinMaxScaleOffset; } set { m_canonMinMaxScaleOffset = value; } }
	
	[BtmEditorLiveTweakDataAttribute("CanonMinMaxScaleOffsetSpeeds")]
	public Vector2 CanonMinMaxScaleOffsetSpeeds { get { return this.m_canonMinMaxScaleOffsetSpeeds; } set { m_canonMinMaxScaleOffsetSpeeds = value; } }


	/// <summary>
	/// The magnet group has no fade curve property, unlike the canon, slime recycler, block
	/// collector, wind and cleaner groups.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("MagnetNumTrailItemPerCell")]
	public float MagnetNumTrailItemPerCell { get { return this.m_MagnetNumTrailItemPerCell; } set { m_MagnetNumTrailItemPerCell = value; } }
	[BtmEditorLiveTweakDataAttribute("MagnetShiftSpeed")]
	public float MagnetShiftSpeed { get { return this.m_MagnetShiftSpeed; } set { m_MagnetShiftSpeed = value; } }
	
	[BtmEditorLiveTweakDataAttribute("MagnetMinMaxScale")]
	public Vector2 MagnetMinMaxScale { get { return this.m_MagnetMinMaxScale; } set { m_MagnetMinMaxScale = value; } }
	
	[BtmEditorLiveTweakDataAttribute("MagnetMinMaxScaleOffset")]
	public Vector2 MagnetMinMaxScaleOffset { get { return this.m_MagnetMinMaxScaleOffset; } set { m_MagnetMinMaxScaleOffset = value; } }
	
	[BtmEditorLiveTweakDataAttribute("MagnetMinMaxScaleOffsetSpeeds")]
	public Vector2 MagnetMinMaxScaleOffsetSpeeds { get { return this.m_MagnetMinMaxScaleOffsetSpeeds; } set { m_MagnetMinMaxScaleOffsetSpeeds = value; } }
	
	
	
	/// <summary>
	/// The pipe move time defaults to 0.05 and the move scale to 1.1.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute ("PipeTimeMove")]
	public float PipeTimeMove { get { return this.m_pipeTimeMove; } set { m_pipeTimeMove = value; } }
	
	[BtmEditorLiveTweakDataAttribute ("PipeScaleMove")]
	public float PipeScaleMove { get { return this.m_pipeScaleMove; } set { m_pipeScaleMove = value; } }
	
	
	[BtmEditorLiveTweakDataAttribute("SlimeRecyclerFadeCurve")]
	public AnimationCurve SlimeRecyclerFadeCurve { get { return this.m_slimeRecyclerFadeCurve; } set { m_slimeRecyclerFadeCurve = value; } }
	
	/// <summary>
	/// Its field has no initializer, so a new instance starts at 0.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("SlimeRecyclerCircleTrailEndOffset")]
	public float SlimeRecyclerCircleTrailEndOffset { get { return this.m_slimeRecyclerCircleTrailEndOffset; } set { m_slimeRecyclerCircleTrailEndOffset = value; } }

	[BtmEditorLiveTweakDataAttribute("SlimeRecyclerNumTrailItemPerCell")]
	public float SlimeRecyclerNumTrailItemPerCell { get { return this.m_slimeRecyclerNumTrailItemPerCell; } set { m_slimeRecyclerNumTrailItemPerCell = value; } }
	[BtmEditorLiveTweakDataAttribute("SlimeRecyclerShiftSpeed")]
	public float SlimeRecyclerShiftSpeed { get { return this.m_slimeRecyclerShiftSpeed; } set { m_slimeRecyclerShiftSpeed = value; } }
	
	[BtmEditorLiveTweakDataAttribute("SlimeRecyclerMinMaxScale")]
	public Vector2 SlimeRecyclerMinMaxScale { get { return this.m_slimeRecyclerMinMaxScale; } set { m_slimeRecyclerMinMaxScale = value; } }
	
	[BtmEditorLiveTweakDataAttribute("SlimeRecyclerMinMaxScaleOffset")]
	public Vector2 SlimeRecyclerMinMaxScaleOffset { get { return this.m_slimeRecyclerMinMaxScaleOffset; } set { m_slimeRecyclerMinMaxScaleOffset = value; } }
	
	[BtmEditorLiveTweakDataAttribute("SlimeRecyclerMinMaxScaleOffsetSpeeds")]
	public Vector2 SlimeRecyclerMinMaxScaleOffsetSpeeds { get { return this.m_slimeRecyclerMinMaxScaleOffsetSpeeds; } set { m_slimeRecyclerMinMaxScaleOffsetSpeeds = value; } }
	
	/// <summary>
	/// The fan shake defaults, speed 25 and amplitude (0.09, 0.06), equal the recycler shake
	/// defaults but are held in their own fields.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("BlockFanShakeSpeed")]
	public float BlockFanShakeSpeed { get { return m_blockFanShakeSpeed ; } set { m_blockFanShakeSpeed  = value; } }
	
	[BtmEditorLiveTweakDataAttribute("BlockFanShakeAmplitudeXY")]
	public Vector2 BlockFanShakeAmplitudeXY { get { return m_blockFanShakeAmplitudeXY ; } set { m_blockFanShakeAmplitudeXY  = value; } }
	


	
	[BtmEditorLiveTweakDataAttribute("BlockCollectorFadeCurve")]
	public AnimationCurve BlockCollectorFadeCurve { get { return this.m_BlockCollectorFadeCurve; } set { m_BlockCollectorFadeCurve = value; } }

	[BtmEditorLiveTweakDataAttribute("BlockCollectorNumTrailItemPerCell")]
	public float BlockCollectorNumTrailItemPerCell { get { return this.m_BlockCollectorNumTrailItemPerCell; } set { m_BlockCollectorNumTrailItemPerCell = value; } }
	[BtmEditorLiveTweakDataAttribute("BlockCollectorShiftSpeed")]
	public float BlockCollectorShiftSpeed { get { return this.m_BlockCollectorShiftSpeed; } set { m_BlockCollectorShiftSpeed = value; } }
	
	[BtmEditorLiveTweakDataAttribute("BlockCollectorMinMaxScale")]
	public Vector2 BlockCollectorMinMaxScale { get { return this.m_BlockCollectorMinMaxScale; } set { m_BlockCollectorMinMaxScale = value; } }
	
	[BtmEditorLiveTweakDataAttribute("BlockCollectorMinMaxScaleOffset")]
	public Vector2 BlockCollectorMinMaxScaleOffset { get { return this.m_BlockCollectorMinMaxScaleOffset; } set { m_BlockCollectorMinMaxScaleOffset = value; } }
	
	[BtmEditorLiveTweakDataAttribute("BlockCollectorMinMaxScaleOffsetSpeeds")]
	public Vector2 BlockCollectorMinMaxScaleOffsetSpeeds { get { return this.m_BlockCollectorMinMaxScaleOffsetSpeeds; } set { m_BlockCollectorMinMaxScaleOffsetSpeeds = value; } }
	
	
	
	/// <summary>
	/// The two curve properties below read and write m_mouthAttractopScaleCurve and
	/// m_mouthAttractopSpeedCurve, whose names differ from the property names.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("UseMouthAttractionCurves")]
	public bool UseMouthAttractionCurves { get { return m_bUseMouthAttractionCurves; } set { m_bUseMouthAttractionCurves = value; } }
	
	[BtmEditorLiveTweakDataAttribute("MouthAttractionScaleCurve")]
	public AnimationCurve MouthAttractionScaleCurve { get { return m_mouthAttractopScaleCurve; } set { m_mouthAttractopScaleCurve = value; } }
	
	[BtmEditorLiveTweakDataAttribute("MouthAttractionSpeedCurve")]
	public AnimationCurve MouthAttractionSpeedCurve { get { return m_mouthAttractopSpeedCurve; } set { m_mouthAttractopSpeedCurve = value; } }
	
	/// <summary>
	/// The laser width starts at 0.5. The UV scale, scroll speed and both appearing and
	/// disappearing scale speeds start at 10.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("LaserTrailWidth")]
	public float LaserTrailWidth { get { return m_laserTrailWidth; } set { m_laserTrailWidth = value; } }
	
	[BtmEditorLiveTweakDataAttribute("LaserTrailUvScale")]
	public float LaserTrailUvScale { get { return m_laserTrailUvScale; } set { m_laserTrailUvScale = value; } }
	
	[BtmEditorLiveTweakDataAttribute("LaserScrollSpeed")]
	public float LaserScrollSpeed { get { return m_laserScrollSpeed; } set { m_laserScrollSpeed = value; } }
	
	[BtmEditorLiveTweakDataAttribute("LaserScaleSpeedAppearing")]
	public float LaserScaleSpeedAppearing { get { return m_laserScaleSpeedAppearing; } set { m_laserScaleSpeedAppearing = value; } }
	
	[BtmEditorLiveTweakDataAttribute("LaserScaleSpeedDisappearing")]
	public float LaserScaleSpeedDisappearing { get { return m_laserScaleSpeedDisappearing; } set { m_laserScaleSpeedDisappearing = value; } }
	
	
	[BtmEditorLiveTweakDataAttribute("WindFadeCurve")]
	public AnimationCurve WindFadeCurve { get { return this.m_windFadeCurve; } set { m_windFadeCurve = value; } }

	[BtmEditorLiveTweakDataAttribute("WindNumTrailItemPerCell")]
	public float WindNumTrailItemPerCell { get { return this.m_WindNumTrailItemPerCell; } set { m_WindNumTrailItemPerCell = value; } }
	[BtmEditorLiveTweakDataAttribute("WindShiftSpeed")]
	public float WindShiftSpeed { get { return this.m_WindShiftSpeed; } set { m_WindShiftSpeed = value; } }
	
	[BtmEditorLiveTweakDataAttribute("WindMinMaxScale")]
	public Vector2 WindMinMaxScale { get { return this.m_WindMinMaxScale; } set { m_WindMinMaxScale = value; } }
	
	[BtmEditorLiveTweakDataAttribute("WindMinMaxScaleOffset")]
	public Vector2 WindMinMaxScaleOffset { get { return this.m_WindMinMaxScaleOffset; } set { m_WindMinMaxScaleOffset = value; } }
	
	[BtmEditorLiveTweakDataAttribute("WindMinMaxScaleOffsetSpeeds")]
	public Vector2 WindMinMaxScaleOffsetSpeeds { get { return this.m_WindMinMaxScaleOffsetSpeeds; } set { m_WindMinMaxScaleOffsetSpeeds = value; } }
	
	/// <summary>
	/// The attribute string and property name both use the spelling WindTrailWitdh, matching the
	/// backing field m_windTrailWitdh.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("WindTrailWitdh")]
	public float WindTrailWitdh { get { return this.m_windTrailWitdh; } set { m_windTrailWitdh = value; } }
	
	[BtmEditorLiveTweakDataAttribute("WindTrailUvScale")]
	public float WindTrailUvScale { get { return this.m_windTrailUvScale; } set { m_windTrailUvScale = value; } }
	
	/// <summary>
	/// Electric trail width starts at 1 and UV scale at 8. Its appear and disappear speeds start at
	/// 40, four times the laser's.
	/// </summary>
	[BtmEditorLiveTweakDataAttribute("ElecTrailWitdh")]
	public float ElecTrailWitdh { get { return this.m_elecTrailWitdh; } set { m_elecTrailWitdh = value; } }
	
	[BtmEditorLiveTweakDataAttribute("ElecTrailUvScale")]
	public float ElecTrailUvScale { get { return this.m_elecTrailUvScale; } set { m_elecTrailUvScale = value; } }
	
	[BtmEditorLiveTweakDataAttribute("ElecScaleSpeedAppearing")]
	public float ElecScaleSpeedAppearing { get { return this.m_elecScaleSpeedAppearing; } set { m_elecScaleSpeedAppearing = value; } }
	[BtmEditorLiveTweakDataAttribute("ElecScaleSpeedDisappearing")]
	public float ElecScaleSpeedDisappearing { get { return this.m_elecScaleSpeedDisappearing; } set { m_elecScaleSpeedDisappearing = value; } }


	/// <summary>
	/// From here down are the backing fields for the block and slime properties declared above.
	/// They are kept serialized and hidden, and some are protected while others are implicitly
	/// private.
	/// </summary>
	[SerializeField] [HideInInspector] protected float m_blockRecyclerShakeSpeed = 25;
	[HideInInspector] [SerializeField] protected Vector2 m_blockRecyclerShakeAmplitudeXY = new Vector2(0.09f, 0.06f);
	[HideInInspector] [SerializeField] protected float m_blockRecyclerTransformTime = 0.7f;

	/// <summary>
	/// Fields without an access modifier, such as this one, are private, so subclasses must use the
	/// public property instead.
	/// </summary>
	[SerializeField] [HideInInspector] float m_slimeTimePivoting = 0.5f;
	[SerializeField] [HideInInspector] float m_slimeAnimSpeedPivoting = 2;
	[SerializeField] [HideInInspector] float m_slimeAnimSpeedWalking = 1;
	[SerializeField] [HideInInspector] float m_SlimeAnimSpeedReception = 1;
	/// <summary>
	/// The default (2, 2) is already non-negative. Only the SlimeMaxVelocity setter enforces that,
	/// so a negative value saved in the asset itself would load unchanged.
	/// </summary>
	[HideInInspector] [SerializeField] Vector2 m_slimeMaxVelocity = new Vector2(2, 2);
	[HideInInspector] [SerializeField] Vector2 m_slimeDrag = new Vector2(2, 1);
	[SerializeField] [HideInInspector] Vector2 m_slimeAcceleration = new Vector2(2, -1);
	[SerializeField] [HideInInspector] protected float m_slimeTimeShake = 0.5f;
	[HideInInspector] [SerializeField] protected float m_slimeFreqShake = 20;
	[SerializeField] [HideInInspector] protected float m_slimeAmplitudeShake = 0.05f;

	/// <summary>
	/// The canon fields come in the same order as their properties above. m_canonFadeCurve has no
	/// initializer.
	/// </summary>
	[SerializeField] [HideInInspector] float m_canonTimeReject = 0.01f;
	[SerializeField] [HideInInspector] AnimationCurve m_canonFadeCurve;
	[HideInInspector] [SerializeField] float m_canonNumTrailItemPerCell = 2;
	[HideInInspector] [SerializeField] float m_canonShiftSpeed = -0.15f;
	[SerializeField] [HideInInspector] Vector2 m_canonMinMaxScale = new Vector2(0.5f, 1.2f);
	[HideInInspector] [SerializeField] Vector2 m_canonMinMaxScaleOffset = new Vector2(-0.2f, 0.2f);
	[HideInInspector] [SerializeField] Vector2 m_canonMinMaxScaleOffsetSpeeds = new Vector2(1, 10);
	
	[HideInInspector] [SerializeField] float m_MagnetNumTrailItemPerCell = 2;
	[SerializeField] [HideInInspector] float m_MagnetShiftSpeed = -0.15f;
	[HideInInspector] [SerializeField] Vector2 m_MagnetMinMaxScale = new Vector2(0.5f, 1.2f);
	[SerializeField] [HideInInspector] Vector2 m_MagnetMinMaxScaleOffset = new Vector2(-0.2f, 0.2f);
	[HideInInspector] [SerializeField] Vector2 m_MagnetMinMaxScaleOffsetSpeeds = new Vector2(1, 10);
	
	[SerializeField] [HideInInspector] float m_pipeTimeMove = 0.05f;
	[HideInInspector] [SerializeField] float m_pipeScaleMove = 1.1f;

	/// <summary>
	/// m_slimeRecyclerCircleTrailEndOffset has no initializer and so starts at 0, unlike the other
	/// recycler values here.
	/// </summary>
	[SerializeField] [HideInInspector] AnimationCurve m_slimeRecyclerFadeCurve;
	[HideInInspector] [SerializeField] float m_slimeRecyclerCircleTrailEndOffset;
	[HideInInspector] [SerializeField] float m_slimeRecyclerNumTrailItemPerCell = 2;
	[SerializeField] [HideInInspector] float m_slimeRecyclerShiftSpeed = -0.15f;
	[HideInInspector] [SerializeField] Vector2 m_slimeRecyclerMinMaxScale = new Vector2(0.5f, 1.2f);
	[HideInInspector] [SerializeField] Vector2 m_slimeRecyclerMinMaxScaleOffset = new Vector2(-0.2f, 0.2f);
	[SerializeField] [HideInInspector] Vector2 m_slimeRecyclerMinMaxScaleOffsetSpeeds = new Vector2(1, 10);
	
	[HideInInspector] [SerializeField] float m_blockFanShakeSpeed = 25;
	[HideInInspector] [SerializeField] Vector2 m_blockFanShakeAmplitudeXY = new Vector2(0.09f, 0.06f);
	
	[SerializeField] [HideInInspector] AnimationCurve m_BlockCollectorFadeCurve;
	[HideInInspector] [SerializeField] float m_BlockCollectorNumTrailItemPerCell = 2;
	[SerializeField] [HideInInspector] float m_BlockCollectorShiftSpeed = -0.15f;
	[HideInInspector] [SerializeField] Vector2 m_BlockCollectorMinMaxScale = new Vector2(0.5f, 1.2f);
	[SerializeField] [HideInInspector] Vector2 m_BlockCollectorMinMaxScaleOffset = new Vector2(-0.2f, 0.2f);
	[SerializeField] [HideInInspector] Vector2 m_BlockCollectorMinMaxScaleOffsetSpeeds = new Vector2(1, 10);
	
	/// <summary>
	/// These two curves start as new AnimationCurve instances rather than being left uninitialized
	/// like the other curve fields. Mouth attraction curves are enabled by default.
	/// </summary>
	[SerializeField] [HideInInspector] bool m_bUseMouthAttractionCurves = true;
	[HideInInspector] [SerializeField] AnimationCurve m_mouthAttractopScaleCurve = new AnimationCurve();
	[SerializeField] [HideInInspector] AnimationCurve m_mouthAttractopSpeedCurve = new AnimationCurve();
	
	/// <summary>
	/// These laser fields back the laser properties declared above.
	/// </summary>
	[SerializeField] [HideInInspector] float m_laserTrailWidth = 0.5f;
	[HideInInspector] [SerializeField] float m_laserTrailUvScale = 10;
	[SerializeField] [HideInInspector] float m_laserScrollSpeed = 10;
	
	[HideInInspector] [SerializeField] float m_laserScaleSpeedAppearing = 10;
	[SerializeField] [HideInInspector] float m_laserScaleSpeedDisappearing = 10;
	
	
	/// <summary>
	/// The wind group's trail width (1) and UV scale (1.5) follow its scale fields. m_windFadeCurve
	/// has no initializer.
	/// </summary>
	[SerializeField] [HideInInspector] AnimationCurve m_windFadeCurve;
	[HideInInspector] [SerializeField] float m_WindNumTrailItemPerCell = 2;
	[SerializeField] [HideInInspector] float m_WindShiftSpeed = -0.15f;
	[HideInInspector] [SerializeField] Vector2 m_WindMinMaxScale = new Vector2(0.5f, 1.2f);
	[SerializeField] [HideInInspector] Vector2 m_WindMinMaxScaleOffset = new Vector2(-0.2f, 0.2f);
	[SerializeField] [HideInInspector] Vector2 m_WindMinMaxScaleOffsetSpeeds = new Vector2(1, 10);
	[HideInInspector] [SerializeField] float m_windTrailWitdh = 1;
	[SerializeField] [HideInInspector] float m_windTrailUvScale = 1.5f;
	[HideInInspector] [SerializeField] float m_elecTrailWitdh = 1;
	[SerializeField] [HideInInspector] float m_elecTrailUvScale = 8;
	
	[HideInInspector] [SerializeField] float m_elecScaleSpeedAppearing = 40;
	[SerializeField] [HideInInspector] float m_elecScaleSpeedDisappearing = 40;
	

	/// <summary>
	/// The cleaner fields are declared before their properties, the reverse of the layout used for
	/// canon and wind.
	/// </summary>
	[HideInInspector] [SerializeField] AnimationCurve m_cleanerFadeCurve;
	[HideInInspector] [SerializeField] float m_cleanerNumTrailItemPerCell = 2;
	[HideInInspector] [SerializeField] float m_cleanerShiftSpeed = -0.15f;
	[HideInInspector] [SerializeField] Vector2 m_cleanerMinMaxScale = new Vector2(0.5f, 1.2f);
	[SerializeField] [HideInInspector] Vector2 m_cleanerMinMaxScaleOffset = new Vector2(-0.2f, 0.2f);
	[SerializeField] [HideInInspector] Vector2 m_cleanerMinMaxScaleOffsetSpeeds = new Vector2(1, 10);
	/// <summary>
	/// The inventory slot clean time defaults to 0.5.
	/// </summary>
	[HideInInspector] [SerializeField] float m_cleanerInventorySlotCleanTime = 0.5f;
	
	
	/// <summary>
	/// The music cross fade time (1) and group blink time (0.2) are unrelated values grouped only
	/// by where they are declared.
	/// </summary>
	[HideInInspector] [SerializeField] float m_musicCrossFadeTime = 1;
	[SerializeField] [HideInInspector] float m_groupBlinkTime = 0.2f;

	[BtmEditorLiveTweakDataAttribute("CleanerFadeCurve")]
	public AnimationCurve CleanerFadeCurve { get { return this.m_cleanerFadeCurve; } set { m_cleanerFadeCurve = value; } }

	[BtmEditorLiveTweakDataAttribute("CleanerNumTrailItemPerCell")]
	public float CleanerNumTrailItemPerCell { get { return this.m_cleanerNumTrailItemPerCell; } set { m_cleanerNumTrailItemPerCell = value; } }
	[BtmEditorLiveTweakDataAttribute("CleanerShiftSpeed")]
	public float CleanerShiftSpeed { get { return this.m_cleanerShiftSpeed; } set { m_cleanerShiftSpeed = value; } }

	[BtmEditorLiveTweakDataAttribute("CleanerMinMaxScale")]
	public Vector2 CleanerMinMaxScale { get { return this.m_cleanerMinMaxScale; } set { m_cleanerMinMaxScale = value; } }

	[BtmEditorLiveTweakDataAttribute("CleanerMinMaxScaleOffset")]
	public Vector2 CleanerMinMaxScaleOffset { get { return this.m_cleanerMinMaxScaleOffset; } set { m_cleanerMinMaxScaleOffset = value; } }

	[BtmEditorLiveTweakDataAttribute("CleanerMinMaxScaleOffsetSpeeds")]
	public Vector2 CleanerMinMaxScaleOffsetSpeeds { get { return this.m_cleanerMinMaxScaleOffsetSpeeds; } set { m_cleanerMinMaxScaleOffsetSpeeds = value; } }

	[BtmEditorLiveTweakDataAttribute("CleanerInventorySlotCleanTime")]
	public float CleanerInventorySlotCleanTime { get { return this.m_cleanerInventorySlotCleanTime; } set { m_cleanerInventorySlotCleanTime = value; } }

	[BtmEditorLiveTweakDataAttribute("MusicCrossFadeTime")]
	public float MusicCrossFadeTime { get { return m_musicCrossFadeTime; } set { m_musicCrossFadeTime = value; } }

	[BtmEditorLiveTweakDataAttribute("GroupBlinkTime")]
	public float GroupBlinkTime { get { return m_groupBlinkTime; } set { m_groupBlinkTime = value; } }


	/// <summary>
	/// The door item shake defaults are speed 60, amplitude 0.02 and shaking along the direction
	/// enabled.
	/// </summary>
	[SerializeField] [HideInInspector] float m_doorItemShakeSpeed = 60;
	[SerializeField] [HideInInspector] float m_doorItemShakeAmplitude = 0.02f;
	[HideInInspector] [SerializeField] bool m_DoorItemShakeAlongDir = true;
	
	[BtmEditorLiveTweakDataAttribute("DoorItemShakeSpeed")]
	public float DoorItemShakeSpeed { get { return m_doorItemShakeSpeed; } set { m_doorItemShakeSpeed = value; } }
	
	[BtmEditorLiveTweakDataAttribute("DoorItemShakeAmplitude")]
	public float DoorItemShakeAmplitude { get { return m_doorItemShakeAmplitude; } set { m_doorItemShakeAmplitude = value; } }
	
	[BtmEditorLiveTweakDataAttribute("DoorItemShakeAlongDir")]
	public bool DoorItemShakeAlongDir { get { return m_DoorItemShakeAlongDir; } set { m_DoorItemShakeAlongDir = value; } }

#endregion
	
#region SwitchIcon
	/// <summary>
	/// Playing the feedback when a switch is active is on by default.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected bool m_switchIconFeedbackPlayWhenSwitchActive = true;
	
	[BtmEditorLiveTweakDataAttribute("SwitchIconFeedbackPlayWhenSwitchActive"),]
	public bool SwitchIconFeedbackPlayWhenSwitchActive
	{
		get { return m_switchIconFeedbackPlayWhenSwitchActive; }
		set { m_switchIconFeedbackPlayWhenSwitchActive = value; }
	}
	
	/// <summary>
	/// The enum values are implicitly Circle = 0 and Glow = 1, and Unity saves enum fields as these
	/// integers. Reordering or inserting members would change what existing assets mean.
	/// </summary>
	public enum eSwitchIconBlinkType
	{
		Circle,
		Glow
	}
	
	[SerializeField]
	[HideInInspector]
	protected eSwitchIconBlinkType m_switchIconBlinkType = eSwitchIconBlinkType.Circle;
	
	[BtmEditorLiveTweakDataAttribute("SwitchIconBlinkType"),]
	public eSwitchIconBlinkType SwitchIconBlinkType
	{
		get { return m_switchIconBlinkType; }
		set { m_switchIconBlinkType = value; }
	}
	
	/// <summary>
	/// The glow alpha pair defaults to (0, 1).
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected Vector2 m_switchIconGlowMinMaxAlpha = new Vector2 (0.0f, 1.0f);
	
	
	[BtmEditorLiveTweakDataAttribute("SwitchIconGlowMinMaxAlpha"),]
	public Vector2 SwitchIconGlowMinMaxAlpha
	{
		get { return m_switchIconGlowMinMaxAlpha; }
		set { m_switchIconGlowMinMaxAlpha = value; }
	}
	
	/// <summary>
	/// The glow speed starts at 5.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected float m_switchIconGlowSpeed = 5;
	
	
	[BtmEditorLiveTweakDataAttribute("SwitchIconGlowSpeed"),]
	public float SwitchIconGlowSpeed
	{
		get { return m_switchIconGlowSpeed; }
		set { m_switchIconGlowSpeed = value; }
	}

	/// <summary>
	/// The offset between IDs defaults to 100.0.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected float m_switchIconGlowOffsetBetweenIDs = 100.0f;
	
	
	[BtmEditorLiveTweakDataAttribute("SwitchIconGlowOffsetBetweenIDs"),]
	public float SwitchIconGlowOffsetBetweenIDs
	{
		get { return m_switchIconGlowOffsetBetweenIDs; }
		set { m_switchIconGlowOffsetBetweenIDs = value; }
	}
#endregion

#region SwitchBlock
	/// <summary>
	/// The activated block blink time starts at 1.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected float m_switchActivatedBlockBlinkTime = 1;
	
	[BtmEditorLiveTweakDataAttribute("SwitchActivatedBlockBlinkTime"),]
	public float SwitchActivatedBlockBlinkTime
	{
		get { return m_switchActivatedBlockBlinkTime; }
		set { m_switchActivatedBlockBlinkTime = value; }
	}

	/// <summary>
	/// The blink count is stored as a float (default 10), so SwitchActivatedBlockBlinkNum can hold
	/// a fractional value.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected float m_switchActivatedBlockBlinkNum = 10;
	
	
	[BtmEditorLiveTweakDataAttribute("SwitchActivatedBlockBlinkNum"),]
	public float SwitchActivatedBlockBlinkNum
	{
		get { return m_switchActivatedBlockBlinkNum; }
		set { m_switchActivatedBlockBlinkNum = value; }
	}

	/// <summary>
	/// Both switch-link fields are private and hidden. The speed between screens starts at 0.01 and
	/// the feedback is on by default.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	float m_switchLinkFeedbackSpeedBetweenScreen = 0.01f;
	[SerializeField]
	[HideInInspector]
	bool m_bSwitchLinkFeedbackActivated = true;

	[BtmEditorLiveTweakDataAttribute("SwitchLinkFeedbackSpeedBetweenScreen")]
	public float SwitchLinkFeedbackSpeedBetweenScreen { get { return m_switchLinkFeedbackSpeedBetweenScreen; } set { m_switchLinkFeedbackSpeedBetweenScreen = value; } }

	[BtmEditorLiveTweakDataAttribute("SwitchLinkFeedbackActivated")]
	public bool SwitchLinkFeedbackActivated
	{
		get { return m_bSwitchLinkFeedbackActivated; }
		set { m_bSwitchLinkFeedbackActivated = value; }
	}

#endregion
	
	/// <summary>
	/// Nothing is cached here; each read repeats the lookup of BtmMain.Instance.GameplayTable and
	/// returns whatever that yields at the time of the call.
	/// </summary>
	public static BtmGameplayTable Current
	{
		get
		{
			return BtmMain.Instance.GameplayTable;
		}
	}



	/// <summary>
	/// These public references to other assets are serialized and shown in the default inspector.
	/// They have no live-tweak properties and are read or assigned directly.
	/// </summary>
	[SerializeField] public BtmBlockDecorationPalette     m_decorationPalette;
	[SerializeField] public BtmBlockPalette				  m_defaultBlockPalette;
	[SerializeField] public BackgroundPalette			  m_defaultBackgroundPalette;
	[SerializeField] public BtmLevelChapters              m_defaultChapters;
	[SerializeField] public BtmTickManagerSettings        m_tickManagerSetting;
	[SerializeField] public AchievementTable              achievements;

	/// <summary>
	/// MemberwiseClone copies every field in one step. Value-type fields (float, bool, int, Color,
	/// Vector2, the enum) are duplicated, so setting them on the copy leaves the original alone.
	/// Reference fields such as the AnimationCurves, palettes, chapters, tick settings and
	/// achievements point to the same objects in both. Editing a curve's keys through the copy
	/// therefore changes the original's curve, while assigning a new curve to the copy does not.
	/// </summary>
	public BtmGameplayTable ShallowCopy()
	{
		return (BtmGameplayTable)this.MemberwiseClone();
	}
}
