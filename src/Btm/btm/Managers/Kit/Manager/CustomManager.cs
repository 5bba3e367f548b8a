using UnityEngine;

// Manager slot for custom content (Manager.custom): registered while it lives.
public class CustomManager : MonoBehaviour
{
	void Awake()
	{
		Manager.custom = this;
	}

	void OnDestroy()
	{
		if (Manager.custom == this)
		{
			Manager.custom = null;
		}
	}
}
