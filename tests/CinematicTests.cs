using UnityEngine;
using Xunit;

/// <summary>The cinematics: the intro before the first level played, the credits from the play screen; Escape skips.</summary>
public class CinematicTests
{
	static LoadableScene Scene(BtmLevelChapter _chapter)
	{
		return _chapter.cinematicScene;
	}

	static bool Playing(LoadableScene _scene)
	{
		// With no root, or its object inactive, the cinematic is taken as not playing.
		return _scene.root && _scene.root.gameObject.activeInHierarchy && _scene.root.getRegisteredObject<Cinematic>().isPlaying;
	}

	// the first Play of a new profile shows the intro, then the level; Escape cuts it short
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FirstPlayShowsTheIntro(bool _skip)
	{
		Menus.ToMainScreen();
		Assert.False(BtmGameProfile.current.introViewed);
		Menus.PlayLevel("chapter1", 0);
		LoadableScene intro = Scene(MetaGame.table.introCinematic);
		Assert.True(GameRun.Until(() => Playing(intro)), "intro playing");
		Cinematic cinematic = intro.root.getRegisteredObject<Cinematic>();
		// No level is loaded while the intro plays.
		Assert.Null(BtmMain.Instance.Level);

		int start = Time.frameCount;
		if (_skip)
		{
			GameRun.Frames(30);
			GameRun.Key(KeyCode.Escape);
		}
		Assert.True(GameRun.Until(() => !cinematic.isPlaying), "intro over");
		// At 60 frames a second: 30 frames are 0.5 s.
		float seconds = (Time.frameCount - start) / 60f;
		// Half the total duration tells a skipped intro from one played out.
		Assert.True(_skip ? seconds < cinematic.totalDuration / 2 : seconds > cinematic.totalDuration / 2, "intro lasted " + seconds + " s");
		Assert.False(intro.loaded);
		Assert.True(BtmGameProfile.current.introViewed);
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level != null && !Manager.mainMenu), "level started");
		Assert.Equal("chapter1_1", BtmMain.Instance.Level.Name);
	}

	// the credits' button of the play screen: the credits play, then the play screen comes back
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void CreditsPlayFromThePlayScreen(bool _skip)
	{
		GameRun.Fresh();
		Menus.WriteProfile(true);
		Menus.ToMainScreen(true);
		MainMenu menu = Manager.mainMenu;
		Menus.Click(((MenuScreenMain)menu.screenMain).buttonPlay);
		Assert.True(Menus.Focused(menu.screenPlay));
		Menus.Click(Menus.LevelButton(Menus.ChapterIndex("credits"), 0));
		LoadableScene credits = Scene(MetaGame.table.creditsCinematic);
		Assert.True(GameRun.Until(() => Playing(credits)), "credits playing");
		Assert.False(menu.screenPlay.allowInput);

		Cinematic cinematic = credits.root.getRegisteredObject<Cinematic>();
		// Escape pressed earlier is not heard.
		GameRun.Frames(40);	// the panels open (Escape is heard once they are open)
		if (_skip) GameRun.Key(KeyCode.Escape);
		// The wait is the credits' full length in frames at 60 a second.
		Assert.True(GameRun.Until(() => !credits.loaded, (int)(cinematic.totalDuration * 60)), "credits over");
		// Skipped credits end more than a second before start + duration.
		Assert.Equal(_skip, cinematic.startTime + cinematic.totalDuration > Time.time + 1f);
		Assert.True(BtmGameSave.achievements.watchTheCredits.completed);
		Assert.True(GameRun.Until(() => menu.screenPlay.allowInput), "play screen back");
		Assert.Null(BtmMain.Instance.Level);
	}
}
