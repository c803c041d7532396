/*
 * Keeps four link values that begin as the constants and are replaced when each config lookup
 * calls back. The open methods read whatever value is current, so a call made before Update, or
 * before its callback arrives, opens the constant.
 */
using UnityEngine;

/// <summary>
/// The game's links; the config gives each of them, else its placeholder stays.
/// </summary>
public static class WebLinks {

    const string RATE_GAME_URL = "RATE_GAME_URL_PLACEHOLDER";
    const string MORE_GAMES_URL = "MORE_GAMES_URL_PLACEHOLDER";
    const string STRINGS_FILE_URL = "STRINGS_FILE_URL_PLACEHOLDER";
    const string TRANSLATORS_EMAIL = "TRANSLATORS_EMAIL_PLACEHOLDER";

    static string rateGameUrl = RATE_GAME_URL;
    static string moreGamesUrl = MORE_GAMES_URL;
    static string stringsFileUrl = STRINGS_FILE_URL;
    static string translatorsEmail = TRANSLATORS_EMAIL;

    public static void Update(MonoBehaviour runner) {
        // Each callback writes only its own field, so the four lookups can finish in any order.
        ConfigLoader.GetValueForKeyAsync("RATE_GAME_URL", RATE_GAME_URL, value => rateGameUrl = value, runner);
        ConfigLoader.GetValueForKeyAsync("MORE_GAMES_URL", MORE_GAMES_URL, value => moreGamesUrl = value, runner);
        ConfigLoader.GetValueForKeyAsync("STRINGS_FILE_URL", STRINGS_FILE_URL, value => stringsFileUrl = value, runner);
        ConfigLoader.GetValueForKeyAsync("TRANSLATORS_EMAIL", TRANSLATORS_EMAIL, value => translatorsEmail = value, runner);
    }

    public static void RateGame() {
        Application.OpenURL(rateGameUrl);
    }

    public static void OpenMoreGames() {
        Application.OpenURL(moreGamesUrl);
    }

    public static void DownloadStringsFile() {
        Application.OpenURL(stringsFileUrl);
    }

    public static void SendCorrectedStringsFile() {
        // The mailto: prefix makes OpenURL start a mail addressed to the configured value.
        Application.OpenURL("mailto:" + translatorsEmail);
    }
}
