/*
 * Pops up a notification the first time the player meets a block type listed in the faceblock
 * gallery. Block collection and discovery triggers both lead to showPopupIfNecessary, which
 * normalizes the type, skips types already unlocked or hidden from the gallery, records the unlock
 * and builds a preview actor before showing. Clicking through marks the block Viewed and opens the
 * gallery on it, so a faceblock goes Locked, Unlocked, then Viewed.
 */
using UnityEngine;

public class FaceblockPopup : NotificationPopup
{
	public Transform	popupBlockPivot;

	BtmBlockPalette.PaletteSlot	blockType;

	protected override void Awake ()
	{
		base.Awake();

		// These static events are removed again in OnDestroy, so a destroyed popup is no longer
		// called.
		BtmMain.onCollectBlock				+= onCollectBlock;
		BtmBlockTrigger.onPlayerTrigger		+= onPlayerTrigger;

		BtmMain.onLevelFinished += onLevelFinished;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		
		BtmMain.onCollectBlock			-= onCollectBlock;
		BtmBlockTrigger.onPlayerTrigger	-= onPlayerTrigger;

		BtmMain.onLevelFinished -= onLevelFinished;
	}

	void onLevelFinished (LevelInfo _levelInfo, BtmAlimentaryStack _btmAlimentaryStack, BtmLevel _level)
	{
		// A popup still on screen is closed when the level finishes.
		if (visible)
			hidePopup();
	}

	void onCollectBlock (ActorBase _block)
	{
		showPopupIfNecessary((BtmBlockPalette.PaletteSlot) _block.ID);
	}
	
	void onPlayerTrigger (TriggerEventType _eventType, Psychobot _player)
	{
		switch (_eventType)
		{
		// Each discovery trigger maps to a fixed block type; other event types are ignored.
		case TriggerEventType.DiscoverFence:	showPopupIfNecessary(BtmBlockPalette.PaletteSlot.Fence);	break;
		case TriggerEventType.DiscoverObsidian:	showPopupIfNecessary(BtmBlockPalette.PaletteSlot.Obsidian);	break;
		case TriggerEventType.DiscoverPeter:	showPopupIfNecessary(BtmBlockPalette.PaletteSlot.ManualBreak);break;
		case TriggerEventType.DiscoverCloud:	showPopupIfNecessary(BtmBlockPalette.PaletteSlot.Cloud);	break;
		}
	}

	void showPopupIfNecessary (BtmBlockPalette.PaletteSlot _blockType)
	{
		// some blocks are common faceblocks
		switch (_blockType)
		{
		case BtmBlockPalette.PaletteSlot.Memory2:
		case BtmBlockPalette.PaletteSlot.Memory3:
			// Memory2 and Memory3 share the Memory1 faceblock, so collecting any of them unlocks
			// and shows Memory1.
			_blockType = BtmBlockPalette.PaletteSlot.Memory1;
			break;
		}

		// ignore if already unlocked
		var state = BtmGameProfile.current.faceblocks[_blockType];
		if (state != FaceblockState.Locked)
			return;

		// ignore if the block is not shown among the faceblocks
		if (!BtmMain.Instance.GameplayTable.m_defaultBlockPalette[_blockType].showInFaceblock)
			return;

		blockType = _blockType;
		Debug.Log("collect new block type: "+blockType);

		markAsUnlocked();

		popupBlockPivot.destroyChildren();
		BtmFactory.CreateDummyActor((int)blockType, popupBlockPivot);

		showPopup();
	}

	void markAsUnlocked ()
	{
		if (BtmGameProfile.current != null)
			BtmGameProfile.current.faceblocks[blockType] = FaceblockState.Unlocked;
	}

	void markAsViewed ()
	{
		if (BtmGameProfile.current != null)
			BtmGameProfile.current.faceblocks[blockType] = FaceblockState.Viewed;
	}

	protected override void onClicked ()
	{
		markAsViewed();
		BtmMain.Instance.loadIngameMenu(GalleryTab.Block, blockType);
	}
}
