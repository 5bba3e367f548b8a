/*
 * Shows one block type's gallery page in its locked or unlocked look, treating every state but
 * Locked as unlocked, then toggles the locked objects, the unlocked objects and the icon pivots to
 * match.
 */
using UnityEngine;

public class FaceblockPage : BaseMonoBehaviour
{
	public BtmBlockPalette.PaletteSlot blockType;
	public GameObject[] lockedObjects;
	public GameObject[] unlockedObjects;
	public Transform[] iconPivots;

	public void setup (FaceblockState _state)
	{
		var unlocked = _state != FaceblockState.Locked;

		foreach (Transform iconPivot in iconPivots)
		{
			// Only empty pivots get a dummy actor of blockType, so repeated setup calls never
			// stack duplicate icons.
			if (iconPivot.childCount == 0)
				BtmFactory.CreateDummyActor((int)blockType, iconPivot);
		}

		setup(unlocked);
	}

	public void setup (bool _unlocked)
	{
		foreach (var lockedObject in lockedObjects)
			lockedObject.SetActive(!_unlocked);
		foreach (var unlockedObject in unlockedObjects)
			unlockedObject.SetActive(_unlocked);
		foreach (var iconPivot in iconPivots)
			iconPivot.gameObject.SetActive(_unlocked);
	}
}
