using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// General BtmBlockElectric object. Abstract all the connectors LeftRightUpDown. LinksSprite
/// </summary>
public class BtmBlockElectric : BtmBlockBase
{
    /// <summary>
    /// Charged is 0, so default(eElectricState) is Charged; m_electricState starts as Uncharged
    /// explicitly.
    /// </summary>
    public enum eElectricState
    {
        Charged = 0,
        Uncharged
    }

    #region Sub objects

    /// <summary>
    /// Visual of the electric beams links
    /// </summary>
    public tk2dAnimatedSprite m_linksSprite;

    #endregion

    #region Helpers

    /// <summary>
    /// Helper
    /// </summary>
    private List<BtmBlockElectric> m_HelperLinks = new List<BtmBlockElectric>(100);

    /// <summary>
    /// Helper
    /// </summary>
    private List<BtmBlockElectric> m_HelperGenerator = new List<BtmBlockElectric>(100);

    /// <summary>
    /// Helper
    /// </summary>
    private List<BtmBlockElectric> m_HelperLinkedLinks = new List<BtmBlockElectric>(100);

    /// <summary>
    /// Utility function to determine if two actors have mapping connector of electricity together
    /// </summary>
    /// <param name="_actor1">First actor to test</param>
    /// <param name="_connectorArray1">Connector array ofehe first actor</param>
    /// <param name="_actor2">Second actor to test</param>
    /// <param name="_connectorArray2">Connector array of the second actor</param>
    /// <returns>If the actor are neighbours and have connecting/mapping connectors</returns>
    protected static bool _ConnectorMatch(BtmBlockBase _actor1, ref bool[] _connectorArray1, BtmBlockBase _actor2, ref bool[] _connectorArray2)
    {
        // Connector indexes are 0 N, 1 S, 2 W and 3 E. Only the sign of each difference is tested,
        // so any two blocks on one row or column can match; the same cell never does.
        int diffX = _actor1.GlobalCellIDx - _actor2.GlobalCellIDx;
        int diffY = _actor1.GlobalCellIDy - _actor2.GlobalCellIDy;

        if (diffX * diffY == 0) // Neighbours
        {
            if (diffX != 0) // Horizonatl neighbouring on same level
            {
                // On the right
                if (diffX > 0) // actor2 is on the left of actor1
                {
                    return (_connectorArray1[2] && _connectorArray2[3]);
                }
                else // Actor2 On the right of actor 1
                {
                    return (_connectorArray1[3] && _connectorArray2[2]);
                }
            }
            else if (diffY != 0) // Vertical neighbouring on same horizontal grid line (same x)
            {
                // On the up
                if (diffY > 0) // actor2 is on the below actor1
                {
                    // Larger y is north here: actor1's south connector meets actor2's north one.
                    return (_connectorArray1[1] && _connectorArray2[0]);
                }
                else // Actor2 On the up of actor 1
                {
                    return (_connectorArray1[0] && _connectorArray2[1]);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Recursive helper to generate the list of connected block to generators
    /// </summary>
    /// <param name="_item">Item to update into the recusive function</param>
    /// <param name="_linksAttachedToGenerator">List of acutal links attached to generator</param>
    private static void _generateLinksAttachedToGeneratorList(BtmBlockElectric _item, ref List<BtmBlockElectric> _linksAttachedToGenerator)
    {
        // Depth-first walk from one generator through charged, non-generator blocks whose facing
        // connectors are both usable. Other generators end the walk, and the Contains check stops
        // loops.
        for (int i = 0; i < 4; ++i)
        {
            if (_item._canConnect(i))
            {
                // GetActorAt takes the row (y) before the column (x).
                BtmBlockElectric o = _item.Level.GetActorAt(_item.m_layer, _item.GlobalCellIDy + ActorBase.Neighbour[i, 1], _item.GlobalCellIDx + ActorBase.Neighbour[i, 0]) as BtmBlockElectric;
                if (o != null && o.IsCharged() && o._canConnect(ActorBase.m_OppositeNSWE[i]) && !o.IsGenerator() && !_linksAttachedToGenerator.Contains(o))
                {
                    _linksAttachedToGenerator.Add(o);
                    _generateLinksAttachedToGeneratorList(o, ref _linksAttachedToGenerator);
                }
            }
        }
    }

    /// <summary>
    /// Recursive helper to generate the list of connected block to generators
    /// </summary>
    /// <param name="_item">Item to update into the recusive function</param>
    /// <param name="_links">List of acutal links attached</param>
    /// <param name="_generators">List of generator attached</param>
    private static void _generateLinksAndGeneratorList(BtmBlockElectric _item, ref List<BtmBlockElectric> _links, ref List<BtmBlockElectric> _generators)
    {
        // Same walk, but it also crosses generators, collecting the whole charged group reachable
        // from _item, with generators kept apart.
        for (int i = 0; i < 4; ++i)
        {
            if (_item._canConnect(i))
            {
                BtmBlockElectric o = _item.Level.GetActorAt(_item.m_layer, _item.GlobalCellIDy + ActorBase.Neighbour[i, 1], _item.GlobalCellIDx + ActorBase.Neighbour[i, 0]) as BtmBlockElectric;
                if (o != null && o.IsCharged() && o._canConnect(ActorBase.m_OppositeNSWE[i]))
                {
                    if (o.IsGenerator())
                    {
                        if (!_generators.Contains(o))
                        {
                            _generators.Add(o);
                            _generateLinksAndGeneratorList(o, ref _links, ref _generators);
                        }
                    }
                    else
                    {
                        if (!_links.Contains(o))
                        {
                            _links.Add(o);
                            _generateLinksAndGeneratorList(o, ref _links, ref _generators);
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Store the neighbouring charged cell count
    /// </summary>
    private int m_distantConnectionCount = 0;
    /// <summary>
    /// Array of actual connector state
    /// </summary>
    [SerializeField]
    protected bool[] m_connect = new bool[4];
    /// <summary>
    /// Eletric state of the actor
    /// </summary>
    protected eElectricState m_electricState = eElectricState.Uncharged;
    /// <summary>
    /// Used to disable connectors. Typically while rendered invisible off camera.
    /// </summary>
    bool m_connectorsUsable = true;

    /// <summary>
    /// Shared object for all block that will spin (like electric storm tower pivot)
    /// </summary>
    protected Cogs m_cogs=null;

    #endregion


    #region Properties

    public int DistantConnectionCount
    {
        get { return m_distantConnectionCount; }
    }

    /// <summary>
    /// Get or Set the north electric connector. Data is exposed to editor/tweaking system.
    /// </summary>
    [BtmEditorData("ConnectorN", "Electric Connector North")]
    public bool ConnectorN
    {
        get { return m_connect[0]; }
        set { _setConnector(0, value); }
    }

    /// <summary>
    /// Get or Set the south electric connector. Data is exposed to editor/tweaking system.
    /// </summary>
    [BtmEditorData("ConnectorS", "Electric Connector South")]
    public bool ConnectorS
    {
        get { return m_connect[1]; }
        set { _setConnector(1, value); }
    }

    /// <summary>
    /// Get or Set the west electric connector. Data is exposed to editor/tweaking system.
    /// </summary>
    [BtmEditorData("ConnectorW", "Electric Connector West")]
    public bool ConnectorW
    {
        get { return m_connect[2]; }
        set { _setConnector(2, value); }
    }

    /// <summary>
    /// Get or Set the east electric connector. Data is exposed to editor/tweaking system.
    /// </summary>
    [BtmEditorData("ConnectorE", "Electric Connector East")]
    public bool ConnectorE
    {
        get { return m_connect[3]; }
        set { _setConnector(3, value); }
    }

    public eElectricState ElectricState
    {
        get { return m_electricState; }
    }

    /// <summary>
    /// Reads the raw connectors and ignores m_connectorsUsable.
    /// </summary>
    public bool AnyConnectorLink
    {
        get
        {
            for (int i = 0; i < 4; ++i)
            {
                if (m_connect[i])
                {
                    return true;
                }
            }
            return false;
        }
    }


    #endregion

    #region Public functions

    public override void Awake()
    {
        base.Awake();

        _checkCogs();
    }

    protected override void Update()
    {
        base.Update();

        // Cogs animate every frame; StartRotate and StopRotate follow the charge.
        if (m_cogs != null)
        {
            m_cogs.Update();
        }
    }

    /// <summary>
    /// Helper to know is the block is charged, return true if so
    /// </summary>
    /// <returns></returns>
    public bool IsCharged()
    {
        return m_electricState == eElectricState.Charged;
    }

    /// <summary>
    /// Helper to know if the blocks can effectively connect together, based on state and connectors
    /// </summary>
    /// <param name="_other">Block to test against as connecting partner</param>
    /// <returns>If the two blocks should be able to connect together to transmit elecrtic load</returns>
    public bool CanConnectWith(BtmBlockElectric _other)
    {
        // Only the other block's charge matters; this block may be uncharged.
        if (_other.ElectricState == eElectricState.Charged)
        {
            return ConnectorMatch(_other);
        }
        return false;
    }

    /// <summary>
    /// Helper to know if two blocks has connectors mapping/matching together
    /// </summary>
    /// <param name="_other">block to test query</param>
    /// <returns>If at least one connector match</returns>
    public bool ConnectorMatch(BtmBlockElectric _other)
    {
        return _ConnectorMatch(this, ref m_connect, _other, ref _other.m_connect);
    }

    /// <summary>
    /// Public accessor to --protected-- _setConnector method. Set the specified connector to a value.
    /// </summary>
    /// <param name="_id">Connector to set</param>
    /// <param name="_value">Value tp set</param>
    public void SetConnector(int _id, bool _value)
    {
        _setConnector(_id, _value);
    }

    /// <summary>
    /// Public access to protected _checkReconnectLink
    /// </summary>
    public void CheckLinks()
    {
        _checkReconnectLink();
    }

    #endregion

    #region Protected functions
    protected override bool _onMoveGridAlign(int _dirx, int _diry, bool _bDeferredGroupHandling)
    {
        bool _res = base._onMoveGridAlign(_dirx, _diry, _bDeferredGroupHandling);
        // Links are rechecked after every grid-aligned move; this can only add charge, never
        // remove it.
        _checkReconnectLink();
        return _res;
    }

    protected virtual void _onConnectorChanged()
    {
        _updateAnimLink();
    }

    protected virtual void _onElectricStateChanged()
    {
        if (m_electricState == eElectricState.Charged)
        {
            // Only charging notifies the neighbours; losing charge notifies no one here.
            _propagateElectrified();
        }

        if (m_cogs!=null)
        {
            if (ElectricState == eElectricState.Charged)
            {
                m_cogs.StartRotate();
            }else
            {
                m_cogs.StopRotate();
            }
        }
    }

    protected virtual bool IsGenerator()
    {
        return false;
    }

    public virtual void OnDistantElectricContactBegin(int _dirID)
    {
        // Contacts on an unusable or absent connector are not counted.
        if (_canConnect(_dirID))
        {
            m_distantConnectionCount++;

            if (ElectricState == eElectricState.Uncharged)
            {
                // Electric state first, so the charge and the neighbour notification come before
                // the block state changes.
                _goToElectricState(eElectricState.Charged);
                _goToState(eBlockState.BS_Electrified);
            }
        }
    }

    public virtual void OnDistantElectricContactEnd(int _dirID)
    {
        // An End whose connector became unusable after its Begin is not counted, which leaves the
        // count raised.
        if (_canConnect(_dirID))
        {
            // Clamped at zero, so an extra End cannot make the count negative.
            if (m_distantConnectionCount > 0)
            {
                m_distantConnectionCount--;
            }

            // The block stays charged while any distant contact, or a charged, standing, matching
            // neighbour, remains.
            if (m_distantConnectionCount == 0 &&
                ElectricState == eElectricState.Charged &&
                !_atLeastOnElectirifiedNeighbour())
            {
                _goToElectricState(eElectricState.Uncharged);
                _goToState(eBlockState.BS_Standing);
            }
        }
    }

    /// <summary>
    /// Called on each electric block faced by a usable connector of a charging block, whatever that
    /// block's own connectors.
    /// </summary>
    public virtual void OnNeighbourElectricContact(BtmBlockElectric _other)
    {
    }

    /// <summary>
    /// Helper to attempt to connect with possible neighbours
    /// </summary>
    protected void _checkReconnectLink()
    {
        if (m_level != null)
        {
            int i;
            BtmBlockElectric _o;
            for (i = 0; i < 4; ++i)
            {
                if (_canConnect(i))
                {
                    // Looks in the block's own layer, while the other neighbour helpers use
                    // BLT_Physics.
                    _o = m_level.GetActorAt(m_layer, m_globalCellID.y + ActorBase.Neighbour[i, 1], m_globalCellID.x + ActorBase.Neighbour[i, 0]) as BtmBlockElectric;
                    // Only charges: a matching charged neighbour is needed, and nothing here
                    // uncharges.
                    if (_o != null && CanConnectWith(_o))
                    {
                        // Here the block state changes before the charge, the reverse of
                        // OnDistantElectricContactBegin.
                        _goToState(eBlockState.BS_Electrified);
                        _goToElectricState(eElectricState.Charged);
                    }
                }
            }
        }
        else
        {
            Debug.Log("foo");
        }
    }

    /// <summary>
    /// Helper to create/destroy cogs
    /// </summary>
    protected void _checkCogs()
    {
        // Cogs exist only while some connector is set, usable or not. They are created once, and
        // after that only their visibility follows the connectors.
        if (AnyConnectorLink)
        {
            if (m_cogs == null)
            {
                const float offSetZ = -0.0002f;
                m_cogs = new Cogs(this,VisualBase,offSetZ);
            }
            m_cogs.Visibility(true, ConnectorN, ConnectorS, ConnectorE, ConnectorW);
        }
        else
        {
            if (m_cogs != null)
            {
                m_cogs.Destroy();
                m_cogs = null;
            }
        }
    }

    protected void _setConnectorsUsable(bool _bUsable)
    {
        if (m_connectorsUsable != _bUsable)
        {
            // Only the link animation is refreshed; charge and distant counts are left as they
            // are.
            m_connectorsUsable = _bUsable;
            _updateAnimLink();
        }
    }

    protected void IncreaseDistantConnectionCount()
    {
        // Raises the count without charging the block, unlike OnDistantElectricContactBegin.
        m_distantConnectionCount++;
    }

    protected void DecreaseDistantConnectionCount()
    {
        if (m_distantConnectionCount > 0)
        {
            m_distantConnectionCount--;
        }
    }

    /// <summary>
    /// Helper to set one connector to a given value. 
    /// If changed, update the block state
    /// </summary>
    /// <param name="id">Connector to set</param>
    /// <param name="_value">Value to apply to the connector</param>
    protected void _setConnector(int id, bool _value)
    {
        if (m_connect[id] != _value)
        {
            m_connect[id] = _value;
            _onConnectorChanged();
        }

        // Runs even when the value is unchanged, so every set refreshes the cogs.
        _checkCogs();

    }

    protected void _goToElectricState(eElectricState _electricState)
    {
        // Hooks run only on a real change, so repeating the current state does nothing.
        if (m_electricState != _electricState)
        {
            m_electricState = _electricState;
            _onElectricStateChanged();
        }
    }

    protected void _propagateElectrified()
    {
        if (ElectricState == eElectricState.Uncharged ||
            m_level == null)
        {
            return;
        }

        int i;
        for (i = 0; i < 4; ++i)
        {
            if (_canConnect(i))
            {
                int x = ActorBase.Neighbour[i, 0];
                int y = ActorBase.Neighbour[i, 1];
                // GlobalLiID is offset by the y step and GlobalCoID by the x step, matching
                // GetActorAt's row-then-column order.
                ActorBase _actor = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, GlobalLiID + y, GlobalCoID + x);
                if (_actor != null && _actor != this)
                {
                    BtmBlockElectric _b = _actor.GetComponent<BtmBlockElectric>();
                    if (_b != null)
                    {
                        _b.OnNeighbourElectricContact(this);
                    }
                }
            }
        }
    }

    protected void _checkElectrifiedNeighbours()
    {
        if (m_level == null)
        {
            return;
        }

        // Only uncharged blocks look for a source: a charged, standing neighbour with matching
        // connectors.
        if (m_electricState == eElectricState.Charged)
        {
            return;
        }

        int i;
        for (i = 0; i < 4; ++i)
        {
            if (_canConnect(i))
            {
                int x = ActorBase.Neighbour[i, 0];
                int y = ActorBase.Neighbour[i, 1];
                ActorBase _actor = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, GlobalLiID + y, GlobalCoID + x);
                if (_actor != null && _actor != this)
                {
                    BtmBlockElectric _b = _actor as BtmBlockElectric;
                    if (_b != null && _b.ElectricState == eElectricState.Charged && _b.Standing && _b.ConnectorMatch(this))
                    {
                        _goToState(eBlockState.BS_Electrified);
                        _goToElectricState(eElectricState.Charged);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only a charged, standing neighbour with matching connectors counts; distant contacts are not
    /// considered here.
    /// </summary>
    protected bool _atLeastOnElectirifiedNeighbour()
    {
        int i;
        for (i = 0; i < 4; ++i)
        {
            if (_canConnect(i))
            {
                int x = ActorBase.Neighbour[i, 0];
                int y = ActorBase.Neighbour[i, 1];
                ActorBase _actor = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, GlobalLiID + y, GlobalCoID + x);
                if (_actor != null && _actor != this)
                {
                    BtmBlockElectric _b = _actor.GetComponent<BtmBlockElectric>();
                    if (_b != null && _b.ElectricState == eElectricState.Charged && _b.Standing && _b.ConnectorMatch(this))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Helper the query connector on/off state
    /// </summary>
    /// <param name="_idDir">DireId in which the question is asked</param>
    /// <returns>True if that connector is on. False otherwise</returns>
    protected bool _canConnect(int _idDir)
    {
        // Unusable connectors hide all four directions at once; _idDir must be 0 to 3.
        return m_connectorsUsable && m_connect[_idDir];
    }


    /// <summary>
    /// Helper to compute/recompute blocks links.
    /// 
    /// Should be used typically when a linking blocks is uncharged or removed from the level
    /// </summary>
    protected void _recomputeLinks()
    {
        if (m_level == null)
        {
            return;
        }


        m_HelperLinks.Clear();
        m_HelperGenerator.Clear();

        _generateLinksAndGeneratorList(this, ref m_HelperLinks, ref m_HelperGenerator);

        // With a generator in the group, links it still reaches stay charged and the rest lose
        // charge; with none, every link loses charge.
        if (m_HelperGenerator.Count > 0)
        {
            m_HelperLinkedLinks.Clear();

            for (int i = 0; i < m_HelperGenerator.Count; ++i)
            {
                _generateLinksAttachedToGeneratorList(m_HelperGenerator[i], ref m_HelperLinkedLinks);
            }



            // The generator walks see only this group, so their list is a subset of m_HelperLinks;
            // equal counts mean every link still reaches a generator.
            if (m_HelperLinkedLinks.Count != m_HelperLinks.Count)
            {
                BtmBlockElectric _e;
                for (int i = 0; i < m_HelperLinks.Count; ++i)
                {
                    _e = m_HelperLinks[i];
                    if (!m_HelperLinkedLinks.Contains(_e))
                    {
                        _e._goToState(eBlockState.BS_Standing);
                        _e._goToElectricState(eElectricState.Uncharged);
                    }
                }
            }

        }else if (m_HelperLinks.Count > 0)
        {
            foreach (BtmBlockElectric _e in m_HelperLinks)
            {
                _e._goToState(eBlockState.BS_Standing);
                _e._goToElectricState(eElectricState.Uncharged);
            }

        }
    }

    /// <summary>
    /// Helper to toggle the electrical state of the block (on to off, or off to on)
    /// </summary>
    protected void _toggleElectricalState()
    {
        // Only the electric state flips; the block state is left unchanged.
        if (m_electricState == eElectricState.Charged)
        {
            _goToElectricState(eElectricState.Uncharged);
        }
        else
        {
            _goToElectricState(eElectricState.Charged);
        }
    }

    protected virtual void _updateAnimLink()
    {
    }

    #endregion
}
