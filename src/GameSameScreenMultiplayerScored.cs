/*
 * Adds per-player scoring for 1 to 6 players sharing one screen to the round flow. Awake reads the
 * player count and round duration from PlayerPrefs, clones one score label per player, and sets
 * the limit icon and text: a highscore for one player, or a countdown or target score for several.
 * Subclasses award points through EarnPoints or SetScore. In untimed multiplayer, reaching the
 * target sets a flag that the next Update turns into EndRound, while timed rounds end once their
 * duration has elapsed. The end message names the top scorers, and single-player rounds save a
 * highscore for each scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class GameSameScreenMultiplayerScored : GameWithRounds
{
	/// <summary>
	/// OnAwake clamps the player count to this value, and that count also sets how many score
	/// labels are built.
	/// </summary>
	protected const int MAX_PLAYERS = 6;

	/// <summary>
	/// Values 0 to 4 index roundDurationsSec and sprRoundDuration; UNLIMITED never reaches those
	/// lookups because every use is guarded.
	/// </summary>
	public enum RoundDuration
	{
		VERY_SHORT = 0,
		SHORT = 1,
		MEDIUM = 2,
		LONG = 3,
		VERY_LONG = 4,
		UNLIMITED = 5
	}

	/// <summary>
	/// Target score that ends an untimed multiplayer round; SetScoreForVictoryWithoutTimer can
	/// change it.
	/// </summary>
	public int scoreForVictoryWithoutTimer = 100;

	public float[] roundDurationsSec = new float[] { 30f, 45f, 60f, 90f, 120f };

	protected RoundDuration roundDuration = RoundDuration.UNLIMITED;

	protected int numPlayers = 2;

	protected int[] playersScore;

	private Text scoreDisplayPlayer1;

	protected Text[] scoreDisplays;

	protected int highscore1Player;

	/// <summary>
	/// Set once any score reaches the target and cleared in EndRound; while it is set, SetScore
	/// skips further checks.
	/// </summary>
	private bool isVictoryScoreAchievedInThisTick;

	private Text limitMessage;

	private Image limitImage;

	protected void Earn1Point(int player)
	{
		EarnPoints(1, player);
	}

	protected void EarnPoints(int numPoints, int player)
	{
		// Scores never drop below zero: a score of 2 with EarnPoints(-5) becomes 0. Zero points
		// count as a failure and play the failure sound.
		SetScore(Mathf.Max(0, playersScore[player] + numPoints), player);
		if (numPoints > 0)
		{
			PlayScoreEarnedSound(player);
		}
		else
		{
			AudioUtils.PlaySound(GetComponent<AudioSource>(), Assets.Instance.audioPlayerFail);
		}
	}

	protected void PlayScoreEarnedSound(int player)
	{
		AudioClip[] audioClips = Assets.Instance.audioPlayerSuccess[player].variants;
		// Random.Range with int arguments excludes the upper bound, so any variant can be picked.
		AudioUtils.PlaySound(GetComponent<AudioSource>(), audioClips[Random.Range(0, audioClips.Length)]);
	}

	protected void SetScore(int score, int player)
	{
		playersScore[player] = score;
		UpdateScoreDisplay();
		// The target check applies only to untimed multiplayer rounds.
		if (numPlayers > 1 && roundDuration == RoundDuration.UNLIMITED && !isVictoryScoreAchievedInThisTick)
		{
			CheckIfAnyPlayerGotWinningScore();
		}
	}

	private void CheckIfAnyPlayerGotWinningScore()
	{
		for (int i = 0; i < numPlayers; i++)
		{
			if (playersScore[i] >= scoreForVictoryWithoutTimer)
			{
				isVictoryScoreAchievedInThisTick = true;
				break;
			}
		}
	}

	protected override void OnAwake()
	{
		scoreDisplayPlayer1 = GameObject.Find("PlayerScore").GetComponent<Text>();
		limitImage = GameObject.Find("LimitImage").GetComponent<Image>();
		limitMessage = GameObject.Find("LimitMessage").GetComponent<Text>();
		numPlayers = PlayerPrefs.GetInt("num_players", 2);
		// For example, a stored 9 becomes 6 and a stored 0 becomes 1.
		numPlayers = Mathf.Max(1, Mathf.Min(numPlayers, MAX_PLAYERS));
		// The base awake applies the theme, and the override here colours limitImage, so the
		// lookups above must happen first.
		base.OnAwake();
		if (numPlayers == 1)
		{
			UpdateHighscoreDisplay();
		}
		else
		{
			roundDuration = (RoundDuration)PlayerPrefs.GetInt("round_duration", (int)RoundDuration.UNLIMITED);
			limitImage.sprite = roundDuration == RoundDuration.UNLIMITED ? Assets.Instance.sprScoreForVictory : Assets.Instance.sprRoundDuration[(int)roundDuration];
			if (roundDuration == RoundDuration.UNLIMITED)
			{
				limitMessage.text = "" + scoreForVictoryWithoutTimer;
			}
		}
		// This comes after numPlayers is final, because the label array is sized from it.
		BuildScoreDisplays();
	}

	private void UpdateHighscoreDisplay()
	{
		// The highscore is stored under a separate key for each scene name.
		highscore1Player = PlayerPrefs.GetInt("highscore_1_player_" + SceneManager.GetActiveScene().name, 0);
		limitImage.sprite = Assets.Instance.sprHighscore;
		limitMessage.text = "" + highscore1Player;
	}

	private void BuildScoreDisplays()
	{
		scoreDisplays = new Text[numPlayers];
		scoreDisplays[0] = scoreDisplayPlayer1;
		for (int i = 1; i < numPlayers; i++)
		{
			Text scoreDisplay = Object.Instantiate(scoreDisplayPlayer1.gameObject, GameObject.Find("CanvasScored").transform).GetComponent<Text>();
			// Each clone is shifted 38 units to the right for each index, so the sixth player's
			// label sits 190 units right of the first.
			scoreDisplay.rectTransform.localPosition = new Vector2(scoreDisplay.rectTransform.localPosition.x + 38f * i, scoreDisplay.rectTransform.localPosition.y);
			scoreDisplays[i] = scoreDisplay;
		}
	}

	protected override void Start()
	{
		base.Start();
		SetScoreDisplayColors();
	}

	protected override void ApplyCurrentGUITheme()
	{
		base.ApplyCurrentGUITheme();
		limitImage.color = GUITheme.CurrentTheme.fontColor;
	}

	private void SetScoreDisplayColors()
	{
		for (int i = 0; i < numPlayers; i++)
		{
			scoreDisplays[i].color = PlayersColors.GetColorOfPlayer(i);
		}
	}

	public sealed override void PrepareToStartNewRound()
	{
		// Every round starts from all-zero scores.
		playersScore = new int[numPlayers];
		UpdateScoreDisplay();
		if (numPlayers == 1)
		{
			UpdateHighscoreDisplay();
		}
		base.PrepareToStartNewRound();
	}

	protected override void Update()
	{
		base.Update();
		// Single-player rounds have no timer or target, so this method never ends them.
		if (numPlayers <= 1)
		{
			return;
		}
		if (roundDuration != RoundDuration.UNLIMITED)
		{
			UpdateTimer();
			// For example, with MEDIUM (60 s) and a start at 10 s, the round ends once Time.time
			// reaches 70.
			if (gameState == GameState.RUNNING && Time.time - roundStartedAt >= roundDurationsSec[(int)roundDuration])
			{
				EndRound();
			}
		}
		else if (isVictoryScoreAchievedInThisTick)
		{
			EndRound();
		}
	}

	private void UpdateTimer()
	{
		if (numPlayers > 1 && roundDuration != RoundDuration.UNLIMITED)
		{
			// Rounding up means 0.2 s left still shows 1.
			limitMessage.text = "" + Mathf.CeilToInt(GetSecsLeftTillRoundEnd());
		}
	}

	protected void SetScoreForVictoryWithoutTimer(int score)
	{
		// The call is ignored in timed or single-player games.
		if (numPlayers > 1 && roundDuration == RoundDuration.UNLIMITED)
		{
			scoreForVictoryWithoutTimer = score;
			limitMessage.text = "" + scoreForVictoryWithoutTimer;
		}
	}

	private float GetSecsLeftTillRoundEnd()
	{
		// The full duration shows before the round starts, and 0 shows after it ends.
		if (gameState == GameState.STARTING)
		{
			return roundDurationsSec[(int)roundDuration];
		}
		if (gameState == GameState.ENDED)
		{
			return 0f;
		}
		return roundDurationsSec[(int)roundDuration] - (Time.time - roundStartedAt);
	}

	protected sealed override void EndRound()
	{
		base.EndRound();
		isVictoryScoreAchievedInThisTick = false;
		if (numPlayers == 1)
		{
			// This runs after base.EndRound has built the message, so the message compares the
			// score with the previous highscore.
			UpdateHighscore();
		}
	}

	protected sealed override string BuildRoundEndMessage()
	{
		if (numPlayers == 1)
		{
			return Build1PlayerRoundEndMessage();
		}
		return BuildMultiplayerRoundEndMessage();
	}

	private string BuildMultiplayerRoundEndMessage()
	{
		List<int> playersWithMaxScore = GetPlayersWithMaxScore();
		if (playersWithMaxScore.Count == 1)
		{
			return BuildMultiplayerVictoryMessage1Winner(playersWithMaxScore[0]);
		}
		// For example, scores [5,7,7] give players 1 and 2, which is neither a single winner nor a
		// full draw.
		if (playersWithMaxScore.Count == numPlayers)
		{
			return I2.Loc.ScriptLocalization.Get("DRAW");
		}
		return BuildMultiplayerVictoryMessageSeveralWinners(playersWithMaxScore);
	}

	private string BuildMultiplayerVictoryMessage1Winner(int bestPlayer)
	{
		return I2.Loc.ScriptLocalization.Get("VICTORY_1_PLAYER").Replace("$PLAYER_NUMBER", PlayersColors.GetPlayerNumberPlus1AsColoredString(bestPlayer));
	}

	private string BuildMultiplayerVictoryMessageSeveralWinners(List<int> bestPlayers)
	{
		string playersNumbers = string.Empty;
		for (int i = 0; i < bestPlayers.Count; i++)
		{
			playersNumbers += PlayersColors.GetPlayerNumberPlus1AsColoredString(bestPlayers[i]);
			if (i < bestPlayers.Count - 1)
			{
				playersNumbers += ", ";
			}
		}
		return I2.Loc.ScriptLocalization.Get("VICTORY_MANY_PLAYERS").Replace("$PLAYERS_NUMBERS", playersNumbers);
	}

	private List<int> GetPlayersWithMaxScore()
	{
		List<int> list = new List<int>();
		list.Add(0);
		// Trace for [3,5,5,2]: the list starts as {0} with max 3; 5 replaces it with {1}; the next
		// 5 adds 2; 2 is ignored.
		int maxScore = playersScore[0];
		for (int i = 1; i < numPlayers; i++)
		{
			if (playersScore[i] == maxScore)
			{
				list.Add(i);
			}
			else if (playersScore[i] > maxScore)
			{
				maxScore = playersScore[i];
				list.Clear();
				list.Add(i);
			}
		}
		return list;
	}

	private void UpdateScoreDisplay()
	{
		for (int i = 0; i < playersScore.Length; i++)
		{
			scoreDisplays[i].text = "" + playersScore[i];
		}
	}

	private string Build1PlayerRoundEndMessage()
	{
		string result;
		// Equalling the highscore does not count as a new one.
		if (playersScore[0] > highscore1Player)
		{
			result = I2.Loc.ScriptLocalization.Get("NEW_HIGHSCORE").Replace("$HIGHSCORE", "" + playersScore[0]);
		}
		else
		{
			result = I2.Loc.ScriptLocalization.Get("GAME_END_SCORE").Replace("$SCORE", "" + playersScore[0]);
		}
		return result;
	}

	private void UpdateHighscore()
	{
		if (playersScore[0] > highscore1Player)
		{
			highscore1Player = playersScore[0];
			PlayerPrefs.SetInt("highscore_1_player_" + SceneManager.GetActiveScene().name, highscore1Player);
		}
	}
}
