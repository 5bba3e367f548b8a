using System;

// What the level editor shows of a layer: the layer itself and, by palette ID, the blocks that can be put in it.
[Serializable]
public class LayerAttributes
{
	public bool		Visible				= true;
	/// <summary>
	/// There is one entry per palette slot, indexed by palette ID.
	/// </summary>
	public bool[]	m_actorVisibility	= new bool[BtmBlockPalette.NumSlots];

	/// <summary>
	/// Check that the visibilities match the number of palette slots
	/// </summary>
	public void CheckDataSize()
	{
		// Array.Resize keeps the existing entries; added slots are false, and slots past NumSlots
		// are dropped.
		if(m_actorVisibility == null)
			m_actorVisibility = new bool[BtmBlockPalette.NumSlots];
		else if(m_actorVisibility.Length != BtmBlockPalette.NumSlots)
			Array.Resize(ref m_actorVisibility, BtmBlockPalette.NumSlots);
	}
}
