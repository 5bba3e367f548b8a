/*
 * Activates the switch's sides from whether the activator stands in the cell next to each
 * activable side. Each Update outside edit mode compares that presence with the last one seen and
 * acts only on a change, so an actor standing still does not trigger a side again every frame.
 */
using UnityEngine;

// A switch worked by the presence of an actor (the Activator: a palette slot, the robot by default) on its activable sides.
// A side is activated while the activator stands next to it; with ToggleActivation, each arrival on a side whose
// ToggleActivationSense is set toggles that side instead.
public class BtmBlockProximitySwitch : BtmBlockSwitch
{
    [HideInInspector]
    [SerializeField]
    private BtmBlockPalette.PaletteSlot m_activator = BtmBlockPalette.PaletteSlot.Psychobot;

    /// <summary>
    /// Indexed 0 north, 1 south, 2 west, 3 east, as the four properties below map them; Update uses
    /// the same side index.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private bool[] m_toggleActivationSenses = new bool[4];

    /// <summary>
    /// Starts all false, so an activator already next to a side on the first checked frame counts
    /// as an arrival.
    /// </summary>
    private bool[] m_activatorPresent = new bool[4];

    [BtmEditorData("ToggleActivationSenseN", "North arrival toggles")]
    public bool ToggleActivationSenseN { get { return m_toggleActivationSenses[0]; } set { m_toggleActivationSenses[0] = value; } }
    [BtmEditorData("ToggleActivationSenseS", "South arrival toggles")]
    public bool ToggleActivationSenseS { get { return m_toggleActivationSenses[1]; } set { m_toggleActivationSenses[1] = value; } }
    [BtmEditorData("ToggleActivationSenseE", "East arrival toggles")]
    public bool ToggleActivationSenseE { get { return m_toggleActivationSenses[3]; } set { m_toggleActivationSenses[3] = value; } }
    [BtmEditorData("ToggleActivationSenseW", "West arrival toggles")]
    public bool ToggleActivationSenseW { get { return m_toggleActivationSenses[2]; } set { m_toggleActivationSenses[2] = value; } }

    [BtmEditorData("Activator", "Actor that activates the switch by standing next to it")]
    public BtmBlockPalette.PaletteSlot Activator
    {
        get { return m_activator; }
        set { m_activator = value; }
    }

    protected override void Update()
    {
        base.Update();

        if (m_level == null || m_level.IsInEditMode())
        {
            return;
        }

        for (int i = 0; i < 4; ++i)
        {
            if (!_getActivableDir(i))
            {
                continue;
            }

            // The switch's own global line and column, shifted by this side's offsets in
            // Neighbour.
            bool bPresent = _isActivatorAt(GlobalLiID + Neighbour[i, 1], GlobalCoID + Neighbour[i, 0]);
            if (bPresent == m_activatorPresent[i])
            {
                continue;
            }
            m_activatorPresent[i] = bPresent;

            if (!ToggleActivation)
            {
                _setActivatedDir(i, bPresent, false);
            }
            else if (bPresent && m_toggleActivationSenses[i])
            {
                // In toggle mode only arrivals count: a departure just updates m_activatorPresent.
                _setActivatedDir(i, !_getActivatedDir(i), false);
            }
        }
    }

    protected bool _isActivatorAt(int _globalLi, int _globalCo)
    {
        // The actor on the switch's layer is checked first, and the player only when that cell is
        // empty there; the match compares ID with the slot's integer value.
        ActorBase actor = m_level.GetActorAt(m_layer, _globalLi, _globalCo);
        if (actor == null)
        {
            actor = m_level.GetPlayerAt(_globalLi, _globalCo);
        }
        return actor != null && actor.ID == (int)m_activator;
    }
}
