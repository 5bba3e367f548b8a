/*
 * Holds a level's chapter and level position with their save records, and tracks picture unlocks;
 * the bonus flags compare levelIndex against MetaGame.bonusLevelIndex.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelInfo
{
	public int chapterIndex;
	public int levelIndex;
	public ChapterSave chapterSave;
	public LevelSave levelSave;
	
	public List<int> mayaPicturesUnlocked = new List<int>();
	public int robotPictureUnlocked = -1;

	public bool isBonusLevel		{ get { return levelIndex == MetaGame.bonusLevelIndex; } }
	public bool nextIsBonusLevel	{ get { return levelIndex == MetaGame.bonusLevelIndex-1; } }

	/// <summary>
	/// Copies only the position and save fields; unlocks start fresh as an empty list and -1.
	/// </summary>
	public LevelInfo clone ()
	{
		return new LevelInfo {
			chapterIndex	= chapterIndex,
			chapterSave		= chapterSave,
			levelIndex		= levelIndex,
			levelSave		= levelSave,
		};
	}
}
