/*
 * Runs the splash sequence from Awake. It starts loading the game scene and plays the splash
 * animation for its full length, unless Escape or the pad's Start, Back or B button is pressed
 * first. It then activates the main menu, fades out and destroys itself. Start plays the
 * background track if that track is not already playing.
 */
using System.Collections;
using UnityEngine;

public class MenuSplashScreen : BaseMonoBehaviour
{
    public LoadableScene gameScene;
    public AnimationGroup animSplash;
    public MenuSprite fader;
    public MasterColor layout;
    public float fadeDuration = 0.5f;
    public AudioNodes BackgroundMusicTEMP;

    protected void Awake()
    {
        StartCoroutine(playSequence());
    }

    protected void Start()
    {
        if (!Manager.audio.MusicPlayer.IsTrackPlaying(BackgroundMusicTEMP))
            Manager.audio.MusicPlayer.PlayTrack(BackgroundMusicTEMP, true);
    }

    private IEnumerator playSequence()
    {
        gameScene.load();
        animSplash.goToStart();

        animSplash.play();

        float endTime = Time.time + animSplash.length;
        while (Time.time < endTime)
        {
            if (Input.GetKey(KeyCode.Escape) || Manager.action && (Manager.action.isPressed(XboxInput.ButtonStart)
                || Manager.action.isPressed(XboxInput.ButtonBack)
                || Manager.action.isPressed(XboxInput.ButtonB)))
            {
                // Skipping zeroes the layout's alpha so the splash disappears at once.
                layout.color.a = 0;
                break;
            }
            yield return null;
        }

        BtmMain.Instance.activateMainMenu();
        fader.fadeOut(fadeDuration, 1);
        yield return waitForSeconds(fadeDuration);
        Destroy(gameObject);
    }
}
