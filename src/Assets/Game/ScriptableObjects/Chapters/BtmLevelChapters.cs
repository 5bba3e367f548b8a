/*
 * Serialized asset listing every chapter with music tracklists, gallery tracks and unlock data,
 * plus lookups from a chapter id or a level to its chapter or position. Level lookups scan each
 * chapter's Levels in order and return the first match. OnEnable collects the cinematic chapters
 * into a non-serialized array that the intro, outro and credits properties read by position.
 */
using UnityEngine;
using System;
using System.Linq;


public class BtmLevelChapters : BaseScriptableObject
{
	[Serializable]
	public class MusicTrack
	{
		public string name;
		public AudioNodes track;

		public override string ToString()
		{
			return "{0} - {1}".format(name, track ? track.name : "(None)");
		}
	}

	public MusicTracklist DefaultTracklist;
	public MusicTracklist LevelKeyTracklist;
	public MusicTracklist AmbiantTrackListMeca;
	public MusicTracklist AmbiantTrackListSlime;
	public MusicTracklist AmbiantTrackListWater;


	/// <summary>All official chapter/level groups.</summary>
	/// <seealso cref="BtmLevelChapter"/>
	public BtmLevelChapter[] Chapters;


	public int[] mayaUnlocks;

	public MusicTrack[] musicTracksForGallery;


	/// <summary>
	/// Get the index of the chapter among the chapters that have a key.
	/// </summary>
	public int findChapterWithKeyIndex(BtmLevelChapter _chapter)
	{
		// Counts only keyed chapters placed before _chapter, so with [cinematic, keyed A, letter,
		// keyed B] it returns 0 for A and 1 for B; -1 when _chapter is not listed.
		var withKeyIndex = 0;

		for (var i = 0; i < Chapters.Length; ++i)
		{
			var chapter = Chapters[i];
			if (_chapter == chapter)
			{
				return withKeyIndex;
			}
			if (chapter.isGameWithKey)
			{
				++withKeyIndex;
			}
		}

		return -1;
	}

	public BtmLevelChapter findChapter(string _id)
	{
		return Chapters.FirstOrDefault(t => t.id == _id);
	}


	/// <summary>
	/// A level matches when its file name starts with _containingLevel.Name, so names sharing a
	/// prefix resolve to the earliest chapter; findChapterIndex below matches the same way.
	/// </summary>
	public BtmLevelChapter findChapter(BtmLevel _containingLevel)
	{
		foreach (var chapter in Chapters)
		{
			foreach (var level in chapter.Levels)
			{
				if (level.name.StartsWith(_containingLevel.Name))
				{
					return chapter;
				}
			}
		}

		return null;
	}


	public int findChapterIndex(BtmLevel _containingLevel)
	{
		for (var i = 0; i < Chapters.Length; ++i)
		{
			var chapter = Chapters[i];
			foreach (var level in chapter.Levels)
			{
				if (level.name.StartsWith(_containingLevel.Name))
				{
					return i;
				}
			}
		}

		return -1;
	}

	[NonSerialized]
	public BtmLevelChapter[] cinematics;

	/// <summary>
	/// Position 0 is the intro, 1 the outro and 2 the credits, so these properties depend on at
	/// least three cinematic chapters in that order.
	/// </summary>
	public BtmLevelChapter introCinematic { get { return cinematics[0]; } }

	public BtmLevelChapter outroCinematic { get { return cinematics[1]; } }

	public BtmLevelChapter creditsCinematic { get { return cinematics[2]; } }

	protected override void OnEnable()
	{
		base.OnEnable();
		// Rebuilt on each enable because the field is NonSerialized and is not stored with the
		// asset.
		cinematics = Chapters.FindAll(c => c.type == ChapterType.Cinematic);
	}
}
