/*
 * Round-based game with 12 player slots, each holding a type (disabled, human or an AI level) and
 * one of 6 teams, all edited in the start dialog. Awake sets default slots from the stored human
 * count and fills the dialog labels and icons. The cycle methods change one slot and refresh its
 * display. Subclasses choose the winning team, and the end message lists every non-disabled player
 * in it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class GameSameScreenMultiplayerTeamed : GameWithRounds
{
	protected const int MAX_PLAYERS = 12;

	protected const int MAX_TEAMS = 6;

	public enum PlayerType
	{
		DISABLED = 0,
		HUMAN = 1,
		AI_EASY = 2,
		AI_MEDIUM = 3,
		AI_HARD = 4,
		NUM_OF = 5
	}

	/// <summary>
	/// Unset entries are DISABLED, since that enum value is 0.
	/// </summary>
	protected PlayerType[] typeOfPlayer = new PlayerType[MAX_PLAYERS];

	protected int numParticipatingPlayers;

	protected int[] teamOfPlayer = new int[MAX_PLAYERS];

	public Sprite[] sprTeamSymbol = new Sprite[MAX_TEAMS];

	private Text[] txtPlayerType;

	private Image[] imgPlayerType;

	private Text[] txtPlayerTeam;

	private Image[] imgPlayerTeam;

	protected override void OnAwake()
	{
		base.OnAwake();
		SetDefaultTeamsAndPlayersStatus();
		PopulateStartRoundDialog();
	}

	private void SetDefaultTeamsAndPlayersStatus()
	{
		int numHumanPlayers = PlayerPrefs.GetInt("num_players", 2);
		for (int i = 0; i < numHumanPlayers; i++)
		{
			typeOfPlayer[i] = PlayerType.HUMAN;
			teamOfPlayer[i] = 0;
			// For example, num_players 2 makes slots 0 and 1 humans on team 0 and slots 2 and 3
			// easy AIs on team 1.
			typeOfPlayer[i + numHumanPlayers] = PlayerType.AI_EASY;
			teamOfPlayer[i + numHumanPlayers] = 1;
		}
		CalculateNumParticipatingPlayers();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void ApplyCurrentGUITheme()
	{
		base.ApplyCurrentGUITheme();
	}

	public sealed override void PrepareToStartNewRound()
	{
		base.PrepareToStartNewRound();
	}

	private void PopulateStartRoundDialog()
	{
		txtPlayerType = new Text[MAX_PLAYERS];
		imgPlayerType = new Image[MAX_PLAYERS];
		txtPlayerTeam = new Text[MAX_PLAYERS];
		imgPlayerTeam = new Image[MAX_PLAYERS];
		for (int i = 0; i < MAX_PLAYERS; i++)
		{
			// Objects are looked up by name with suffixes 0 to 11, so the scene needs all twelve
			// of each.
			txtPlayerType[i] = GameObject.Find("LabelPlayerType" + i).GetComponent<Text>();
			imgPlayerType[i] = GameObject.Find("ImagePlayerType" + i).GetComponent<Image>();
			imgPlayerType[i].color = PlayersColors.GetColorOfPlayer(i);
			txtPlayerTeam[i] = GameObject.Find("LabelPlayerTeam" + i).GetComponent<Text>();
			imgPlayerTeam[i] = GameObject.Find("ImagePlayerTeam" + i).GetComponent<Image>();
			imgPlayerTeam[i].color = PlayersColors.GetColorOfPlayer(i);
			UpdateDisplayedTypeOfPlayer(i);
			UpdateDisplayedTeamOfPlayer(i);
		}
		// A normalized position of 1 scrolls the list to the top.
		imgPlayerType[0].GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1f;
	}

	protected override void Update()
	{
		base.Update();
	}

	protected sealed override void EndRound()
	{
		base.EndRound();
	}

	protected override string BuildRoundEndMessage()
	{
		int winningTeam = GetWinningTeam();
		List<int> playersInTeam = GetPlayersInTeam(winningTeam);
		return BuildMultiplayerVictoryMessageSeveralWinners(playersInTeam);
	}

	protected abstract int GetWinningTeam();

	protected List<int> GetPlayersInTeam(int team)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < MAX_PLAYERS; i++)
		{
			// Disabled slots never count as team members; the result is in slot order.
			if (typeOfPlayer[i] != PlayerType.DISABLED && teamOfPlayer[i] == team)
			{
				list.Add(i);
			}
		}
		return list;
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

	private void CalculateNumParticipatingPlayers()
	{
		numParticipatingPlayers = 0;
		foreach (PlayerType playerType in typeOfPlayer)
		{
			if (playerType != PlayerType.DISABLED)
			{
				numParticipatingPlayers++;
			}
		}
	}

	protected bool IsPlayerAI(int player)
	{
		PlayerType playerType = typeOfPlayer[player];
		return playerType == PlayerType.AI_EASY || playerType == PlayerType.AI_MEDIUM || playerType == PlayerType.AI_HARD;
	}

	public void CycleTypeOfPlayer(int player)
	{
		// The type cycles DISABLED, HUMAN, AI_EASY, AI_MEDIUM, AI_HARD and then back to DISABLED;
		// NUM_OF serves only as the modulus.
		typeOfPlayer[player] = (PlayerType)(((int)typeOfPlayer[player] + 1) % (int)PlayerType.NUM_OF);
		UpdateDisplayedTypeOfPlayer(player);
		CalculateNumParticipatingPlayers();
	}

	private void UpdateDisplayedTypeOfPlayer(int player)
	{
		PlayerType playerType = typeOfPlayer[player];
		txtPlayerType[player].text = BuildLabelForPlayerType(playerType);
		imgPlayerType[player].sprite = Assets.Instance.sprPlayerTypes[(int)playerType];
		// The team controls are hidden for disabled slots.
		txtPlayerTeam[player].transform.parent.gameObject.SetActive(PlayerType.DISABLED != playerType);
		imgPlayerTeam[player].transform.parent.gameObject.SetActive(PlayerType.DISABLED != playerType);
	}

	public void CycleTeamOfPlayer(int player)
	{
		teamOfPlayer[player]++;
		// Team 5 wraps to 0.
		teamOfPlayer[player] %= MAX_TEAMS;
		UpdateDisplayedTeamOfPlayer(player);
	}

	private void UpdateDisplayedTeamOfPlayer(int player)
	{
		// Teams are shown 1-based.
		txtPlayerTeam[player].text = I2.Loc.ScriptLocalization.Get("PLAYER_TEAM").Replace("$TEAM_NUMBER", "" + (1 + teamOfPlayer[player]));
		imgPlayerTeam[player].sprite = sprTeamSymbol[teamOfPlayer[player]];
	}

	private string BuildLabelForPlayerType(PlayerType playerType)
	{
		// The key is built from the enum name, for example "PLAYER_AI_EASY".
		return I2.Loc.ScriptLocalization.Get("PLAYER_" + playerType.ToString());
	}
}
