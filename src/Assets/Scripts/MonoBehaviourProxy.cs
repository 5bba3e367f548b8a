using UnityEngine;

// A hidden behaviour that runs coroutines for objects that are not behaviours (LoadableScene.load).
public class MonoBehaviourProxy : MonoBehaviour
{
	public static MonoBehaviourProxy instance { get; private set; }

	public static void init()
	{
		if (instance != null)
			return;
		GameObject go = new GameObject("MonoBehaviourProxy");
		go.hideFlags = HideFlags.HideAndDontSave;
		instance = go.AddComponent<MonoBehaviourProxy>();
	}
}
