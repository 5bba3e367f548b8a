using System;
using UnityEngine;

// The feedbacks that the game's code plays by name (FeedbackBank.block.*, FeedbackBank.gui.*).
// Their assets are set on the FeedbackManager of the main scene.
public class FeedbackBank
{
	public static Block block { get { return Manager.feedback.blockFeedbackBank; } }
	public static Gui gui { get { return Manager.feedback.guiFeedbackBank; } }

	// Feedbacks of the level's blocks.
	[Serializable]
	public class Block
	{
		public FeedbackLoop blockElectrifying;
		public FeedbackLoop blockFanLoop;
		public FeedbackLoop blockFiring;
		public FeedbackLoop blockMagnetAttracted;
		public FeedbackLoop canonDirectionActivated;
		public FeedbackOneshot canonFocusOn;
		public FeedbackOneshot canonRotate;
		public FeedbackOneshot canonStartAttract;
		public FeedbackOneshot cleanerBlockConsume;
		public FeedbackLoop cleanerOrigin;
		public FeedbackOneshot doorClose;
		public FeedbackOneshot doorOpen;
		public FeedbackOneshot elecBlockPassThrough;
		public FeedbackLoop elecOrigin;
		public FeedbackOneshot fireWoodEnd;
		public FeedbackOneshot fireWoodStart;
		public FeedbackLoop goldenChimes;
		public FeedbackLoop iceIdleTrail;
		public FeedbackLoop iceSlimeContactTrail;
		public FeedbackOneshot iceToCloud;
		public FeedbackOneshot laserBlockPassThrough;
		public FeedbackLoop laserOrigin;
		public FeedbackLoop magnetAttract;
		public FeedbackOneshot manualBreakStep2;
		public FeedbackOneshot sandToGlass;
		public FeedbackOneshot slimeDeath;
		public FeedbackOneshot slimeGroundIn;
		public FeedbackOneshot slimeGroundOut;
		public FeedbackOneshot switchGhostOn;
		public FeedbackOneshot switchOff;
		public FeedbackOneshot switchOn;
		public FeedbackLoop tntBip;
		public FeedbackOneshot tntExplosion;
		public FeedbackOneshot waterGroundIn;
		public FeedbackOneshot waterGroundOut;
	}

	// Feedbacks of the menus, the HUD and the camera.
	[Serializable]
	public class Gui
	{
		public FeedbackOneshot guiCameraMoveGeneric;
		public FeedbackOneshot guiCameraMoveMecanic;
		public FeedbackOneshot guiCameraMoveSlime;
		public FeedbackOneshot guiCameraMoveWater;
		public FeedbackOneshot guiHilightButton;
		public FeedbackOneshot guiRetry;
		public FeedbackOneshot guiReturnToPsy;
		public FeedbackOneshot guiRewind;

		// Menu musics, from the start of the game to its end.
		public AudioNodes[] backgroundMusicsByProgression = new AudioNodes[0];

		// Plays the menu music of the player's progression (_completion: 0 to 1).
		public void helperPlayBackgroundMusicDependingProgression(float _completion)
		{
			if (backgroundMusicsByProgression.Length == 0)
			{
				return;
			}
			int index = Mathf.Clamp((int)(_completion * backgroundMusicsByProgression.Length), 0, backgroundMusicsByProgression.Length - 1);
			Manager.audio.MusicPlayer.PlayTrack(backgroundMusicsByProgression[index], false);
		}
	}
}
