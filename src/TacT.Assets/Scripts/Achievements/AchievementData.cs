using System;
using UnityEngine;

/// <summary>
/// One achievement of the AchievementTable: its Steam id, its name and, for a level challenge, its constraint.
/// </summary>
[Serializable]
public class AchievementData
{
	public enum Constraint
	{
		None,
		/// <summary>Finish levelConstraint with the memory bar full and itemCount blocks of itemType in the inventory.</summary>
		Inventory
	}

	/// <summary>The achievement's API name on Steam.</summary>
	public string id;

	public string name;

	public Constraint constraint;

	/// <summary>The level (file) of a level challenge.</summary>
	public TextAsset levelConstraint;

	public BtmBlockPalette.PaletteSlot itemType;

	public int itemCount;
}
