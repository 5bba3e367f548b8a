/*
 * When a block tied to a switch ID starts blinking, AddFeedback creates one spark object for each
 * switch of the level that has the same ID and allows link feedback, unless the gameplay table
 * turns the feature off. LateUpdateManaged then moves each spark from its switch's anchor toward
 * the block's current anchor, in proportion to the time spent. It destroys the spark once its
 * duration has passed or its block is null. Destroy removes every spark still running.
 */
using UnityEngine;
using System.Collections.Generic;

//=====================================================================
// The links shown from the switches to the blocks they are about to (de)activate: while such a block
// blinks, a spark runs from each switch of its ID (that allows it) to the block. Between two screens
// the spark takes SwitchLinkFeedbackSpeedBetweenScreen seconds more per cell of distance.
//=====================================================================
public class SwitchLinkFeedbackManager
{
    protected class LinkFeedback
    {
        public BlockSwitchObserver  m_block;
        public Vector3              m_from;
        /// <summary>
        /// Seconds since the spark was made; m_time / m_duration is its progress along the link.
        /// </summary>
        public float                m_time;
        public float                m_duration;
        public Transform            m_spark;
    }

    protected BtmLevel              m_level                             = null;
    protected List<LinkFeedback>    m_feedbacks                         = new List<LinkFeedback>(10);

    //=========================================================================
    public SwitchLinkFeedbackManager(BtmLevel _level)
    //=========================================================================
    {
        m_level = _level;
    }

    //=========================================================================
    public void AddFeedback(BlockSwitchObserver _block)
    //=========================================================================
    {
        BtmGameplayTable table = BtmGameplayTable.Current;
        if (!table.SwitchLinkFeedbackActivated)
        {
            return;
        }

        BtmBlockSwitch.SwitchIconID switchID = _block.GetSwitchID();
        Vector3 to = _block.GetLinkAnchor();
        // The block's screen, compared with each switch's screen to find the links that cross
        // screens.
        BtmLevelScreen blockScreen = m_level.GetScreenAtSafe(to.x, to.y);

        foreach (BtmBlockSwitch blockSwitch in m_level.Switches)
        {
            if (blockSwitch == null || !blockSwitch.AllowLinkFeedback || blockSwitch.EnumSwitchID != switchID)
            {
                continue;
            }

            LinkFeedback feedback   = new LinkFeedback();
            feedback.m_block        = _block;
            feedback.m_from         = blockSwitch.GetLinkAnchor();
            feedback.m_duration     = table.SwitchActivatedBlockBlinkTime;
            if (m_level.GetScreenAtSafe(feedback.m_from.x, feedback.m_from.y) != blockScreen)
            {
                // The distance in world units divided by the cell size gives cells. For example,
                // with a blink time of 1 and a speed of 0.1, a switch 5 cells away on another
                // screen gives 1 + 5 × 0.1 = 1.5 seconds.
                feedback.m_duration += Vector3.Distance(feedback.m_from, to) / BtmGridUtil.CellUnitarySize * table.SwitchLinkFeedbackSpeedBetweenScreen;
            }

            feedback.m_spark        = new GameObject("SwitchLink " + switchID).transform;
            feedback.m_spark.parent = m_level.Root;
            feedback.m_spark.position = feedback.m_from;
            m_feedbacks.Add(feedback);
        }
    }

    //=========================================================================
    public void LateUpdateManaged()
    //=========================================================================
    {
        // The loop runs backward so that RemoveAt does not shift the entries still to be visited.
        for (int i = m_feedbacks.Count - 1; i >= 0; --i)
        {
            LinkFeedback feedback = m_feedbacks[i];
            feedback.m_time += Time.deltaTime;

            if (feedback.m_block == null || feedback.m_time >= feedback.m_duration)
            {
                Object.Destroy(feedback.m_spark.gameObject);
                m_feedbacks.RemoveAt(i);
                continue;
            }

            // The block's anchor is read again each frame, so the spark follows a block that
            // moves. The fraction stays below 1, since a feedback whose time has reached its
            // duration is removed first.
            feedback.m_spark.position = Vector3.Lerp(feedback.m_from, feedback.m_block.GetLinkAnchor(), feedback.m_time / feedback.m_duration);
        }
    }

    //=========================================================================
    public void Destroy()
    //=========================================================================
    {
        foreach (LinkFeedback feedback in m_feedbacks)
        {
            if (feedback.m_spark != null)
            {
                Object.Destroy(feedback.m_spark.gameObject);
            }
        }
        m_feedbacks.Clear();
    }
}
