using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Values from the config file (KEY=VALUE lines) on the config server, downloaded once per run.
/// </summary>
public static class ConfigLoader {

    /// <summary>
    /// No config server is known; the start sets a real one with --config-url.
    /// </summary>
    public static string CONFIG_URL = "CONFIG_URL_PLACEHOLDER";

    static WWW configRequest = null;

    /// <summary>
    /// onValue gets the key's value, or defaultValue where the download failed or the key is absent.
    /// </summary>
    public static void GetValueForKeyAsync(string key, string defaultValue, Action<string> onValue, MonoBehaviour runner) {
        runner.StartCoroutine(GetValueForKey(key, defaultValue, onValue));
    }

    static IEnumerator GetValueForKey(string key, string defaultValue, Action<string> onValue) {
        // The first call starts the download; later calls wait for that same one.
        bool isFirstCall = configRequest == null;
        if (isFirstCall) {
            configRequest = new WWW(CONFIG_URL);
        }
        yield return configRequest;

        if (isFirstCall && configRequest.error != null) {
            Debug.LogWarning("Can't load config, using default values. Error: " + configRequest.error);
        }
        foreach (string line in configRequest.text.Split('\n')) {
            int idxEquals = line.IndexOf('=');
            if (idxEquals > 0 && line.Substring(0, idxEquals).Trim() == key) {
                onValue(line.Substring(idxEquals + 1).Trim());
                yield break;
            }
        }
        onValue(defaultValue);
    }
}
