using UnityEngine;


public interface Observer<Type>
{
	void Notify(Type _concreteObserver);
}

// Observer
public abstract class BlockSwitchObserver : BtmBlockBase, Observer<BtmBlockSwitch>
{
	public abstract void Notify(BtmBlockSwitch _concreteObserver);
	
	public abstract Vector3 GetLinkAnchor();
	public abstract BtmBlockSwitch.SwitchIconID GetSwitchID();
}
