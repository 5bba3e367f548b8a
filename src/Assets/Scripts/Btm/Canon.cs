using UnityEngine;

/// <summary>
/// The canon model of a BtmBlockCanon: its animations, the point blocks are attracted to, and the central button
/// whose animation shows the canon type (and when it is pressed or empty)
/// </summary>
public class Canon : MonoBehaviour
{
	public enum eMode
	{
		Auto,
		Multi,
		Manu
	}

	public CanonAnimationPlayer AnimationPlayer;
	public Transform AttractionPoint;

	public tk2dAnimatedSprite CenterSprite;
	// center button clip of each mode, the active clip adds CenterClipActiveSuffix
	public string[] CenterClips = { "auto", "multi", "manu" };
	public string CenterClipActiveSuffix = "_on";

	public void PlayCenterAnim(eMode _mode, bool _bActive = false)
	{
		if (CenterSprite == null)
		{
			return;
		}

		string clip = CenterClips[(int)_mode];
		if (_bActive)
		{
			clip += CenterClipActiveSuffix;
		}

		if (!CenterSprite.isPlaying(clip))
		{
			CenterSprite.Play(clip);
		}
	}
}
