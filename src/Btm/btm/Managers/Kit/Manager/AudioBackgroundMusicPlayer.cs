/*
 * Plays one background music track and, independently, one ambient track for the current level. It
 * keeps a separate audio handle for each, so either can be stopped without touching the other.
 * PlayTracklist and PlayAmbiantTracklist pick a MusicTracklist from the chapter table and an audio
 * loop from it. They then pass the loop to PlayTrack or PlayAmbiantTrack, which stop the previous
 * track on that channel and start the new one through Manager.audio. Both tracklist methods need
 * BtmMain.Instance and only log an error without it.
 */
using System;
using UnityEngine;

public class AudioBackgroundMusicPlayer : MonoBehaviour
{
    protected AudioSource[] audioSources = new AudioSource[2];
    protected int fadingTo = -1;
    protected int fadingFrom = -1;
    protected int playing = -1;
    protected float timeFade = 0.0f;
    protected float timeFadeElapsed = 0.0f;
    private AudioManager.AudioNodesHandler lastPlayingTrackH = null;
    private AudioManager.AudioNodesHandler lastPlayingAmbiantTrackH = null;

	void Awake()
	{
		this.enabled = false; // should only update when needed
	}
	
    /// <summary>
    /// Tracklist priority, lowest to highest: the chapter table default, then the level's chapter
    /// tracklist, then LevelKeyTracklist for a bonus level in a known chapter. With no default list
    /// the method logs and plays nothing, even if the chapter has a list of its own.
    /// </summary>
    public void PlayTracklist(BtmLevel _level)
    {
        if (BtmMain.Instance == null)
        {
            Debug.LogError("Should run the game to play tracklists");
            return;
        }
        BtmGameplayTable gameplayTable = BtmMain.Instance.GameplayTable;
        BtmLevelChapters chapterTable = gameplayTable.m_defaultChapters;
        MusicTracklist trackList = chapterTable.DefaultTracklist;

        // test error
        if (trackList == null)
        {
            Debug.LogError("Provide a default tracklist in the chapter table! Or else you will have no background music.");
            return;
        }

        BtmLevelChapter chapter = chapterTable.findChapter(_level);
        if (chapter != null && chapter.Tracklist != null)
        {
	        trackList = chapter.Tracklist;
        }

        
        // Special override for bonus worlds
        LevelInfo info = BtmMain.Instance.getLevelInfo();
        if ((chapter != null) && (info != null) && info.isBonusLevel && chapterTable.LevelKeyTracklist != null)
        {
            trackList = chapterTable.LevelKeyTracklist;
        }
        
        // SequentialLinkedToLevel picks the loop by level index, and SequentialLinkedToLevelKey by
        // the chapter's key index. Each falls back to the next loop in sequence when its index
        // stays -1, as every other play mode does.
        switch (trackList.playMode)
        {
            case MusicTracklist.PlayMode.SequentialLinkedToLevel:
                int levelId = -1;
                if (info != null)
                {
                    levelId = info.levelIndex;
                }
                if (levelId < 0)
                {
                    PlayTrack(trackList.GetNextAudioLoop(), false);
                }
                else
                {
                    PlayTrack(trackList.GetAudioLoop(levelId), false);
                }
                break;
            case MusicTracklist.PlayMode.SequentialLinkedToLevelKey:
                int chapterId = -1;
                if (chapterTable != null && chapter != null)
                {
                    chapterId = chapterTable.findChapterWithKeyIndex(chapter);
                }
                if (chapterId < 0)
                {
                    PlayTrack(trackList.GetNextAudioLoop(), false);
                }
                else
                {
                    PlayTrack(trackList.GetAudioLoop(chapterId), false);
                }
                break;
            default:
                PlayTrack(trackList.GetNextAudioLoop(), false);
                break;
        }
    }

    /// <summary>
    /// With _stopIfAlreadyPlaying false, a track that Manager.audio reports as playing is left
    /// running. With true, it is stopped and played again.
    /// </summary>
    public void PlayTrack(AudioNodesBase _track, bool _stopIfAlreadyPlaying)
    {
        // Check the current music
        if (!_stopIfAlreadyPlaying && this.IsTrackPlaying(_track))
        {
            return; // Nothing else to do, already playing the same track
        }

        // Stop all existing musics
        this.StopTrack();

        // Start the new music
        lastPlayingTrackH = Manager.audio.play(null, _track, false);
        DebugExt.AssertError(lastPlayingTrackH != null, "Music tracks need to have at least a looping node");

        // Unlock the reward on that audio node
        if (BtmMain.Instance && BtmMain.Instance.Level != null && BtmMain.Instance.Level.Mode == BtmLevel.LevelMode.Play)
        {
            // Reached only in Play mode, so starting a track in any other level mode, or with no
            // level loaded, unlocks nothing.
            BtmGameProfile.current.unlockTrack(_track);
        }
    }

    public void PlayAmbiantTracklist(BtmLevel _level)
    {
        if (BtmMain.Instance == null)
        {
            Debug.LogError("Should run the game to play tracklists");
            return;
        }
        BtmGameplayTable gameplayTable = BtmMain.Instance.GameplayTable;
        BtmLevelChapters chapterTable = gameplayTable.m_defaultChapters;
        MusicTracklist trackList = null;
        // Only the three void ground skins have ambience. VoidMecanic with sub-skin 0 uses the
        // meca list, and sub-skins 1 and 2 use the slime list. Any other skin or sub-skin leaves
        // trackList null and returns without stopping the current ambient track.
        switch (_level.GroundSkin)
        {
            case BtmBlockPalette.PaletteSlot.VoidMecanic:
                switch (_level.SubSkinID)
                {
                    case 0:
                        trackList = chapterTable.AmbiantTrackListMeca;
                        break;

                    case 1:
                        trackList = chapterTable.AmbiantTrackListSlime;
                        break;

                    case 2:
                        trackList = chapterTable.AmbiantTrackListSlime;
                        break;
                }
                break;

            case BtmBlockPalette.PaletteSlot.VoidSlime:
                trackList = chapterTable.AmbiantTrackListSlime;
                break;

            case BtmBlockPalette.PaletteSlot.VoidWater:
                trackList = chapterTable.AmbiantTrackListWater;
                break;
        }

        if (trackList == null)
        {
            return;
        }

        int chapterId = chapterTable.findChapterIndex(_level);
        LevelInfo info = BtmMain.Instance.getLevelInfo();
        AudioNodes ambiantNode = null;
        // The chapter and level ids stored on the tracklist record where it last advanced.
        // Entering chapter 2, level 5 stores 2 and 5 and takes the next loop; entering that same
        // level again replays the last loop instead of advancing. With no chapter index or level
        // info, it always advances.
        if (chapterId > -1 && info != null)
        {
            if (trackList.UserDataChapterId != chapterId
                || trackList.UserDataLevelrId != info.levelIndex)
            {
                trackList.UserDataChapterId = chapterId;
                trackList.UserDataLevelrId = info.levelIndex;
                // The explicit cast requires the loop to be an AudioNodes; any other
                // AudioNodesBase subtype throws InvalidCastException here.
                ambiantNode = (AudioNodes)trackList.GetNextAudioLoop();
            }
            else
            {
                ambiantNode = (AudioNodes)trackList.GetLastAudioLoop();
            }
        }
        else
        {
            ambiantNode = (AudioNodes)trackList.GetNextAudioLoop();
        }
        if (ambiantNode != null)
        {
            // The node object itself is switched to the Sfx type before playing, so it stays Sfx
            // for any later use of the same node.
            ambiantNode.type = AudioNodes.Type.Sfx;
            PlayAmbiantTrack(ambiantNode, false);
        }
    }

    /// <summary>
    /// Mirrors PlayTrack on the ambient handle, but unlocks no reward and leaves the music handle
    /// alone, so music and ambience play side by side.
    /// </summary>
    public void PlayAmbiantTrack(AudioNodesBase _track, bool _stopIfAlreadyPlaying)
    {
        // Check the current music
        if (!_stopIfAlreadyPlaying && this.IsTrackPlaying(_track))
        {
            return; // Nothing else to do, already playing the same track
        }

        // Stop all existing musics
        this.StopAmbiantTrack();

        // Start the new music
        lastPlayingAmbiantTrackH = Manager.audio.play(null, _track, false);
        DebugExt.AssertError(lastPlayingAmbiantTrackH != null, "Ambiant Music tracks need to have at least a looping node");
    }

    public void StopAmbiantTrack()
    {
        if (lastPlayingAmbiantTrackH != null)
        {
            Manager.audio.stop(ref lastPlayingAmbiantTrackH, false);
        }
    }

    /// <summary>
    /// Asks Manager.audio about the node itself rather than about this player's handles, so the
    /// same check serves both music and ambient tracks.
    /// </summary>
    public bool IsTrackPlaying(AudioNodesBase _node)
    {
        return Manager.audio.isPlaying(_node);
    }

    /// <summary>
    /// Does nothing when no music handle is held. The handle is passed by ref so Manager.audio.stop
    /// can update the stored field.
    /// </summary>
    public void StopTrack()
    {
        if (lastPlayingTrackH != null)
        {
            Manager.audio.stop(ref lastPlayingTrackH, false);
        }
    }
}
