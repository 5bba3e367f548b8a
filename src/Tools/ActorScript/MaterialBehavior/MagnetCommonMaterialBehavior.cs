/*
 * Shared base for magnet-driven materials. It records the distinct actors currently touching the
 * block with the subclass's chosen element. When none remain, and no other block in the same group
 * with a magnet-based behavior still has sources, the block is sent back to BS_Standing. The check
 * runs on every grid cell crossed and on every Update while the block is in BS_MagnetStanding.
 * Subclasses only pick the element.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class MagnetCommonMaterialBehavior : MaterialBehavior
{
	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected List<ActorBase>	m_magnetSources;
	protected BtmBlockBase		m_blockOwner;
	protected eElement			m_reactElement;

	/// <summary>
	/// Read once, in Init, and cached in m_reactElement.
	/// </summary>
	protected abstract eElement	GetFlyReactElement();

	protected override void Init()
	{
		// Uses as, so m_blockOwner is null for non-block owners; the later checks guard against
		// that.
		m_blockOwner = m_owner as BtmBlockBase;
		m_reactElement = GetFlyReactElement();
	}
	
	/// <summary>
	/// Reports 0 when the list was never created.
	/// </summary>
	public int MagnetSourceCount { get { return m_magnetSources == null ? 0 : m_magnetSources.Count;}}

	///------------------------------------------------
	/// CONTACT 
	///------------------------------------------------
	public override void OnElementContact( ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry )
	{
		base.OnElementContact( _sourceOrNil, _element, _dirx, _diry );
		
		if( _element == m_reactElement )
		{
			if( m_magnetSources==null )  m_magnetSources = new List<ActorBase>();
			if( m_magnetSources.Contains(_sourceOrNil)==false ) m_magnetSources.Add(_sourceOrNil);
		}
	}
	
	public override void OnElementContactEnd( ActorBase _sourceOrNil, eElement _element )
	{
		// on exclut l interaction en mode "undo/rewind"
		if( BtmRewind.instance.isUndoingUntilLastKeyframe )
			return;
		
		if( _element == m_reactElement && m_magnetSources!=null )
		{
			// Removing an actor that is not present does nothing.
			m_magnetSources.Remove(_sourceOrNil);
		}
	}
	
	public override void OnMoveAcrossGridCell()
	{
		_checkMagnetFlying();
	}
	
	public override void Update()
	{
		if (m_blockOwner != null && m_blockOwner.State == BtmBlockBase.eBlockState.BS_MagnetStanding)
		{
			_checkMagnetFlying();
		}
	}

	
	private void _checkMagnetFlying()
	{
		// The list must exist and be empty. A block that never received the element never falls
		// back through this path.
		if (m_magnetSources!=null && m_magnetSources.Count ==0 && m_blockOwner != null && m_blockOwner.Magnet)
		{
			if (m_blockOwner.Group != null)
			{
				for (int i = 0; i < m_blockOwner.Group.Count; i++)
				{
					BtmBlockBase linkBloc = m_blockOwner.Group.GetBlock(i);
					// Any other group member that still has sources keeps the whole group up.
					if (linkBloc != m_blockOwner && linkBloc.MaterialBehavior!=null && 
						linkBloc.MaterialBehavior is MagnetCommonMaterialBehavior && ((MagnetCommonMaterialBehavior)linkBloc.MaterialBehavior).MagnetSourceCount != 0) 
						return;
				}
			}
			m_blockOwner.GoToState(BtmBlockBase.eBlockState.BS_Standing);
		}
	}
}
