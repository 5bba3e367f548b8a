/*
 * A collectible memory block tagged B, T or M. On Start it registers with the level, fades its
 * sprite if the save marks its type as unlocked, and starts a looping chime with a blink outside
 * edit mode. Collecting stops the chime and uncollecting restarts it. Its audio distance is ranked
 * by screen and by grab highlighting.
 */
using UnityEngine;


public class BtmBlockMemory : BtmBlockBase
{
    public enum eMemoryType
    {
        B,
        T,
        M,
    }

    public ChimeFeedback ChimeBlink;

    FeedbackManager.LoopInstance  m_chimeHandle;


    public float unlockedAlpha = 0.5f;


    [SerializeField]
    [HideInInspector]
    private eMemoryType m_memoryType;


    /// <summary>
    /// Records whether the last distance evaluation found this block highlighted, so closeness can
    /// persist once grabbing stops.
    /// </summary>
    bool bHilightedLastTime = false;

    [BtmEditorLiveTweakData("MemoryType")]
    public eMemoryType MemoryType
    {
        get { return m_memoryType; }
        set
        {
            if (m_memoryType != value)
            {
                m_memoryType = value;
            }
        }
    }

    public override void Start()
    {
        base.Start();

        // Register to level
        if (m_level != null)
        {
            m_level.AddMemoryBlock(this);
            checkUnlocked();
        }

        _startChime();
    }

    public override void OnEditiorInstanciated()
    {
        base.OnEditiorInstanciated();
        m_level.EditorDestroyKeyBlock();
    }

    public override void Collect()
    {
        _stopChime();
        _removeStick();
        base.Collect();
    }


    public override void Uncollect(bool _restorePos = false, float _x = -1, float _y = -1)
    {
        base.Uncollect(_restorePos, _x, _y);
        _startChime();
    }

    void _startChime()
    {

        if (m_level == null || m_level.IsInEditMode())
        {
            return;
        }

        // The null check stops repeated Start or Uncollect calls from starting a second chime
        // loop.
        if (m_chimeHandle == null)
        {
            // The chime is placed slightly toward the camera on z.
            m_chimeHandle = Manager.feedback.play(FeedbackBank.block.goldenChimes, getScreen(), position + new Vector3(0, 0, -0.01f), this);
        }

        ChimeBlink.enabled = true;
    }

    void _stopChime()
    {
        if (m_chimeHandle != null)
        {
            Manager.feedback.stop(ref m_chimeHandle);

        }

        ChimeBlink.enabled = false;
    }

    void checkUnlocked()
    {
        LevelSave saved = BtmMain.Instance.getLevelSave();
        if (saved == null) return;
        // Indexes by the enum value (B=0, T=1, M=2), so the unlock array needs at least three
        // entries.
        bool unlocked = saved.memoryBlockUnlocks[(int)MemoryType];
        if (unlocked == false) return;

        tk2dSprite icon = GetComponentInChildren<tk2dSprite>();
        if (icon)
            icon.color = icon.color.a(unlockedAlpha);
    }


    public override float EvalutateDistance(AudioNode _node)
    {
        // Blocks outside the current screen return float.MaxValue, so they rank farthest.
        if (m_level == null || m_level.CurrentScreen.Contains(x, y) == false)
            return float.MaxValue;

        float dist = base.EvalutateDistance(_node);

        Psychobot bot = m_level.Main.MainPlayer;
        if (bot.MoveHandler.GrabHandler.IsHilightedActor(this))
        {
            bHilightedLastTime = true;
            // While highlighted, the smaller value wins: a distance of 3 with a factor of 0.5
            // gives 0.5.
            return Mathf.Min(dist, bot.MoveHandler.GrabHandler.ApparitionFactor());
        }
        else if (bHilightedLastTime && bot.MoveHandler.GrabHandler.Enabled == false && bot.GlobalLiID == GlobalLiID)
        {
            bHilightedLastTime = true;
            return 0.0f;
        }

        bHilightedLastTime = false;
        return dist;
    }



}
