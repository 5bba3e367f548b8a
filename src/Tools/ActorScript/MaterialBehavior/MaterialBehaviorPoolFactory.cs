using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reused and new behaviors alike are Init'ed again for their new owner.
/// </summary>
public class MaterialBehaviorPoolFactory
{
	// released behaviors, by material, handed out again before any new one is made
	private Dictionary<eMaterial, Stack<MaterialBehavior>>	m_pools = new Dictionary<eMaterial, Stack<MaterialBehavior>>();
	private Transform										m_poolTR;

	///------------------------------------------------
	/// where the objects of the pooled behaviors wait (a burnt out fire decorator...)
	///------------------------------------------------
	public Transform PoolTR
	{
		get
		{
			if( m_poolTR == null )
			{
				// Made on first use. Once destroyed, it compares equal to null and a new one is
				// made.
				GameObject pool = new GameObject("MaterialBehaviorPool");
				m_poolTR = pool.transform;
			}
			return m_poolTR;
		}
	}

	///------------------------------------------------
	/// the behavior of the material, null for a material that has none
	///------------------------------------------------
	public MaterialBehavior CreateMaterialBehavior( ActorBase _owner, eMaterial _material )
	{
		MaterialBehavior behavior;
		Stack<MaterialBehavior> pool;
		// Emptied stacks stay in the dictionary, hence the count check.
		if( m_pools.TryGetValue(_material, out pool) && pool.Count > 0 )
		{
			behavior = pool.Pop();
		}
		else
		{
			behavior = _newMaterialBehavior(_material);
			// eMaterial.None has no behavior. Null is returned, and nothing is pooled for it.
			if( behavior == null )
				return null;
		}

		behavior.Init( _owner, _material );
		return behavior;
	}

	public void ReleaseMaterialBehavior( ref MaterialBehavior _behavior )
	{
		// Must not be null. The ref is cleared at the end so the caller cannot keep using a pooled
		// behavior.
		_behavior.OnEnterPool();

		Stack<MaterialBehavior> pool;
		// The pool is keyed by the behavior's MaterialID, not by the material the caller asked
		// for.
		if( !m_pools.TryGetValue(_behavior.MaterialID, out pool) )
		{
			pool = new Stack<MaterialBehavior>();
			m_pools.Add(_behavior.MaterialID, pool);
		}
		pool.Push(_behavior);
		_behavior = null;
	}

	private MaterialBehavior _newMaterialBehavior( eMaterial _material )
	{
		switch( _material )
		{
		case eMaterial.None:		return null;
		case eMaterial.Ice:			return new IceMaterialBehavior();
		case eMaterial.Sand:		return new SandMaterialBehavior();
		case eMaterial.TNT:			return new TNTMaterialBehavior();
		case eMaterial.Wood:		return new WoodMaterialBehavior();
		case eMaterial.Canon:		return new CanonMaterialBehavior();
		case eMaterial.Iron:		// attracted by the magnets like the pipes
		case eMaterial.Pipe:		return new PipeMaterialBehavior();
		case eMaterial.VoidGlitch:	return new VoidGlitchMaterialBehavior();
		case eMaterial.Cloud:		// a canon shot breaks the cloud and goes on (BtmBlockCanon._tryReject)
		case eMaterial.VoidWater:	// blocks can be rejected in: the canon projectiles aren't retained
		case eMaterial.VoidSlime:	return new VoidMaterialBehavior();
		// Any material not listed here gets the ground behavior.
		default:					return new GroundMaterialBehavior();
		}
	}
}
