/*
 * Holds the colour themes set on the "GUITheme" singleton prefab and tracks which one is active.
 * The index is read from PlayerPrefs on the first use of CurrentTheme, ToggleTheme cycles it and
 * saves it, and ApplyToResources pushes the active colours onto UI objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUITheme : SingletonPrefab {

    [System.Serializable]
    public class Theme {
        public Color cameraBackgroundColor;
        public Color fontColor;
        public Color dialogColor;
        public Color btnNormalColor, btnHighlightedColor, btnPressedColor;
        public Color btnImageColor;
        public Color gameObjectPrimaryColor, gameObjectSecondaryColor;
    }

    /// <summary>
    /// Static, so the choice is shared by all scenes for the rest of the run.
    /// </summary>
    static int curThemeID = 0; //an index of currently active theme
    public Theme[] themes;

    static bool areSettingsLoaded = false;

    public static GUITheme Instance {
        get {
            return GetSingletonPrefabComponent<GUITheme>("GUITheme");
        }
    }

    public static Theme CurrentTheme {
        get {
            Load();
            return Instance.themes[curThemeID];
        }
    }

    static void Load() {
        if (areSettingsLoaded) {
            return;
        }

        curThemeID = PlayerPrefs.GetInt("gui_theme_id");
        // Clamps the stored index into range: with 3 themes, a saved 5 becomes 2 and a negative
        // value becomes 0.
        curThemeID = Mathf.Max(0, Mathf.Min(Instance.themes.Length - 1, curThemeID));

        areSettingsLoaded = true;
    }

    public static void ToggleTheme() {
        // Wraps around: with 3 themes, index 2 goes back to 0.
        curThemeID = (curThemeID + 1) % Instance.themes.Length;
        PlayerPrefs.SetInt("gui_theme_id", curThemeID);
    }

    public static void ApplyToResources() {
        // FindObjectsOfTypeAll also returns inactive objects and loaded assets, so hidden UI is
        // recoloured too.
        var texts = Resources.FindObjectsOfTypeAll<Text>();
        foreach (var text in texts) {
            text.color = CurrentTheme.fontColor;
        }

        var buttons = Resources.FindObjectsOfTypeAll<Button>();
        foreach (var btn in buttons) {
            var colors = btn.colors;
            colors.normalColor = CurrentTheme.btnNormalColor;
            colors.highlightedColor = CurrentTheme.btnHighlightedColor;
            colors.pressedColor = CurrentTheme.btnPressedColor;
            // ColorBlock is a struct, so the edited copy must be assigned back to take effect.
            btn.colors = colors;
        }

        var toggles = Resources.FindObjectsOfTypeAll<Toggle>();
        foreach (var toggle in toggles) {
            var colors = toggle.colors;
            colors.normalColor = CurrentTheme.btnNormalColor;
            colors.highlightedColor = CurrentTheme.btnHighlightedColor;
            colors.pressedColor = CurrentTheme.btnPressedColor;
            toggle.colors = colors;
        }
    }
}
