/*
 * Runs each round through STARTING, RUNNING and ENDED. PrepareToStartNewRound shows the start
 * dialog. StartNewRound records the start time and subscribes to touch events. EndRound
 * unsubscribes and shows the end dialog with the message from the subclass. Touches are forwarded
 * to the subclass handlers only while IsGameInteractable holds. Start applies the theme, prepares
 * the first round and fills the ad panel with the instructions text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TouchScreen))]
[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(AudioSource))]
public abstract class GameWithRounds : Game
{
	public enum GameState
	{
		STARTING = 0,
		RUNNING = 1,
		ENDED = 2
	}

	[AutoLink]
	private TouchScreen touchScreen;

	private GameObject roundEndDialog;

	private GameObject roundStartDialog;

	private Text roundEndMessage;

	protected float roundStartedAt;

	protected GameState gameState;

	public virtual bool IsGameInteractable()
	{
		return GameState.RUNNING == gameState;
	}

	protected override void OnAwake()
	{
		roundStartDialog = GameObject.Find("RoundStartDialog");
		roundEndDialog = GameObject.Find("RoundEndDialog");
		roundEndMessage = GameObject.Find("RoundEndMessage").GetComponent<Text>();
		base.OnAwake();
	}

	protected override void Start()
	{
		base.Start();
		ApplyCurrentGUITheme();
		PrepareToStartNewRound();
		InitAdsStub();
	}

	private void InitAdsStub()
	{
		GameObject adsPanel = GameObject.Find("AdsPanel");
		adsPanel.GetComponent<Image>().color = GUITheme.CurrentTheme.dialogColor;
		Text text = adsPanel.transform.GetChild(0).GetComponent<Text>();
		Text instructions = GameObject.Find("Instructions").GetComponent<Text>();
		text.text = instructions.text;
		// If the banner has already loaded, the placeholder text is hidden now; otherwise it is
		// hidden when the banner's load event fires.
		if (BannerAds.wasBannerLoaded)
		{
			text.gameObject.SetActive(false);
		}
		else
		{
			BannerAds.OnBannerLoaded += delegate
			{
				text.gameObject.SetActive(false);
			};
		}
	}

	protected override void ApplyCurrentGUITheme()
	{
		base.ApplyCurrentGUITheme();
		roundStartDialog.GetComponent<Image>().color = GUITheme.CurrentTheme.dialogColor;
		roundEndDialog.GetComponent<Image>().color = GUITheme.CurrentTheme.dialogColor;
		GameObject.Find("ButtonStart").transform.GetChild(0).GetComponent<Image>().color = GUITheme.CurrentTheme.btnImageColor;
		GameObject.Find("ButtonLoadRandomMinigame").transform.GetChild(0).GetComponent<Image>().color = GUITheme.CurrentTheme.btnImageColor;
		GameObject.Find("ButtonToMenu").transform.GetChild(0).GetComponent<Image>().color = GUITheme.CurrentTheme.btnImageColor;
		GameObject.Find("ButtonRestart").transform.GetChild(0).GetComponent<Image>().color = GUITheme.CurrentTheme.btnImageColor;
	}

	public virtual void PrepareToStartNewRound()
	{
		gameState = GameState.STARTING;
		roundEndDialog.SetActive(false);
		roundStartDialog.SetActive(true);
		AudioUtils.PlaySound(GetComponent<AudioSource>(), Assets.Instance.audioNewRound);
		OnNewRoundScheduled();
	}

	protected override void Update()
	{
		base.Update();
	}

	public void StartNewRound()
	{
		gameState = GameState.RUNNING;
		roundStartDialog.SetActive(false);
		roundStartedAt = Time.time;
		OnRoundStarted();
		// These subscriptions are removed in EndRound.
		touchScreen.OnTapEvent += HandleOnTapEventIfGameInteractable;
		touchScreen.OnTouchDownEvent += HandleOnTouchDownEventIfGameInteractable;
		AudioUtils.PlaySound(GetComponent<AudioSource>(), Assets.Instance.audioRoundStart);
	}

	protected virtual void EndRound()
	{
		// The guard makes a second call do nothing, so unsubscribing and the end dialog happen
		// only once per round.
		if (gameState != GameState.ENDED)
		{
			gameState = GameState.ENDED;
			touchScreen.OnTapEvent -= HandleOnTapEventIfGameInteractable;
			touchScreen.OnTouchDownEvent -= HandleOnTouchDownEventIfGameInteractable;
			OnRoundEnded();
			ShowRoundEndDialog();
			AudioUtils.PlaySound(GetComponent<AudioSource>(), Assets.Instance.audioRoundEnd);
		}
	}

	private void ShowRoundEndDialog()
	{
		roundEndDialog.SetActive(true);
		roundEndMessage.text = BuildRoundEndMessage();
	}

	private void HandleOnTapEventIfGameInteractable(Vector3 tapPos)
	{
		// IsGameInteractable is virtual, so subclasses can block input even while the round is
		// running.
		if (IsGameInteractable())
		{
			HandleOnTapEvent(tapPos);
		}
	}

	private void HandleOnTouchDownEventIfGameInteractable(Vector3 tapPos)
	{
		if (IsGameInteractable())
		{
			HandleOnTouchDownEvent(tapPos);
		}
	}

	protected virtual void HandleOnTapEvent(Vector3 tapPos)
	{
	}

	protected virtual void HandleOnTouchDownEvent(Vector3 tapPos)
	{
	}

	protected abstract void OnNewRoundScheduled();

	protected abstract void OnRoundStarted();

	protected abstract void OnRoundEnded();

	protected abstract string BuildRoundEndMessage();
}
