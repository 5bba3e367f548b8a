using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An electric block charged by neighbours it can connect with. Its link animation follows its
/// charge and its connectors.
/// </summary>
public class BtmBlockElectricLink : BtmBlockElectric
{
    #region Editor tweakable field
    /// <summary>
    /// Exposed tweaker to run the AutoConnectHelper method
    /// </summary>
    [BtmEditorLiveTweakData("AutoConnect")]
    public bool AutoConnect
    {
        // Always reads false, so the editor toggle works as a button: each set to true reruns the
        // helper.
        get { return false; }
        set
        {
            if (value)
            {
                _autoConnectHelper();
            }
        }
    }

    /// <summary>
    /// Helper for the designers/artist in order to automatically setup connectors of the block 
    /// deducted from neighbouring content
    /// </summary>
    protected void _autoConnectHelper()
    {
        List<BtmBlockElectric> analyzed = new List<BtmBlockElectric>(10);
        _autoConnectBuildListRecurceHelper(this, ref analyzed, true);
    }

    /// <summary>
    /// Recursive helper for _autoConnectHelper
    /// </summary>
    /// <param name="_from">Next actor to analyze</param>
    /// <param name="_list">List of actor that have already been analyzezd</param>
    /// <param name="_bSameBlockIdOnly">Flag to determine if only continue the process if the block Id are the same id of the this item on which the user is clikcing to launch _autoConnectHelper</param>
    protected static void _autoConnectBuildListRecurceHelper(BtmBlockElectric _from, ref List<BtmBlockElectric> _list, bool _bSameBlockIdOnly)
    {
        // The visited check stops the fill from looping around rings of blocks.
        if (!_list.Contains(_from))
        {
            _list.Add(_from);

            int i;
            for (i = 0; i < 4; ++i)
            {
                // GetActorAt takes the row (y) before the column (x).
                BtmBlockElectric _b = _from.Level.GetActorAt(_from.LayerID, _from.GlobalCellIDy + ActorBase.Neighbour[i, 1], _from.GlobalCellIDx + ActorBase.Neighbour[i, 0]) as BtmBlockElectric;

                if (_b != null)
                {
                    // Any electric neighbour gets a connector, whatever its ID. The fill only
                    // spreads into neighbours with the same ID, and with the flag false only _from
                    // is set up.
                    _from.SetConnector(i, true);
                    if (_bSameBlockIdOnly && _b.ID == _from.ID)
                    {
                        _autoConnectBuildListRecurceHelper(_b, ref _list, _bSameBlockIdOnly);
                    }
                }
                else
                {
                    _from.SetConnector(i, false);
                }
            }
        }
    }
    #endregion

    public override void Start()
    {
        base.Start();

        _checkElectrifiedNeighbours();

        _updateAnimLink();
    }

    protected override void _onStateChange(eBlockState _previousState, eBlockState _nextState)
    {
        // Start already checks the neighbours, so the first move out of BS_Unkown is skipped.
        if (_previousState != eBlockState.BS_Unkown && _nextState == eBlockState.BS_Standing)
        {
            _checkElectrifiedNeighbours();
        }
        else if (_nextState == eBlockState.BS_Electrified)
        {
            _goToElectricState(eElectricState.Charged);
        }
        else if (IsRemovingState(_nextState))
        {
            _goToElectricState(eElectricState.Uncharged);
        }
    }

    public override void OnNeighbourElectricContact(BtmBlockElectric _other)
    {
        if (CanConnectWith(_other))
        {
            _goToElectricState(eElectricState.Charged);
        }
    }

    protected override void _onElectricStateChanged()
    {
        base._onElectricStateChanged();

        // Losing charge recomputes the links before the animation is updated.
        if (m_electricState == eElectricState.Uncharged)
        {
            _recomputeLinks();
        }

        _updateAnimLink();
    }

    protected override void _onConnectorChanged()
    {
        _updateAnimLink();
    }
}
