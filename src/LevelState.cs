/*
 * Tracks one level run. Other objects register checkpoints and blobs with it. OnLevelStarted picks
 * the spawn checkpoint, places the player and opens the portal unless the level demands a full
 * clear. During play it times the run, follows the furthest checkpoint reached and shows the
 * remaining blob count. SaveProgress freezes the timer and writes best time, stars and progress to
 * the save session.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelState : PRINEFEN_MonoBehaviour {

	public float CompletionTime {
		get { return completionTime; }
	}

	public bool IsPaused {
		get { return isPaused; }
	}

	[SerializeField]
	private WorldPortal worldPortal;

	[SerializeField]
	private Text enemyCountLabel;

	[SerializeField]
	private float respawnPlayerDelay;

	[Header("Events")]
	public UnityEvent onLevelCleared;
	public UnityEvent onLevelPaused;
	public UnityEvent onLevelUnPaused;

	private HashSet<BlobState> blobs;
	private List<Checkpoint> checkpoints;
	private Checkpoint currentCheckpoint;
	private PlayerState playerState;
	private float completionTime;
	private bool hasPlayerDied;
	private bool hasPlayerKilledAllBlobs;
	private bool isPaused;
	private bool mustKillAllBlobsToProgress;

	protected override void Awake() {
		base.Awake();

		blobs = new HashSet<BlobState>();
		checkpoints = new List<Checkpoint>();
	}

	protected override void OnLevelStarted() {
		var levelIndex = SceneNavigator.LoadedLevelIndex;

		// setup checkpoint stuff
		completionTime = 0.0f;
		hasPlayerDied = false;
		hasPlayerKilledAllBlobs = false;
		isPaused = false;
		// Only level index 9 requires killing every blob before the portal opens.
		mustKillAllBlobsToProgress = levelIndex == 9;

		if(checkpoints.Count > 0) {
			// Starts from the first entry, and the loop below keeps the lowest index. For example,
			// indices 3, 0 and 5 spawn the player at the 0 checkpoint. Checkpoints must be
			// registered before this runs.
			currentCheckpoint = checkpoints[0];
		}

		foreach(Checkpoint checkpoint in checkpoints) {
			// A reached checkpoint replaces the current one only if its index is higher, so
			// walking back over an earlier one keeps the respawn point.
			checkpoint.OnCheckpointReached += (Checkpoint next) => {
				if(next.IsFurther(currentCheckpoint)) {
					currentCheckpoint.SetVisualState(false);
					currentCheckpoint = next;
					currentCheckpoint.SetVisualState(true);
				}
			};

			if(currentCheckpoint.IsFurther(checkpoint)) {
				currentCheckpoint = checkpoint;
			}
		}

		playerState = GameContext.Instance.PlayerState;
		playerState.gameObject.SetActive(true);

		if(currentCheckpoint != null) {
			currentCheckpoint.SetVisualState(true);
			playerState.transform.position = currentCheckpoint.SpawnPosition;
		}

		if(!mustKillAllBlobsToProgress) {
			worldPortal.Open();
		}

		UpdateEnemyCountLabel();
	}

	private void Update() {
		// Time.deltaTime follows Time.timeScale, so the timer does not advance while paused at
		// scale 0.
		completionTime = completionTime + Time.deltaTime;
	}

	public void Pause() {
		if(!isPaused) {
			Time.timeScale = 0.0f;
			isPaused = true;
			onLevelPaused.Invoke();
		}
	}

	public void UnPause() {
		if(isPaused) {
			Time.timeScale = 1.0f;
			isPaused = false;
			onLevelUnPaused.Invoke();
		}
	}

	public void RespawnPlayer() {
		StartCoroutine(RespawnPlayerInternal());
	}

	private IEnumerator RespawnPlayerInternal() {
		var inputSelector = GameContext.Instance.InputSelector;
		var cameraController = GameContext.Instance.CameraController;

		// Input stays off through the delay and both fades. The player is moved only while the
		// screen is faded out.
		inputSelector.OnDisableInput();

		yield return new WaitForSeconds(respawnPlayerDelay);
		yield return ScreenFader.FadeOut("Respawn");

		if(currentCheckpoint != null) {
			playerState.transform.position = currentCheckpoint.SpawnPosition;
			cameraController.ResetPosition();
			playerState.Respawn();
		}

		yield return ScreenFader.FadeIn("Respawn");
		inputSelector.OnEnableInput();
	}

	public void GoToNextLevel() {
		SceneNavigator.LoadNextLevel();
	}

	public void RestartLevel() {
		SceneNavigator.ReloadLevel();
	}

	public void QuitLevel() {
		SceneNavigator.LoadMainMenu();
	}

	public void SaveProgress() {
		// The run is over: stopping Update keeps completionTime at the time recorded here.
		enabled = false;
		var loadedLevelIndex = SceneNavigator.GlobalLoadedLevelIndex;

		if(loadedLevelIndex >= 0) {
			var levelStats = SaveSystem.Session.Get<LevelStats[]>(SaveKeyCollection.GAME_LEVEL_STATS, null);
			var levelProgress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);
			var totalStars = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_TOTAL_STARS, 0);
			// The old flags are read before new stars are ORed in, so earned stars are never lost.
			var unlockedStars = levelStats[loadedLevelIndex].UnlockedStars;

			// update level stats
			levelStats[loadedLevelIndex].FastestTime = Mathf.Min(levelStats[loadedLevelIndex].FastestTime, completionTime);
			// Stars are only ever added, so a change means new ones. The total grows by the
			// difference in star counts, for example 1 star before and 3 after adds 2.
			GetUnlockedStars(unlockedStars, out unlockedStars);

			if(unlockedStars != levelStats[loadedLevelIndex].UnlockedStars) {
				totalStars = totalStars + Mathf.Max(LevelStats.CountUnlockedStars(unlockedStars) - LevelStats.CountUnlockedStars(levelStats[loadedLevelIndex]), 0);
				levelStats[loadedLevelIndex].UnlockedStars = unlockedStars;
				SaveSystem.Session.Set(SaveKeyCollection.GAME_TOTAL_STARS, totalStars);
			}

			// Keeps the higher of the stored progress and the index after this level, so replaying
			// an earlier level never lowers it.
			SaveSystem.Session.Set(SaveKeyCollection.GAME_LEVEL_PROGRESS, Mathf.Max(levelProgress, SceneNavigator.GetNextPlayableLevelIndex(loadedLevelIndex)));
			NotificationCenter.Dispatch("OnSaveProgress", false);
			SaveSystem.SaveSession();
		}
	}

	/// <summary>
	/// ORs in each star whose condition held this run. Gold needs all three conditions in the same
	/// run.
	/// </summary>
	private void GetUnlockedStars(int currentlyUnlockedStars, out int newlyUnlockedStars) {
		var levelCompletionTime = WorldData.Instance.GetLevelCompletionTime(SceneNavigator.GlobalLoadedLevelIndex);

		// copy old unlocked star flag
		newlyUnlockedStars = currentlyUnlockedStars;

		// check kill all enemies star
		if(hasPlayerKilledAllBlobs) {
			newlyUnlockedStars |= LevelStats.SILVER_STAR_ONE;
		}

		// check level complete in required time star
		if(completionTime <= levelCompletionTime) {
			newlyUnlockedStars |= LevelStats.SILVER_STAR_TWO;
		}

		// check perfect run star
		if(!hasPlayerDied) {
			newlyUnlockedStars |= LevelStats.SILVER_STAR_THREE;
		}

		// check super star if everything else is unlocked
		if(hasPlayerKilledAllBlobs && completionTime <= levelCompletionTime && !hasPlayerDied) {
			newlyUnlockedStars |= LevelStats.GOLD_STAR;
		}
	}

	public void OnPlayerDied() {
		hasPlayerDied = true;
	}

	/// <summary>
	/// Blobs already in the set are skipped, so repeats are neither counted twice nor given a
	/// second listener.
	/// </summary>
	public void RegisterBlobs(IEnumerable<BlobState> blobs) {
		// register all completely new blobs
		foreach(BlobState blob in blobs) {
			if(!this.blobs.Contains(blob)) {
				blob.OnBlobKilled.AddListener(HandleBlobKilled);
				this.blobs.Add(blob);
			}
		}

		UpdateEnemyCountLabel();
	}

	public void RegisterBlob(BlobState newBlob) {
		if(!blobs.Contains(newBlob)) {
			newBlob.OnBlobKilled.AddListener(HandleBlobKilled);
			blobs.Add(newBlob);

			UpdateEnemyCountLabel();
		}
	}

	private void HandleBlobKilled(BlobState blob) {
		blobs.Remove(blob);
		blob.OnBlobKilled.RemoveListener(HandleBlobKilled);

		UpdateEnemyCountLabel();

		// An empty set marks the level cleared, which earns the kill-all star and opens the portal
		// on the level that requires a full clear.
		if(blobs.Count == 0) {
			hasPlayerKilledAllBlobs = true;
			onLevelCleared.Invoke();

			if(mustKillAllBlobsToProgress) {
				worldPortal.Open();
			}
		}
	}

	public void RegisterCheckpoints(IEnumerable<Checkpoint> checkpoints) {
		this.checkpoints.AddRange(checkpoints);
	}

	public void RegisterCheckpoint(Checkpoint checkpoint) {
		this.checkpoints.Add(checkpoint);
	}

	private void UpdateEnemyCountLabel() {
		enemyCountLabel.text = blobs.Count.ToString() + "x";
	}
}
