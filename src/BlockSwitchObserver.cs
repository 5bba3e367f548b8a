/*
 * Declares a generic observer contract and an abstract block that observes BtmBlockSwitch subjects
 * and exposes a link anchor and switch icon.
 */
using UnityEngine;


public interface Observer<Type>
{
	void Notify(Type _subject);
}

// Observer
public abstract class BlockSwitchObserver : BtmBlockBase, Observer<BtmBlockSwitch>
{
	public abstract void Notify(BtmBlockSwitch _subject);
	
	public abstract Vector3 GetLinkAnchor();
	public abstract BtmBlockSwitch.SwitchIconID GetSwitchID();
}
