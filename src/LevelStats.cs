/// <summary>
/// Holds a level's best time and earned stars as a bit mask, with three silver stars at bits 1, 2
/// and 4 and gold at 8. CountUnlockedStars hands a mask, given directly or taken from a LevelStats,
/// to Utility.CountSetBits. LevelState uses the difference of two such counts to grow the saved
/// star total.
/// </summary>
public struct LevelStats {
	public const int SILVER_STAR_ONE = 1 << 0;
	public const int SILVER_STAR_TWO = 1 << 1;
	public const int SILVER_STAR_THREE = 1 << 2;
	public const int GOLD_STAR = 1 << 3;

	public float FastestTime {
		get { return fastestTime; }
		set { fastestTime = value; }
	}

	public int UnlockedStars {
		get { return unlockedStars; }
		set { unlockedStars = value; }
	}

	private float fastestTime;

	private int unlockedStars;

	public LevelStats(float fastestTime, int unlockedStars) {
		this.fastestTime = fastestTime;
		this.unlockedStars = unlockedStars;
	}

	public static int CountUnlockedStars(int unlockedStars) {
		return Utility.CountSetBits(unlockedStars);
	}

	public static int CountUnlockedStars(LevelStats levelStats) {
		return Utility.CountSetBits(levelStats.UnlockedStars);
	}
}
