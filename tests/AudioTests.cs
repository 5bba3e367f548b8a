using System.IO;
using Boomlagoon.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The background music follows the chapter tracklists (AudioBackgroundMusicPlayer, BtmLevelChapters,
/// MusicTracklist); feedback sounds.
/// </summary>
public class AudioTests
{
	/// <summary>
	/// True while the audio manager plays the AudioNodes asset loaded from audio/&lt;_music&gt;.
	/// </summary>
	static bool Playing(string _music)
	{
		return Manager.audio.isPlaying(Resources.Load<AudioNodes>("audio/" + _music));
	}

	[Fact]
	public void ChapterLevelPlaysItsLoopOfTheChapterTracklistAndUnlocksItInTheGallery()
	{
		SaveTests.PlayChapterLevel(1);
		Assert.True(Playing("Music2"));
		Assert.False(Playing("Music"));

		// The save is written and read back from disk, so the gallery unlock is checked as stored:
		// the profile's first music track is the chapter's.
		BtmGameSave.save();
		JsonObject profile = JsonObject.Parse(File.ReadAllText(GameSaveUtility.getFilePath(BtmGameSave.fileName))).GetObject("profile");
		Assert.Equal("Chapter 1 - B", profile.GetArray("musicTracks")[0].Str);
	}

	[Fact]
	public void EditModeStopsTheMusic()
	{
		SaveTests.PlayChapterLevel(1);
		BtmMain.Instance.ReloadLevel(BtmLevel.LevelMode.Edit);
		// The reload is given a few frames before the music is checked.
		GameRun.Frames(5);
		Assert.False(Playing("Music2"));
		Assert.False(Playing("Music"));
	}

	[Fact]
	public void LevelOutOfTheChaptersPlaysTheDefaultTracklist()
	{
		SaveTests.PlayChapterLevel(1);
		Directory.CreateDirectory(BtmLevelFactory.CommunityLevelsPath);
		// Chapter 1's second level is copied as a community level, so it is out of every chapter
		// and takes the default tracklist.
		File.Copy(Path.Combine(Host.resourcesPath, "levels", "chapter1_2.txt"), BtmLevelFactory.GetLevelPath("t-meta-music", BtmLevel.LevelType.Community), true);

		BtmMain.Instance.LoadLevel("t-meta-music", BtmLevel.LevelMode.Play, BtmLevel.LevelType.Community);
		Assert.True(GameRun.Until(() => BtmMain.Instance.Level.State == BtmLevel.LevelState.Active), "level loaded");
		Assert.True(Playing("Music"));
		Assert.False(Playing("Music2"));
	}

	/// <summary>Hears the sound effects started this frame (a sound without a clip stops in the frame it starts).</summary>
	class SfxListener : MonoBehaviour
	{
		public int heard;

		/// <summary>
		/// Counted in LateUpdate, after the frame's Updates, because a sound without a clip is gone
		/// by the next frame; a longer sound adds one per frame.
		/// </summary>
		void LateUpdate()
		{
			foreach (Transform sound in Manager.audio.transform)
			{
				if (sound.name == "audio_Sfx") ++heard;
			}
		}
	}

	[Fact]
	public void RewindPlaysItsFeedbackSound()
	{
		SaveTests.PlayChapterLevel(0);
		SfxListener listener = new GameObject("SfxListener").AddComponent<SfxListener>();
		Psychobot bot = BtmMain.Instance.MainPlayer;
		Host.SetKey(KeyCode.RightArrow, true);
		Assert.True(GameRun.Until(() => bot.GlobalCoID == 5 && bot.MovesHandlerState == BtmMovesHandler.MovesHandlerState.eMHS_Waiting));
		Host.SetKey(KeyCode.RightArrow, false);
		GameRun.Key(KeyCode.Z);
		Assert.True(GameRun.Until(() => bot.Inventory.InventoryActorsNum == 1), "glass collected");
		GameRun.Frames(30);
		// Walking and collecting make no sound effect, so whatever is heard after U comes from the
		// rewind.
		Assert.Equal(0, listener.heard);

		GameRun.Key(KeyCode.U);
		Assert.True(GameRun.Until(() => listener.heard > 0, 30));
		Assert.True(GameRun.Until(() => bot.Inventory.InventoryActorsNum == 0), "rewound");
	}
}
