/*
 * Sets up one level button from saved data: it is unlocked and clickable when the level index is
 * non-negative, not beyond the saved progress, and the level exists. Its label comes from the
 * index and its star colours from the saved level stats. Clicks raise LevelSelected with the
 * stored index, so Initialize must run before the button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelSelectButton : MonoBehaviour
{
	[SerializeField] private Color goldStarColor;
	[SerializeField] private Color silverStarColor;

	[SerializeField] private Text label;
	[SerializeField] private Button button;
	[SerializeField] private Image goldStar;
	[SerializeField] private Image[] silverStars;

	private int levelIndex;

	public event UnityAction<int> LevelSelected;

	private void Start()
	{
		button.onClick.AddListener( RaiseLevelSelectedEvent );
	}

	public void Initialize( int globalLevelIndex, Sprite lockedIcon, Sprite unlockedIcon )
	{
		int globalProgress = SaveSystem.Session.Get<int>( SaveKeyCollection.GAME_LEVEL_PROGRESS, 0 );
		// Progress is compared with >=, so a saved progress of 5 unlocks levels 0 through 5.
		bool isUnlocked = globalLevelIndex >= 0 && globalProgress >= globalLevelIndex;
		isUnlocked = isUnlocked && SceneNavigator.DoesLevelExist( globalLevelIndex );
		if( isUnlocked )
		{
			button.image.sprite = unlockedIcon;
		}
		else
		{
			button.image.sprite = lockedIcon;
		}
		levelIndex = globalLevelIndex;
		button.interactable = isUnlocked;
		label.text = LevelIndexToLevelTitle( globalLevelIndex );

		var levelStats = SaveSystem.Session.Get<LevelStats[]>( SaveKeyCollection.GAME_LEVEL_STATS, null );
		// The stats array is indexed directly by the global level index, so it has to have been
		// saved with an entry at this index; the fallback is null.
		SetUnlockedStars( levelStats[globalLevelIndex].UnlockedStars );
	}

	private void SetUnlockedStars( int unlockedStars )
	{
		for( int i = 0; i < Mathf.Min(silverStars.Length, 3); i++ )
		{
			// Bit i of unlockedStars marks silver star i: 5 (binary 101) colours stars 0 and 2
			// silver and star 1 white. No more than three silver stars are ever set.
			silverStars[i].color = ( unlockedStars & 1 << i ) == ( 1 << i ) ? silverStarColor : Color.white;
		}

		//NOTE - gold star is OPTIONAL.
		//Only used on specialized levels.
		if( goldStar != null )
		{
			goldStar.color = ( unlockedStars & LevelStats.GOLD_STAR ) == LevelStats.GOLD_STAR ? goldStarColor : Color.white;
		}
	}

	private void RaiseLevelSelectedEvent()
	{
		if( LevelSelected != null )
		{
			LevelSelected( levelIndex );
		}
	}

	private string LevelIndexToLevelTitle( int globalLevelIndex )
	{
		// If LEVELS_PER_WORLD were 10, index 23 would give world 2, level 3, shown one-based as "3
		// - 4".
		int worldIndex = globalLevelIndex / SceneNavigator.LEVELS_PER_WORLD;
		int levelIndex = globalLevelIndex % SceneNavigator.LEVELS_PER_WORLD;
		return string.Format( "{0} - {1}", worldIndex + 1, levelIndex + 1 );
	}
}
