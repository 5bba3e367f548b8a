/*
 * Plays a cutscene from Start: it starts the optional music and feedback loop, hides and resets
 * every shot, then shows and plays the shots one after another. Each shot drives the shared fader
 * for its own fade-in and fade-out. After the last shot, or on interrupt, it stops the loop, calls
 * the finish hook and unloads the loaded scene. totalDuration is the sum of the shots' clip
 * lengths, taken before playback begins.
 */
using System.Collections;
using UnityEngine;

public class Cinematic : BaseMonoBehaviour
{
	public LoadableSceneRoot	sceneRoot;
	public AudioNodes			musicTrack;
	public FeedbackLoop			fxTrack;
	FeedbackManager.LoopInstance fxHandle;
	public Shot[]				shots;
	public MenuSprite			fader;

	public bool isPlaying { get; private set; }
	public float startTime { get; private set; }
	public float totalDuration { get; private set; }

	protected void Start ()
	{
		initTime();
		StartCoroutine(playSequence());
	}

	IEnumerator playSequence ()
	{
		isPlaying = true;
		onSequenceStarted();

		if (musicTrack)
			Manager.audio.MusicPlayer.PlayTrack(musicTrack, false);

		if (fxTrack)
			fxHandle = Manager.feedback.play(fxTrack);

		for (int i=0;i<shots.Length;i++)
		{
			var shot = shots[i];
			shot.init();
		}

		for (int i=0;i<shots.Length;i++)
		{
			// The previous shot is hidden one frame later, so the next shot is already active when
			// it goes away.
			if (i > 0)
				StartCoroutine(delayDeactivation(shots[i-1]));

			var shot = shots[i];
			shot.setActive(true);
			yield return StartCoroutine(shot.play(fader));
		}

		finish();
	}

	void finish ()
	{
		isPlaying = false;

		if (fxHandle != null)
			Manager.feedback.stop(ref fxHandle);

		onSequenceFinished();
		sceneRoot.loadedScene.unload();
	}

	public void interrupt ()
	{
		if (!isPlaying)
			return;

		// This also cancels the shot waits and any pending delayed deactivation before finishing.
		StopAllCoroutines();
		finish();
	}

	IEnumerator delayDeactivation (Shot _shot)
	{
		yield return null;
		_shot.setActive(false);
	}

	void initTime ()
	{
		startTime = Time.time;
		totalDuration = 0f;
		for (int i=0;i<shots.Length;i++)
		{
			var shot = shots[i];
			totalDuration += shot.clips.length;
		}
	}

	protected virtual void onSequenceStarted ()
	{
		Debug.Log("onSequenceStarted " + name);
	}

	protected virtual void onSequenceFinished ()
	{
		Debug.Log("onSequenceFinished " + name);
	}

	[System.Serializable]
	public class Shot
	{
		public AnimationGroup	clips;
		public Fade				fadeIn;
		public Fade				fadeOut;

		GameObject gameObject
		{
			// A shot's object is the one holding its first clip's Animation.
			get { return clips.nodes[0].animation.gameObject; }
		}

		public void init ()
		{
			setActive(false);
			gameObject.transform.positionY(0f);
		}

		public void setActive (bool _active)
		{
			gameObject.SetActive(_active);
		}

		public IEnumerator play (MenuSprite _fader)
		{
			clips.play(false, false);

			// Alpha is cleared first, so a shot without a fade-in leaves the fader transparent.
			_fader.color.a = 0f;
			if (fadeIn.duration > 0f)
			{
				_fader.color = fadeIn.color;
				_fader.fadeOut(fadeIn.duration, 1f);
			}

			if (fadeOut.duration > 0f)
			{
				// The fade-out is timed to end with the clips; clips of 5 with a fade-out of 1
				// wait 4 and then fade for 1.
				yield return new WaitForSeconds(clips.length - fadeOut.duration);
				_fader.color = fadeOut.color;
				_fader.fadeIn(fadeOut.duration, 1f);
				yield return new WaitForSeconds(fadeOut.duration);
			}
			else
			{
				yield return new WaitForSeconds(clips.length);
			}
		}

		[System.Serializable]
		public class Fade
		{
			public float duration;
			public Color color = Color.black;
		}
	}
}
