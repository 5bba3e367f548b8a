/*
 * Input listener made per menu; the constructor keeps nothing.
 */
using UnityEngine;

public class BtmMenuListener : BtmInputListener
{
    public BtmMenuListener(BtmMenu _menu)
    {

    }
}
