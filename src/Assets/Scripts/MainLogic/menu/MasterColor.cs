/*
 * Marks a color root that BaseSlaveColor descendants find as their parent.
 */
using UnityEngine;


public class MasterColor : BaseSlaveColor
{
}
