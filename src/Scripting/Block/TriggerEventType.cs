// What a BtmBlockTrigger tells its listeners when the player steps on it (FaceblockPopup shows the block's faceblock).
public enum TriggerEventType
{
	DiscoverFence,
	DiscoverObsidian,
	DiscoverPeter,
	DiscoverCloud,
}
