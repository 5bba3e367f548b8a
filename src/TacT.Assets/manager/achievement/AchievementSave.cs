/// <summary>
/// An achievement of the player's save: completed once, then kept.
/// </summary>
public class AchievementSave
{
	public readonly string id;
	public readonly string name;

	public bool completed;

	public AchievementSave(AchievementData _data)
	{
		id = _data.id;
		name = _data.name;
	}

	/// <summary>Completes the achievement; the AchievementManager hears of it the first time.</summary>
	public void achieve()
	{
		if (completed) return;

		completed = true;
		if (Manager.achievement) Manager.achievement.onAchievementUnlocked(this);
	}
}
