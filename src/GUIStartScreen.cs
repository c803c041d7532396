/*
 * Drives the start menu. On awake it closes the settings panels, shows the saved toggles, applies
 * the colour theme and may show an interstitial ad; Start opens the player-count panel on the
 * first visit of a run. Buttons open one settings sub-panel at a time, and each opener first calls
 * CloseAllSettingsPanels; choices are stored in PlayerPrefs. LoadScene starts an async load whose
 * progress Update mirrors on a bar. Escape walks back through open panels, then settings, then
 * quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using I2.Loc;

public class GUIStartScreen : CheckedMonoBehaviour {
    /// <summary>
    /// Non-null once a scene load has begun; LoadScene uses it to refuse a second load, and Update
    /// uses it to drive the progress bar.
    /// </summary>
    AsyncOperation loadingLevelProgress;

    public Image btnImgNumPlayers;
    public Sprite[] sprNumPlayers;

    public Image btnImgSound;
    public Sprite sprSoundOn, sprSoundOff;

    public GameObject panelLanguages;
    public GameObject panelTranslators;
    public GameObject panelPlayersColors;
    public GameObject panelNumPlayers;
    public GameObject panelRoundDuration;
    public GameObject panelResolution;

    public Image[] btnImgPlayerPortrait;
    public Image[] imgPlayerPortraitSelectionMark;
    public HSVPicker colorPicker;
    /// <summary>
    /// Index of the player whose portrait the colour picker is editing; SetColorForSelectedPlayer
    /// writes to this player.
    /// </summary>
    int playerForWhomIsSettingColor;

    public GameObject btnRoundDuration;
    public GameObject lineRoundDuration;
    public Image btnImgRoundDuration;

    public Image[] themedButtonImages;

    public GameObject panelSettings;

    public Image imgSceneLoadingPanel, imgSceneLoadingProgressBarBg, imgSceneLoadingProgressBarFill;
    public Text txtSceneLoadingMsg;

    /// <summary>
    /// Static, so it holds for the whole run across scene reloads: the player-count panel is forced
    /// open only until the first choice.
    /// </summary>
    static bool hasSetNumPlayersAfterLaunch = false;

    protected override void OnAwake() {
        base.OnAwake();

        WebLinks.Update(this);
        panelSettings.SetActive(false);
        // Overrides the panel states saved in the scene, so the menu starts with settings closed.
        CloseAllSettingsPanels();

        UpdateToggleButtons();
        ApplyCurrentGUITheme();

        // Rate limiting lives in InterstitialAds, so reaching the menu does not show an ad every
        // time.
        InterstitialAds.ShowSometimes();
    }

    void UpdateToggleButtons() {
        UpdateNumPlayersBtn();
        UpdateSoundBtn();
        UpdateRoundDurationBtn();
    }

    void UpdateNumPlayersBtn() {
        int numPlayers = PlayerPrefs.GetInt("num_players", 2);
        // Sprites are indexed from one player upward: the default of 2 players picks
        // sprNumPlayers[1].
        btnImgNumPlayers.sprite = sprNumPlayers[numPlayers - 1];
    }

    public void OpenNumPlayersPanel() {
        CloseAllSettingsPanels();
        panelNumPlayers.SetActive(true);
        panelNumPlayers.GetComponent<Image>().color = GUITheme.CurrentTheme.cameraBackgroundColor;
    }

    public void SetNumPlayers(int numPlayers) {
        PlayerPrefs.SetInt("num_players", numPlayers);

        UpdateNumPlayersBtn();
        CloseAllSettingsPanels();
        // Round duration depends on the player count, so its button is refreshed here too.
        UpdateRoundDurationBtn();

        // Only the first choice of a run closes the whole settings panel; later choices just close
        // the sub-panel.
        if (!hasSetNumPlayersAfterLaunch) {
            hasSetNumPlayersAfterLaunch = true;
            CloseSettings();
        }
    }

    void UpdateSoundBtn() {
        btnImgSound.sprite = MyAudioSettings.IsSoundOn ? sprSoundOn : sprSoundOff;
    }

    public void ToggleSound() {
        MyAudioSettings.IsSoundOn = !MyAudioSettings.IsSoundOn;
        UpdateSoundBtn();
    }

    void ApplyCurrentGUITheme() {
        GetComponent<Camera>().backgroundColor = GUITheme.CurrentTheme.cameraBackgroundColor;

        foreach (var img in themedButtonImages) {
            img.color = GUITheme.CurrentTheme.btnImageColor;
        }
        
        panelSettings.GetComponent<Image>().color = GUITheme.CurrentTheme.cameraBackgroundColor;

        // Needs an active object named "AdsPanel" in the scene. Without one, Find returns null and
        // the next line throws.
        var panelAds = GameObject.Find("AdsPanel");
        panelAds.GetComponent<Image>().color = GUITheme.CurrentTheme.dialogColor;

        // Recolours texts and buttons everywhere, not only those referenced by this screen.
        GUITheme.ApplyToResources();
    }

    public void ToggleGUITheme() {
        GUITheme.ToggleTheme();
        ApplyCurrentGUITheme();
    }

    public void OpenLanguagesPanel() {
        CloseAllSettingsPanels();

        panelLanguages.GetComponent<Image>().color = GUITheme.CurrentTheme.cameraBackgroundColor;
        panelLanguages.SetActive(true);

        panelTranslators.GetComponent<Image>().color = GUITheme.CurrentTheme.cameraBackgroundColor;
    }

    public void OnLanguageSelected() {
        CloseAllSettingsPanels();
    }

    public void CloseAllSettingsPanels() {
        panelLanguages.SetActive(false);
        panelTranslators.SetActive(false);
        panelNumPlayers.SetActive(false);
        panelRoundDuration.SetActive(false);

        panelPlayersColors.SetActive(false);
        // The listener is detached here and attached only in OpenPlayersColorsPanel, after that
        // method's own call to this one. Repeated opens therefore don't stack listeners, and
        // picker changes stop writing colours once the panel is closed.
        colorPicker.onValueChanged.RemoveListener(SetColorForSelectedPlayer);

        // This also hides the scene-loading panel, so calling it after LoadScene would hide the
        // progress display.
        imgSceneLoadingPanel.gameObject.SetActive(false);
        panelResolution.SetActive(false);
    }

    public void OpenPlayersColorsPanel() {
        CloseAllSettingsPanels();

        panelPlayersColors.GetComponent<Image>().color = GUITheme.CurrentTheme.cameraBackgroundColor;

        //Scroll to the left could happen when changing panels becomes the ScrollRect is a bit cached
        panelPlayersColors.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition = 0;

        SetColorsForPlayerPortraits();

        panelPlayersColors.SetActive(true);
        // Player 0 is preselected each time the panel opens.
        SelectPlayerForSettingColor(0);

        colorPicker.onValueChanged.AddListener(SetColorForSelectedPlayer);
    }

    void SetColorsForPlayerPortraits() {
        for (int p = 0; p < btnImgPlayerPortrait.Length; p++) {
            btnImgPlayerPortrait[p].color = PlayersColors.GetColorOfPlayer(p);
        }
    }

    public void SelectPlayerForSettingColor(int player) {
        playerForWhomIsSettingColor = player;
        colorPicker.AssignColor(PlayersColors.GetColorOfPlayer(player));
        colorPicker.UpdateInputs();

        ShowMarkOnlyAtSelectedPlayerInColorPicker();
    }

    void ShowMarkOnlyAtSelectedPlayerInColorPicker() {
        for (int p = 0; p < imgPlayerPortraitSelectionMark.Length; p++) {
            imgPlayerPortraitSelectionMark[p].gameObject.SetActive(p == playerForWhomIsSettingColor);
        }
    }

    void SetColorForSelectedPlayer(Color color) {
        PlayersColors.SetColorOfPlayer(playerForWhomIsSettingColor, color);
        // The colour is saved through PlayersColors and shown on the portrait at once, so the
        // panel need not be rebuilt.
        btnImgPlayerPortrait[playerForWhomIsSettingColor].color = color;
    }

    public void ResetPlayersColorsToDefaults() {
        PlayersColors.ResetToDefaults();
        SetColorsForPlayerPortraits();
        // Reselecting player 0 loads that player's reset colour into the picker.
        SelectPlayerForSettingColor(0);
    }

    public void OpenRoundDurationPanel() {
        CloseAllSettingsPanels();
        panelRoundDuration.SetActive(true);
        panelRoundDuration.GetComponent<Image>().color = GUITheme.CurrentTheme.cameraBackgroundColor;
    }

    public void SetRoundDuration(int roundDuration) {
        PlayerPrefs.SetInt("round_duration", roundDuration);
        
        CloseAllSettingsPanels();
        UpdateRoundDurationBtn();
    }

    void UpdateRoundDurationBtn() {
        int numPlayers = PlayerPrefs.GetInt("num_players", 2);
        // With one player, the round-duration button and its divider line are hidden. Otherwise
        // the stored duration, defaulting to UNLIMITED, selects the sprite by its enum value used
        // as an index.
        if (numPlayers == 1) {
            btnRoundDuration.SetActive(false);
            lineRoundDuration.SetActive(false);
        } else {
            btnRoundDuration.SetActive(true);
            int roundDuration = PlayerPrefs.GetInt("round_duration", (int)GameSameScreenMultiplayerScored.RoundDuration.UNLIMITED);
            btnImgRoundDuration.sprite = Assets.Instance.sprRoundDuration[roundDuration];
            lineRoundDuration.SetActive(true);
        }
    }

    // Update is called once per frame
    protected virtual void Update() {
        // Escape takes priority: in a frame where it is pressed, the loading bar is not updated.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnBackPressed();
        } else if (loadingLevelProgress != null) {
            UpdateSceneLoadingPanel(loadingLevelProgress.progress);
        }
    }

    void OnBackPressed() {
       // Back order: any open sub-panel closes first, then the settings panel, and only with
       // nothing open does the app quit.
       if (panelLanguages.activeSelf || panelPlayersColors.activeSelf || panelTranslators.activeSelf || panelResolution.activeSelf || panelNumPlayers.activeSelf || panelRoundDuration.activeSelf) {
            CloseAllSettingsPanels();
        } else if (panelSettings.activeSelf) {
            CloseSettings();
        } else {
            OnClosePressed();
        }
    }

    public void OnClosePressed() {
        Application.Quit();
    }

    public void OnRateGamePressed() {
        WebLinks.RateGame();
    }

    public void LoadScene(string sceneName) {
        //Сheck if loading is already started
        if (loadingLevelProgress == null) {
            loadingLevelProgress = SceneManager.LoadSceneAsync(sceneName);
            imgSceneLoadingPanel.gameObject.SetActive(true);

            imgSceneLoadingPanel.color = GUITheme.CurrentTheme.cameraBackgroundColor;

            imgSceneLoadingProgressBarBg.color = GUITheme.CurrentTheme.dialogColor;
            imgSceneLoadingProgressBarFill.color = GUITheme.CurrentTheme.fontColor;

            // Starts the bar and text at 0 percent before Update reports real progress.
            UpdateSceneLoadingPanel(0);
        }
    }

    public void OnDownloadStringsPressed() {
        WebLinks.DownloadStringsFile();
    }

    public void OnUploadStringsPressed() {
        WebLinks.SendCorrectedStringsFile();
    }

    public void OnMoreGamesPressed() {
        WebLinks.OpenMoreGames();
    }

    void UpdateSceneLoadingPanel(float progress) {
        // The localized LOADING string gets $PERCENT replaced by the rounded percentage: progress
        // 0.456 gives "46".
        txtSceneLoadingMsg.text = ScriptLocalization.Get("LOADING").Replace("$PERCENT", "" + Mathf.RoundToInt(progress * 100f));

        // The usable track width is the background width minus the fill's left inset on both
        // sides. With a background 400 wide and an inset of 10, it is 380.
        var xMax = imgSceneLoadingProgressBarBg.rectTransform.rect.width - imgSceneLoadingProgressBarFill.rectTransform.offsetMin.x * 2;
        var curWidth = xMax * progress;
        var hiddenWidth = xMax - curWidth;
        // The unfilled part is removed by pulling the fill's right edge inward. At progress 0.5
        // with 380 usable, hiddenWidth is 190 and offsetMax.x becomes -190.
        imgSceneLoadingProgressBarFill.rectTransform.offsetMax = new Vector2(-hiddenWidth, imgSceneLoadingProgressBarFill.rectTransform.offsetMax.y);
    }

    public void Start() {        
        // On the first visit of a run, the settings panel and its player-count sub-panel are
        // opened at once.
        ShowNumPlayersPanelAtLaunch();
    }

    public void OpenResolutionPanel() {
        panelResolution.SetActive(true);
        panelResolution.GetComponent<Image>().color = GUITheme.CurrentTheme.cameraBackgroundColor;

        // Each time the panel opens, buttons for resolutions larger than the device's are hidden.
        HideTooBigResolutions();
    }

    public void SetResolution(string resolution) {
        //Here we presume that Android and iOS minimal supported resolution is 320x480.
        //And we just ignore screens that are smaller than this.
        int width = 320, height = 480;
        ParseResolution(ref width, ref height, resolution);
        // The parsed size is applied in windowed mode, since the third argument is false.
        Screen.SetResolution(width, height, false);

        CloseAllSettingsPanels();
    }

    void ParseResolution(ref int width, ref int height, string resolution) {
        //For some reason string with resolution can look like "360x592+"
        int idxX = resolution.IndexOf('x');
        // IndexOf gives -1 when there is no 'x', and Substring then throws. For example,
        // "360x592+" becomes width 360 and height 592 once TrimEnd drops the '+'.
        width = int.Parse(resolution.Substring(0, idxX));
        height = int.Parse(resolution.Substring(idxX + 1).TrimEnd('+'));
    }

    void HideTooBigResolutions() {
        int curDeviceWidth = Screen.currentResolution.width;
        int curDeviceHeight = Screen.currentResolution.height;

        // Passing true includes inactive buttons, so ones hidden earlier are checked again, though
        // never reactivated here.
        var buttons = panelResolution.GetComponentsInChildren<Button>(true);

        foreach (var button in buttons) {
            // Button names carry the resolution after a prefix: "ButtonResolution360x592" splits
            // to "360x592".
            var rawResolution = button.name.Split(new string[] { "ButtonResolution" }, System.StringSplitOptions.RemoveEmptyEntries)[0];

            int resWidth = 320, resHeight = 480;
            ParseResolution(ref resWidth, ref resHeight, rawResolution);

            // A button is hidden if either side exceeds the device's current resolution.
            if (resWidth > curDeviceWidth || resHeight > curDeviceHeight) {
                button.gameObject.SetActive(false);
            }
        }
    }

    void ShowNumPlayersPanelAtLaunch() {
        if (!hasSetNumPlayersAfterLaunch) {
            OpenSettings();
            OpenNumPlayersPanel();
        }
    }

    public void OnSettingsPressed() {
        OpenSettings();
    }

    void OpenSettings() {
        panelSettings.SetActive(true);
    }

    public void CloseSettings() {
        CloseAllSettingsPanels();
        panelSettings.SetActive(false);
    }

    static string[] MINIGAME_SCENES_IN_RANDOM_SELECTION = new string[] {
        "GameAppReviewer", "GameAreas", "GameBingo", "GameBombs", "GameCastles", "GameChameleons", "GameConveyer", "GameCrossing", "GameCrossing2", "GameDancers", "GameDodgers", "GameFlappers", "GameFloaters", "GameFootball", "GameHunt", "GameJigsawPuzzle", "GameJumpers", "GameMath", "GameMaze", "GameMaze2", "GamePairs", "GameParticleCannon", "GamePolygons", "GameRacing", "GameReaction", "GameRecallShapes", "GameRows", "GameRunners", "GameSmasher", "GameSquares", "GameSteps", "GameSwitchers", "GameTapCircles", "GameTapTiles", "GameTunnel", "GameZoo"
    };

    static string[] MINIGAME_SCENES_IN_RANDOM_SELECTION_IOS = new string[] {
        "GameAreas", "GameBingo", "GameCastles", "GameChameleons", "GameConveyer", "GameDancers", "GameDodgers", "GameFootball", "GameHunt", "GameJigsawPuzzle", "GameJumpers", "GameMath", "GameMaze", "GameMaze2", "GameParticleCannon", "GamePolygons", "GameRacing", "GameReaction", "GameRecallShapes", "GameRows", "GameSmasher", "GameSquares", "GameTapCircles", "GameZoo"
    };

    public static string GetSceneNameOfARandomMinigame() {
        var scenes = Application.platform == RuntimePlatform.IPhonePlayer ? MINIGAME_SCENES_IN_RANDOM_SELECTION_IOS : MINIGAME_SCENES_IN_RANDOM_SELECTION;
        string curScene = SceneManager.GetActiveScene().name;

        string nextScene = curScene;
        if (scenes.Length > 1) {
            // Rerolls until the pick differs from the active scene, so with several entries the
            // same minigame is not chosen twice in a row. With a one-entry list, the active
            // scene's name is returned unchanged.
            while (nextScene == curScene) {
                nextScene = scenes[UnityEngine.Random.Range(0, scenes.Length)];
            }
        }

        return nextScene;
    }

    public void LoadRandomMinigame() {
        LoadScene(GetSceneNameOfARandomMinigame());
    }
}
