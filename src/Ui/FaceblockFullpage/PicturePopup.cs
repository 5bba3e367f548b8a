/*
 * Popup for an unlocked picture; clicking it opens the in-game menu on galleryTab at that
 * picture's index.
 */
using UnityEngine;

public class PicturePopup : NotificationPopup
{
	public GalleryTab galleryTab;

	int pictureIndex;

	public void onUnlockPicture (int _index)
	{
		pictureIndex = _index;
		showPopup();
	}
	
	protected override void onClicked ()
	{
		BtmMain.Instance.loadIngameMenu(galleryTab, pictureIndex);
	}
}
