/*
 * Holds one LayerAttributes entry per layer, kept at BtmLayer.NumLayer entries, and answers which
 * layer shows a given actor slot. OnEnable runs CheckDataSize so the array is sized and filled
 * before any lookup, because the lookups index each entry's m_actorVisibility directly. Lookups
 * scan the layers in index order, take the first visible layer whose flag for the slot is set, and
 * turn that array index into the layer enum.
 */
using UnityEngine;
using System;

public class BtmLayerPalette : ScriptableObject
{
	[SerializeField]
	public LayerAttributes[] m_layersAttributes = new LayerAttributes[BtmLayer.NumLayer];
	/// <summary>
	/// Check that palette data size matches NumLayer
	/// </summary>
	void OnEnable()
	{
		CheckDataSize();
	}

	public void CheckDataSize()
	{
		if(m_layersAttributes == null)
			m_layersAttributes = new LayerAttributes[BtmLayer.NumLayer];
		else if(m_layersAttributes.Length != BtmLayer.NumLayer)
		{
			// Array.Resize keeps entries up to the new length. Growing adds null slots, which the
			// loop below fills, and shrinking drops the tail.
			Array.Resize(ref m_layersAttributes,BtmLayer.NumLayer);
		}

		for(int iLayerIndex = 0; iLayerIndex < m_layersAttributes.Length; iLayerIndex++)
		{
			if(m_layersAttributes[iLayerIndex] == null)
			{
				m_layersAttributes[iLayerIndex] = new LayerAttributes();
			}
			else
			{
				// Existing entries run their own size check. Entries created just above are left
				// as constructed.
				m_layersAttributes[iLayerIndex].CheckDataSize();
			}
		}
	}

	public bool IsSlotVisibleInAnyLayer( int _slot )
	{
		foreach( LayerAttributes layerAttributes in m_layersAttributes )
		{
			if( layerAttributes.Visible && layerAttributes.m_actorVisibility[_slot] )
			{
				return true;
			}
		}

		return false;
	}

	public bool IsSlotVisibleInAnyLayer( int _slot, out BtmLayer.eBtmLayerType _type )
	{
		foreach( LayerAttributes layerAttributes in m_layersAttributes )
		{
			if( layerAttributes.Visible && layerAttributes.m_actorVisibility[_slot] )
			{
				// The matching entry's array index becomes the enum value, so a match at index 2
				// yields the layer type whose underlying value is 2.
				_type = (BtmLayer.eBtmLayerType) Enum.ToObject( typeof(BtmLayer.eBtmLayerType), Array.IndexOf( m_layersAttributes, layerAttributes ) );
				
				return true;
			}
		}

		// When no layer matches, the out value is BLT_Physics and the result is false.
		_type = BtmLayer.eBtmLayerType.BLT_Physics;
		return false;
	}

	public BtmLayer.eBtmLayerType GetLayerForActor(BtmBlockPalette.PaletteSlot _slot)
	{
		// The Psychobot slot always maps to BLT_Player, without checking any layer's visibility.
		if(_slot == BtmBlockPalette.PaletteSlot.Psychobot)
		{
			return BtmLayer.eBtmLayerType.BLT_Player;
		}
		// This is the fallback when no visible layer has the slot enabled.
		BtmLayer.eBtmLayerType selectedLayer = BtmLayer.eBtmLayerType.BLT_Physics;
		int iterator = (int) _slot;
		foreach (var layer in m_layersAttributes)
		{
			if(layer.Visible && layer.m_actorVisibility[iterator] )
			{
				selectedLayer = (BtmLayer.eBtmLayerType) Enum.ToObject(typeof(BtmLayer.eBtmLayerType), Array.IndexOf( m_layersAttributes, layer ) );
				break;
			}
		}
		return selectedLayer;
	}
}
