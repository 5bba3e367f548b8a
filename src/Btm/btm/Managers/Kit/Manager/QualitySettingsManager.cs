using UnityEngine;

// Manager slot for the quality settings (Manager.quality): registered while it lives.
public class QualitySettingsManager : MonoBehaviour
{
	void Awake()
	{
		Manager.quality = this;
	}

	void OnDestroy()
	{
		if (Manager.quality == this)
		{
			Manager.quality = null;
		}
	}
}
