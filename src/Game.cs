/*
 * Base behaviour for game scenes. It finds the loading panel and its progress bar by object name,
 * hides the panel, and colours the camera and the panel from the current theme. Escape or the
 * close button starts an asynchronous load of the start screen, and each Update redraws the
 * progress bar from that operation. When the object is destroyed, it sends an analytics event
 * describing the session that just ended.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class Game : CheckedMonoBehaviour
{
	private AsyncOperation loadingLevelProgress;
	private Image imgSceneLoadingPanel;
	private Image imgSceneLoadingProgressBarBg;
	private Image imgSceneLoadingProgressBarFill;
	private Text txtSceneLoadingMsg;

	protected override void OnAwake()
	{
		base.OnAwake();
		// This must run before the theme is applied, because ApplyCurrentGUITheme colours the
		// panel images that are looked up here.
		InitSceneLoadingPanel();
		ApplyCurrentGUITheme();
	}

	protected virtual void ApplyCurrentGUITheme()
	{
		GetComponent<Camera>().backgroundColor = GUITheme.CurrentTheme.cameraBackgroundColor;
		GUITheme.ApplyToResources();
		GameObject.Find("ButtonClose").transform.GetChild(0).GetComponent<Image>().color = GUITheme.CurrentTheme.btnImageColor;
		imgSceneLoadingPanel.color = GUITheme.CurrentTheme.cameraBackgroundColor;
		imgSceneLoadingProgressBarBg.color = GUITheme.CurrentTheme.dialogColor;
		imgSceneLoadingProgressBarFill.color = GUITheme.CurrentTheme.fontColor;
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		// Escape takes priority, so the loading bar is not refreshed in the frame the key is
		// pressed.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnClosePressed();
		}
		else if (loadingLevelProgress != null)
		{
			UpdateSceneLoadingPanel(loadingLevelProgress.progress);
		}
	}

	public void OnClosePressed()
	{
		LoadScene("StartScreen");
	}

	protected void LoadScene(string sceneName)
	{
		// Only the first request has any effect, because loadingLevelProgress is never cleared;
		// later calls while a load is pending are ignored.
		if (loadingLevelProgress == null)
		{
			loadingLevelProgress = SceneManager.LoadSceneAsync(sceneName);
			imgSceneLoadingPanel.gameObject.SetActive(true);
			UpdateSceneLoadingPanel(0f);
		}
	}

	public void OnRateGamePressed()
	{
		WebLinks.RateGame();
	}

	private void UpdateSceneLoadingPanel(float progress)
	{
		txtSceneLoadingMsg.text = I2.Loc.ScriptLocalization.Get("LOADING").Replace("$PERCENT", "" + Mathf.RoundToInt(progress * 100f));
		// The usable width is the background width minus the fill's left inset taken twice. For
		// example, width 200 and inset 5 give 190; at progress 0.5 the empty part is 95, so the
		// fill's right offset becomes -95.
		float barWidth = imgSceneLoadingProgressBarBg.rectTransform.rect.width - imgSceneLoadingProgressBarFill.rectTransform.offsetMin.x * 2f;
		float filledWidth = barWidth * progress;
		float emptyWidth = barWidth - filledWidth;
		imgSceneLoadingProgressBarFill.rectTransform.offsetMax = new Vector2(- emptyWidth, imgSceneLoadingProgressBarFill.rectTransform.offsetMax.y);
	}

	private void InitSceneLoadingPanel()
	{
		imgSceneLoadingPanel = GameObject.Find("PanelLoading").GetComponent<Image>();
		imgSceneLoadingProgressBarBg = GameObject.Find("ProgressBarLoadingBg").GetComponent<Image>();
		imgSceneLoadingProgressBarFill = GameObject.Find("ProgressBarLoadingFill").GetComponent<Image>();
		txtSceneLoadingMsg = GameObject.Find("LabelLoading").GetComponent<Text>();
		imgSceneLoadingPanel.gameObject.SetActive(false);
	}

	public void LoadRandomMinigame()
	{
		LoadScene(GUIStartScreen.GetSceneNameOfARandomMinigame());
	}

	private void OnDestroy()
	{
		LogGameEnd();
	}

	private void LogGameEnd()
	{
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("scene", SceneManager.GetActiveScene().name);
		eventData.Add("lang", I2.Loc.LocalizationManager.CurrentLanguageCode);
		// The player count defaults to 2 when the preference was never stored.
		eventData.Add("players", PlayerPrefs.GetInt("num_players", 2));
		eventData.Add("duration", Time.timeSinceLevelLoad);
		Analytics.CustomEvent("gameEnd", eventData);
	}
}
