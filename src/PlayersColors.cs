/*
 * Stores each player's colour as three PlayerPrefs floats keyed by channel and player index, and
 * rebuilds it on every read, with the fixed twelve-entry table supplying any missing channel. Only
 * r, g and b are kept, so read colours always have alpha 1, and any other alpha comes from
 * GetColorOfPlayerWithAlpha.
 */
using UnityEngine;

/// <summary>
/// Each player's colour, kept in PlayerPrefs; a player never set keeps the default colour.
/// </summary>
public static class PlayersColors {

    static readonly Color[] DEFAULT_COLORS = new Color[] {
        new Color(0.90f, 0.20f, 0.20f), new Color(0.20f, 0.45f, 0.90f), new Color(0.20f, 0.75f, 0.30f),
        new Color(0.95f, 0.80f, 0.15f), new Color(0.65f, 0.30f, 0.85f), new Color(0.95f, 0.55f, 0.15f),
        new Color(0.15f, 0.80f, 0.80f), new Color(0.95f, 0.45f, 0.70f), new Color(0.55f, 0.35f, 0.20f),
        new Color(0.55f, 0.85f, 0.20f), new Color(0.20f, 0.25f, 0.55f), new Color(0.50f, 0.50f, 0.50f)
    };

    public static Color GetColorOfPlayer(int player) {
        // An index outside 0 to 11 throws on this table lookup before PlayerPrefs is read, even
        // for a player whose colour was stored.
        Color defaultColor = DEFAULT_COLORS[player];
        return new Color(PlayerPrefs.GetFloat("player_color_r_" + player, defaultColor.r),
                PlayerPrefs.GetFloat("player_color_g_" + player, defaultColor.g),
                PlayerPrefs.GetFloat("player_color_b_" + player, defaultColor.b));
    }

    public static Color GetColorOfPlayerWithAlpha(int player, float alpha) {
        Color color = GetColorOfPlayer(player);
        color.a = alpha;
        return color;
    }

    public static void SetColorOfPlayer(int player, Color color) {
        PlayerPrefs.SetFloat("player_color_r_" + player, color.r);
        PlayerPrefs.SetFloat("player_color_g_" + player, color.g);
        PlayerPrefs.SetFloat("player_color_b_" + player, color.b);
    }

    public static void ResetToDefaults() {
        for (int player = 0; player < DEFAULT_COLORS.Length; player++) {
            // Every default is written explicitly instead of the keys being deleted, so all twelve
            // players end up with stored values.
            SetColorOfPlayer(player, DEFAULT_COLORS[player]);
        }
    }

    /// <summary>
    /// Rich text, e.g. player 0 gives "&lt;color=#E63333&gt;1&lt;/color&gt;".
    /// </summary>
    public static string GetPlayerNumberPlus1AsColoredString(int player) {
        Color color = GetColorOfPlayer(player);
        // Each channel is scaled to 0-255, rounded and written as two upper-case hex digits, so
        // 0.20 gives 51, written 33.
        string hex = Mathf.RoundToInt(color.r * 255).ToString("X2") + Mathf.RoundToInt(color.g * 255).ToString("X2") + Mathf.RoundToInt(color.b * 255).ToString("X2");
        return "<color=#" + hex + ">" + (player + 1) + "</color>";
    }
}
