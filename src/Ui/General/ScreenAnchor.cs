/*
 * Shifts a left- or right-anchored object's x from its Awake position to follow the screen's
 * aspect ratio; other anchors leave it in place.
 */
using UnityEngine;

public class ScreenAnchor : BaseMonoBehaviour
{
	public TextAnchor anchor;
	Vector2 initPos;

	void Awake ()
	{
		initPosition();
	}

	void Update ()
	{
		updatePosition();
	}

	void initPosition ()
	{
		initPos = transform.position;
		updatePosition();
	}

	void updatePosition ()
	{
		switch (anchor)
		{
		case TextAnchor.UpperLeft:
		case TextAnchor.MiddleLeft:
		case TextAnchor.LowerLeft:
			// Example at 1920x1080: 768*1920/1080 is about 1365.3, so left anchors move by
			// (1024-1365.3)*0.5, about -170.7, and right anchors by about +170.7.
			var screenWidthLeft = 768f * Screen.width / Screen.height;
			transform.positionX( initPos.x + (1024-screenWidthLeft) * 0.5f );
			break;
		
		case TextAnchor.UpperRight:
		case TextAnchor.MiddleRight:
		case TextAnchor.LowerRight:
			var screenWidthRight = 768f * Screen.width / Screen.height;
			transform.positionX( initPos.x - (1024-screenWidthRight) * 0.5f );
			break;
		}
}
}
