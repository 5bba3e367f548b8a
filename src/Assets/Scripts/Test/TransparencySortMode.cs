/*
 * Lets a debug view read and set the camera's transparency sort mode, pushing it to the camera
 * only when the value changes.
 */
using UnityEngine;

public class TransparencySortMode : MonoBehaviour
{
	private UnityEngine.TransparencySortMode sortMode;

	[BtmEditorLiveDebugViewData("SortMode")]
	public UnityEngine.TransparencySortMode SortMode
	{
		get
		{
			return sortMode;
		}
		
		set
		{
			if (sortMode != value)
			{
				sortMode = value;
				camera.transparencySortMode = sortMode;
			}
		}
	}
	
	void Update()
	{
		
	}
}
