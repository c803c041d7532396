// The host's scenes, built as the loaded scenes would hold them: only the objects, names,
// components and field values that the game's code looks up, with blank placeholder sprites
// and clips. Also the Resources prefabs "Assets" and "GUITheme".
using System;
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
    public static void Register()
    {
        // Resources are built and registered once, before any scene. Scenes are registered as
        // builders that LoadPendingScene calls on each load, so every visit to a scene builds
        // fresh objects.
        Engine.RegisterResource("Assets", BuildAssets());
        Engine.RegisterResource("GUITheme", BuildGUITheme());
        Engine.RegisterScene("StartScreen", BuildStartScreen);
        // GameFastTappers needs nothing beyond the scored layout, so its builder is the generic
        // one wrapped in a lambda to fit Action.
        Engine.RegisterScene("GameFastTappers", () => BuildScoredGame<GameFastTappers>("Tap your half of the screen faster than the other player!"));
        Engine.RegisterScene("GameSteps", BuildGameSteps);
        Engine.RegisterScene("GameHunt", BuildGameHunt);
    }

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        // A null parent leaves the object at the root, which is where LoadPendingScene looks for
        // objects to destroy and to wake.
        if (parent != null)
        {
            gameObject.transform.parent = parent.transform;
        }
        return gameObject;
    }

    static Image MakeImage(string name, GameObject parent) { return Make(name, parent, typeof(Image)).GetComponent<Image>(); }

    static Text MakeText(string name, GameObject parent) { return Make(name, parent, typeof(Text)).GetComponent<Text>(); }

    /// <summary>A button with its icon as the first child.</summary>
    static Image MakeButton(string name, GameObject parent) { return MakeImage(name + "Icon", Make(name, parent, typeof(Button))); }

    /// <summary>
    /// Names are suffixed 0 to count - 1, so MakeSprites("NumPlayers", 6) gives NumPlayers0 to
    /// NumPlayers5.
    /// </summary>
    static Sprite[] MakeSprites(string name, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = new Sprite(name + i);
        }
        return sprites;
    }

    /// <summary>
    /// The sprite is size by size, and any BoxCollider2D among the components gets the same size.
    /// Engine.Overlap uses only collider size and position, so hits match what is drawn. The object
    /// is marked as a prefab before its components are added.
    /// </summary>
    static GameObject MakeSpritePrefab(string name, float size, params Type[] components)
    {
        GameObject prefab = Engine.Prefab(Make(name, null, typeof(SpriteRenderer)));
        prefab.GetComponent<SpriteRenderer>().sprite = new Sprite(name, size, size);
        foreach (Type type in components)
        {
            Component component = prefab.AddComponent(type);
            if (component is BoxCollider2D)
            {
                ((BoxCollider2D)component).size = new Vector2(size, size);
            }
        }
        return prefab;
    }

    static GameObject BuildAssets()
    {
        Assets assets = new GameObject("Assets").AddComponent<Assets>();
        // Five player-type sprites, one success sound for each player index 0 to 5 with a single
        // variant each, and six round-duration sprites, named by the MakeSprites numbering.
        assets.sprPlayerTypes = MakeSprites("PlayerType", 5);
        assets.audioPlayerSuccess = new Assets.PlayerSuccessSound[6];
        for (int player = 0; player < 6; player++)
        {
            assets.audioPlayerSuccess[player] = new Assets.PlayerSuccessSound { variants = new[] { new AudioClip("Success" + player) } };
        }
        assets.audioPlayerFail = new AudioClip("Fail");
        assets.audioNewRound = new AudioClip("NewRound");
        assets.audioRoundStart = new AudioClip("RoundStart");
        assets.audioRoundEnd = new AudioClip("RoundEnd");
        assets.sprScoreForVictory = new Sprite("ScoreForVictory");
        assets.sprHighscore = new Sprite("Highscore");
        assets.sprRoundDuration = MakeSprites("RoundDuration", 6);
        return assets.gameObject;
    }

    static GameObject BuildGUITheme()
    {
        GUITheme theme = new GameObject("GUITheme").AddComponent<GUITheme>();
        Color white = new Color(1, 1, 1), black = new Color(0, 0, 0), grey = new Color(0.5f, 0.5f, 0.5f);
        // Index 0 is the light theme, black on white, and index 1 the dark one, white on black.
        // Both use grey for pressed buttons and secondary objects.
        theme.themes = new[] {
            new GUITheme.Theme { cameraBackgroundColor = white, fontColor = black, dialogColor = new Color(0.9f, 0.9f, 0.9f),
                    btnNormalColor = white, btnHighlightedColor = new Color(0.95f, 0.95f, 0.95f), btnPressedColor = grey,
                    btnImageColor = black, gameObjectPrimaryColor = black, gameObjectSecondaryColor = grey },
            new GUITheme.Theme { cameraBackgroundColor = black, fontColor = white, dialogColor = new Color(0.2f, 0.2f, 0.2f),
                    btnNormalColor = black, btnHighlightedColor = new Color(0.1f, 0.1f, 0.1f), btnPressedColor = grey,
                    btnImageColor = white, gameObjectPrimaryColor = white, gameObjectSecondaryColor = grey }
        };
        return theme.gameObject;
    }

    static void BuildStartScreen()
    {
        // GUIStartScreen sits on Main Camera because Program.Click looks for button methods there.
        GUIStartScreen gui = Make("Main Camera", null, typeof(Camera)).AddComponent<GUIStartScreen>();
        GameObject ads = Make("Ads", null, typeof(BannerAds), typeof(InterstitialAds));
        MakeText("AdsText", MakeImage("AdsPanel", null).gameObject);

        // Every field set below is in place before the GUI wakes, because LoadPendingScene wakes
        // the new scene's roots only after this builder returns.
        GameObject settings = MakeImage("PanelSettings", null).gameObject;
        gui.panelSettings = settings;
        gui.btnImgNumPlayers = MakeButton("ButtonNumPlayers", settings);
        gui.sprNumPlayers = MakeSprites("NumPlayers", 6);
        gui.btnImgSound = MakeButton("ButtonSound", settings);
        gui.sprSoundOn = new Sprite("SoundOn");
        gui.sprSoundOff = new Sprite("SoundOff");
        // This button is made by hand rather than with MakeButton because the GUI keeps the button
        // object itself as well as its icon.
        gui.btnRoundDuration = Make("ButtonRoundDuration", settings, typeof(Button));
        gui.btnImgRoundDuration = MakeImage("ButtonRoundDurationIcon", gui.btnRoundDuration);
        gui.lineRoundDuration = Make("LineRoundDuration", settings);
        // Five icons take the theme's button colour. ButtonSettings is made at the root, outside
        // PanelSettings.
        gui.themedButtonImages = new[] { gui.btnImgNumPlayers, gui.btnImgSound, gui.btnImgRoundDuration,
                MakeButton("ButtonTheme", settings), MakeButton("ButtonSettings", null) };

        gui.panelLanguages = MakeImage("PanelLanguages", settings).gameObject;
        gui.panelTranslators = MakeImage("PanelTranslators", settings).gameObject;
        gui.panelNumPlayers = MakeImage("PanelNumPlayers", settings).gameObject;
        gui.panelRoundDuration = MakeImage("PanelRoundDuration", settings).gameObject;
        gui.panelResolution = MakeImage("PanelResolution", settings).gameObject;
        // Each resolution button only needs its name, such as ButtonResolution320x480. The icons
        // that are returned are not kept.
        foreach (string resolution in new[] { "320x480", "480x800", "720x1280", "1080x1920" })
        {
            MakeButton("ButtonResolution" + resolution, gui.panelResolution);
        }
        gui.panelPlayersColors = MakeImage("PanelPlayersColors", settings).gameObject;
        GameObject portraits = Make("ScrollPlayersColors", gui.panelPlayersColors, typeof(ScrollRect));
        gui.btnImgPlayerPortrait = new Image[6];
        gui.imgPlayerPortraitSelectionMark = new Image[6];
        // Portraits and selection marks are both indexed by player 0 to 5, each mark a child of
        // its portrait.
        for (int player = 0; player < 6; player++)
        {
            gui.btnImgPlayerPortrait[player] = MakeImage("PlayerPortrait" + player, portraits);
            gui.imgPlayerPortraitSelectionMark[player] = MakeImage("SelectionMark" + player, gui.btnImgPlayerPortrait[player].gameObject);
        }
        // This HSVPicker is what Program's pick command sets.
        gui.colorPicker = Make("ColorPicker", gui.panelPlayersColors, typeof(HSVPicker)).GetComponent<HSVPicker>();

        // The out arguments write the four parts straight into the GUI's fields.
        BuildLoadingPanel(out gui.imgSceneLoadingPanel, out gui.imgSceneLoadingProgressBarBg, out gui.imgSceneLoadingProgressBarFill, out gui.txtSceneLoadingMsg);
    }

    static void BuildLoadingPanel(out Image panel, out Image bg, out Image fill, out Text label)
    {
        panel = MakeImage("PanelLoading", null);
        bg = MakeImage("ProgressBarLoadingBg", panel.gameObject);
        // The bar background is 200 by 20, and the fill is inset by 4 at its lower-left corner.
        bg.rectTransform.rect = new Rect(0, 0, 200, 20);
        fill = MakeImage("ProgressBarLoadingFill", panel.gameObject);
        fill.rectTransform.offsetMin = new Vector2(4, 4);
        label = MakeText("LabelLoading", panel.gameObject);
    }

    /// <summary>What every game scene holds: the camera with the game, loading panel, close
    /// button, round dialogs and the ads panel.</summary>
    static T BuildGame<T>(string instructions) where T : GameWithRounds
    {
        GameObject camera = Make("Main Camera", null, typeof(Camera));
        // The camera stands at z -10 facing the z = 0 plane. An orthographic size of 1.6 is half
        // the view height, so 3.2 units are visible from top to bottom.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.GetComponent<Camera>().orthographicSize = 1.6f;
        // The game component goes on Main Camera, so Program.Click finds the game's public
        // methods.
        T game = camera.AddComponent<T>();
        Image panel, bg, fill;
        Text label;
        BuildLoadingPanel(out panel, out bg, out fill, out label);
        // The close, start, menu, restart and random-game buttons exist here only by name and
        // place in the hierarchy. No calls are wired to them in this builder.
        MakeButton("ButtonClose", null);
        GameObject start = MakeImage("RoundStartDialog", null).gameObject;
        MakeButton("ButtonStart", start);
        // The instructions are the only text filled in here. RoundEndMessage and the ads text stay
        // empty.
        MakeText("Instructions", start).text = instructions;
        GameObject end = MakeImage("RoundEndDialog", null).gameObject;
        MakeText("RoundEndMessage", end);
        MakeButton("ButtonToMenu", end);
        MakeButton("ButtonRestart", end);
        MakeButton("ButtonLoadRandomMinigame", end);
        MakeText("AdsText", MakeImage("AdsPanel", null).gameObject);
        return game;
    }

    static T BuildScoredGame<T>(string instructions) where T : GameSameScreenMultiplayerScored
    {
        // The scored layout adds a root CanvasScored, holding PlayerScore, LimitImage and
        // LimitMessage, to the common game scene.
        T game = BuildGame<T>(instructions);
        GameObject canvas = Make("CanvasScored", null);
        MakeText("PlayerScore", canvas);
        MakeImage("LimitImage", canvas);
        MakeText("LimitMessage", canvas);
        return game;
    }

    static void BuildGameSteps()
    {
        GameSteps game = BuildScoredGame<GameSteps>("Tap your button to step forward. Keep off open pits and away from the police!");
        // Steppers and pits are 0.2-unit trigger boxes, so their overlaps raise OnTriggerEnter2D
        // rather than OnCollisionEnter2D.
        game.prefabStepper = MakeSpritePrefab("Stepper", 0.2f, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        game.prefabStepper.isTrigger = true;
        // Move buttons draw above the rest at sorting order 100, at half opacity.
        game.prefabMoveButton = MakeSpritePrefab("MoveButton", 0.6f).GetComponent<SpriteRenderer>();
        game.prefabMoveButton.sortingOrder = 100;
        game.prefabMoveButton.color = new Color(1, 1, 1, 0.5f);
        game.prefabPit = MakeSpritePrefab("Pit", 0.2f, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        game.prefabPit.isTrigger = true;
        // Lane borders are 0.02-unit sprites with no collider.
        game.prefabLaneBorder = MakeSpritePrefab("LaneBorder", 0.02f).GetComponent<SpriteRenderer>();
        game.spriteOpenPit = new Sprite("PitOpen", 0.2f, 0.2f);
        game.spriteClosedPit = new Sprite("PitClosed", 0.2f, 0.2f);
        game.audioStepperDeath = new AudioClip("StepperDeath");
        // The police is a child of the camera at local (0, -0.8, 10). With the camera at (0, 0,
        // -10) it sits at world (0, -0.8, 0), halfway from the centre to the bottom edge at -1.6,
        // as a 2 by 0.2 trigger.
        BoxCollider2D police = Make("Police", game.gameObject, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        police.transform.localPosition = new Vector3(0, -0.8f, 10);
        police.size = new Vector2(2, 0.2f);
        police.isTrigger = true;
        game.police = police;
    }

    static void BuildGameHunt()
    {
        GameHunt game = BuildGame<GameHunt>("Tap to shoot with the bird of your colour. The last team with birds left wins!");
        // GameObject.Find returns the RoundStartDialog that BuildGame made just above, since that
        // dialog is active and not a prefab.
        GameObject slots = Make("ScrollPlayers", GameObject.Find("RoundStartDialog"), typeof(ScrollRect));
        // Twelve slots, PlayerSlot0 to PlayerSlot11. Each has a type label and image, plus a team
        // button holding its own label and image.
        for (int i = 0; i < 12; i++)
        {
            GameObject slot = Make("PlayerSlot" + i, slots);
            MakeText("LabelPlayerType" + i, slot);
            MakeImage("ImagePlayerType" + i, slot);
            GameObject team = Make("ButtonPlayerTeam" + i, slot, typeof(Button));
            MakeText("LabelPlayerTeam" + i, team);
            MakeImage("ImagePlayerTeam" + i, team);
        }
        // Six team symbols, TeamSymbol0 to TeamSymbol5.
        game.sprTeamSymbol = MakeSprites("TeamSymbol", 6);
        game.prefabBird = MakeSpritePrefab("Bird", 0.2f, typeof(BoxCollider2D), typeof(Hunt.Bird)).GetComponent<Hunt.Bird>();
        // Only the bullet prefab has a Rigidbody2D, so Engine.Physics moves bullets by their
        // velocity each frame, while birds have no body for it to move.
        game.prefabBullet = MakeSpritePrefab("Bullet", 0.05f, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(Hunt.Bullet)).GetComponent<Hunt.Bullet>();
        // bulletSpeed 3 is six times birdSpeed 0.5.
        game.birdSpeed = 0.5f;
        game.bulletSpeed = 3f;
    }
}
