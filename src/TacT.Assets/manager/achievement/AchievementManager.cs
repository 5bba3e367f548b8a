/*
 * Decides which achievements to grant when a level ends and passes unlocked achievements on to
 * Steam. Awake registers the component as Manager.achievement and subscribes to
 * BtmMain.onLevelFinished, whose handler checks the profile counters and the level constraints and
 * calls achieve() on entries in BtmGameSave.achievements. onAchievementUnlocked logs the unlock
 * and writes the achievement id to Steam stats. Start waits five seconds and then registers as a
 * Steamworks client unless the Steam group achievement is already complete; the init callback and
 * the overlay callback then check the user's clan list.
 */
using UnityEngine;
using System.Collections;

using ManagedSteam;
using Callbacks = ManagedSteam.CallbackStructures;

public class AchievementManager : BaseMonoBehaviour, ISteamworksClient
{
	/// <summary>
	/// Compared with the AsUInt64 value of each clan the user belongs to.
	/// </summary>
	const ulong steamGroupID = 103582791434146783;

	#region ISteamworksClient
	void ISteamworksClient.onSteamworksInit() {
		checkUserJoinedGameGroup();
		// Removed again in onSteamworksCleanup.
		Steamworks.Interface.Friends.GameOverlayActivated += onSteamOverlayToggle;
	}

	void ISteamworksClient.onSteamworksCleanup() {
		Steamworks.Interface.Friends.GameOverlayActivated -= onSteamOverlayToggle;
	}
	#endregion // ISteamworksClient

	#region Unity functions
	protected void Awake() {
		init();
	}
	#endregion // Unity functions

	#region private functions
	private void init() {
		Manager.achievement = this;

		BtmMain.onLevelFinished += onLevelFinished;
	}

	public void onAchievementUnlocked(AchievementSave _achievement) {
		DebugExt.Log("ACHIEVEMENT UNLOCKED {0}\n\t{1}", _achievement.id, _achievement.name);
		onAchievementUnlocked_steam(_achievement);
	}

	private void onLevelFinished(LevelInfo _levelInfo, BtmAlimentaryStack _inventory, BtmLevel _level) {
		// Only levels of type GamePackage count toward achievements.
		if (_level.Type != BtmLevel.LevelType.GamePackage) {
			return;
		}

		AchievementTable achievementTable = BtmMain.Instance.GameplayTable.achievements;
		AchievementProfile achievements = BtmGameSave.achievements;
		// Inventory counts come from the main player's inventory, not from the _inventory
		// parameter.
		BtmAlimentaryStack inventory = BtmMain.Instance.MainPlayer.Inventory;

		// Constraint - Completly filled Memory Bar
		bool memoryBarComplete = true;
		// The bar counts as complete only when all three slots, 0 to 2, hold a block; one empty
		// slot also turns off the level-constraint achievements below.
		for(int i=0; i<3; ++i) {
			BtmBlockMemory block = inventory.GetMemoryBlock(i);
			if (!block) {
				memoryBarComplete = false;
			}
		}
		if (memoryBarComplete) {
			achievements.collect1MemoryBar.achieve();
		}

		// Collect 120 memory block
		int memoryBlockCount_current = BtmGameProfile.current.memoryBlockCount;
		if(memoryBlockCount_current >= 120) {
			achievements.collect120MemoryBlocks.achieve();
		}

		// Collect 40 memory bars
		int memoryBarCount_current = BtmGameProfile.current.memoryBarCount;
		if(memoryBarCount_current >= 40) {
			achievements.collect40MemoryBars.achieve();
		}

		// Bonus Key
		int bonusKeyCount_current = BtmGameProfile.current.bonusKeyCount;
		if(bonusKeyCount_current >= 1) {
			achievements.collect1Key.achieve();
		}
		if(bonusKeyCount_current >= 8) {
			achievements.collect8Keys.achieve();
		}

		// Complete the game (even with bonus keys)
		float completion_current = BtmGameProfile.current.completion;
		if(completion_current >= 1f) {
			achievements.completion100Percent.achieve();
		}

		// Any Big Mama
		if(_levelInfo.chapterSave.isBigMamaChapter && _levelInfo.chapterSave.bigMamaBeaten) {
			achievements.wakeAnyBigMama.achieve ();
		}

		// Unlock all facesbloks
		if(BtmGameProfile.current.allFaceblocksUnlocked) {
			achievements.unlockAllFaceblocks.achieve ();
		}

		// Unlock all Maya Pictures
		if(BtmGameProfile.current.allMayaPicturesUnlocked) {
			achievements.unlockAllMayaPictures.achieve ();
		}

		// Unlock all Music tracks
		if(BtmGameProfile.current.allMusicTracksUnlocked) {
			achievements.unlockAllMusicTracks.achieve ();
		}

		// Repair Robot
		if(!_levelInfo.chapterSave.isBigMamaChapter && _levelInfo.chapterSave.state == ChapterState.Repaired) {
			int index_robot = BtmGameProfile.current.getRobotChapterIndex(_levelInfo.chapterIndex);
			achievements.repairRobots[index_robot].achieve();
		}

		if(memoryBarComplete) {
			// The loop bound comes from the profile array, but the data comes from the table at
			// the same index, so both arrays must match in order and length.
			for (int i = 0; i < achievements.achievements.Length; ++i) {
				AchievementData achievementData = achievementTable.achievements[i];

				if (achievementData.constraint != AchievementData.Constraint.Inventory) {
					continue;
				}

				if (_level.Name != achievementData.levelConstraint.name) {
					continue;
				}


				// Null entries are skipped; for example, an itemCount of 3 needs at least three
				// inventory actors whose ID equals the item type's int value.
				int itemCount = inventory.InventoryActors.count(b => b && b.ID == (int)achievementData.itemType);
				if (itemCount >= achievementData.itemCount) {
					achievements.achievements[i].achieve();
				}
			}

			// Level 5-4 : Dont kill that one slime !
			if(_level.Name == achievementTable.constraintDontKillLastSlimeLevel5_4.levelConstraint.name) {
				// Only the current screen's player layer is scanned, and one live Slime is enough.
				BtmLayer playerLayer = _level.CurrentScreen.GetLayer(BtmLayer.eBtmLayerType.BLT_Player);
				foreach(ActorBase actor in playerLayer.actorGridList) {
					if(actor is Slime && actor.isAlive) {
						achievements.constraintDontKillLastSlimeLevel5_4.achieve();
						break;
					}
				}
			}

			// Level 6-4 : Don't use rewind
			if(_level.Name == achievementTable.constraintDontUseRewindLevel6_4.levelConstraint.name) {
				if(_level.rewindUseCount == 0) {
					achievements.constraintDontUseRewindLevel6_4.achieve();
				}
			}

			// Level 6-5 : Don't kill slimes
			if(_level.Name == achievementTable.constraintDontKillSlimesLevel6_5.levelConstraint.name) {
				if(_level.slimeKillCount == 0) {
					achievements.constraintDontKillSlimesLevel6_5.achieve();
				}
			}
		}

		// 25 uses of rewind
		if(_level.rewindUseCount >= 25) {
			achievements.useRewind25Times.achieve();
		}
	}

	/// <summary>
	/// Grants the achievement only for a GamePackage level whose name matches the constraint level.
	/// </summary>
	public void checkKillBigMamarinaAchievement(BtmLevel _level) {
		if (_level.Type != BtmLevel.LevelType.GamePackage) {
			return;
		}

		AchievementTable achievementTable = BtmMain.Instance.GameplayTable.achievements;
		AchievementProfile achievements = BtmGameSave.achievements;

		if (_level.Name == achievementTable.constraintKillBigMamarinaLevelB_2.levelConstraint.name) {
			achievements.constraintKillBigMamarinaLevelB_2.achieve();
		}
	}
	#endregion // private functions

	#region coroutines
	/** @brief Initialize ISteamworksClient. */
	protected IEnumerator Start() {
		yield return waitForSeconds(5f);

		initSteam();
	}
	#endregion // coroutines

	#region steamworks
	/** @brief Activate listener if the achievement joinSteamGroup is not completed. */
	void initSteam() {
		AchievementProfile achievements = BtmGameSave.achievements;

		// When the group achievement is already complete, the client is never registered, so no
		// overlay or clan checks run.
		if(achievements.joinTheSteamGroup.completed) {
			return;	
		}

		Steamworks.registerClient(this);
	}

	void onSteamOverlayToggle(Callbacks.GameOverlayActivated _value) {
		// The check runs when the overlay closes, when Active is false.
		if(!_value.Active) {
			checkUserJoinedGameGroup();
		}
	}

	void checkUserJoinedGameGroup() {
		AchievementProfile achievements = BtmGameSave.achievements;
		if(achievements.joinTheSteamGroup.completed) {
			return;
		}

		Steam steamAPI = Steamworks.Interface;
		int clanCount = steamAPI.Friends.GetClanCount();
		for(int i=0; i<clanCount; ++i) {
			// The loop keeps going after a match.
			if(steamAPI.Friends.GetClanByIndex(i).AsUInt64 == steamGroupID) {
				achievements.joinTheSteamGroup.achieve();
			}
		}
	}

	void onAchievementUnlocked_steam(AchievementSave _achievement) {
		// Without a Steam interface an unlock is only logged; otherwise SetAchievement is followed
		// by StoreStats.
		if(Steamworks.Interface == null) {
			return;
		}

		IStats steamStats = Steamworks.Interface.Stats;
		steamStats.SetAchievement(_achievement.id);
		steamStats.StoreStats();
	}
	#endregion // steamworks
}
