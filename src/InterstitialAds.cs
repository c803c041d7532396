/*
 * Keeps one interstitial-ad object alive across scenes: the first instance wins and later copies
 * destroy themselves. Start asks ConfigLoader for the minimum pause and the ad unit id. Once the
 * id arrives, an ad is preloaded on Android and iOS; after each close that ad is destroyed and the
 * next one is loaded. Callers use ShowSometimes, which shows a loaded ad only when the pause since
 * the last attempt has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using GoogleMobileAds.Api;

public class InterstitialAds : MonoBehaviour {
    static InterstitialAds instance = null;

    const string ADMOB_INTERSTITIAL_ID_ANDROID = "ADMOB_INTERSTITIAL_ID_ANDROID_PLACEHOLDER";
    const string ADMOB_INTERSTITIAL_ID_IOS = "ADMOB_INTERSTITIAL_ID_IOS_PLACEHOLDER";
    static string adMobInterstitialID = string.Empty;

    static InterstitialAd adMobInterstitial;

    //Don't show too often
    const string MIN_PAUSE_BTW_INTERSTITIALS_SEC = "180";
    /// <summary>
    /// Matches the 180-second default string and stays in force if the configured value cannot be
    /// parsed.
    /// </summary>
    static float minPauseBtwInterstitialsSec = 3 * 60;
    /// <summary>
    /// Starts at 0, so the first ad can come only after one full pause from the start of the game.
    /// </summary>
    static float timestampLastInterstitialShown = 0;

    void Awake() {
        if (null == instance) {
            DontDestroyOnLoad(gameObject);
            instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    void Start() {
        if (instance != this) {
            return;
        }

        ConfigLoader.GetValueForKeyAsync("MIN_PAUSE_BTW_INTERSTITIALS_SEC", MIN_PAUSE_BTW_INTERSTITIALS_SEC, SetMinPauseBtwInterstitials, this);

        ConfigLoader.GetValueForKeyAsync("ADMOB_INTERSTITIAL_ID_ANDROID", ADMOB_INTERSTITIAL_ID_ANDROID, InitInterstitial, this);
    }

    void SetMinPauseBtwInterstitials(string value) {
        try {
            // A value such as "abc" makes float.Parse throw, and the catch keeps the previous
            // value.
            minPauseBtwInterstitialsSec = float.Parse(value);
        } catch (Exception e) {
            Debug.LogWarning("Can't parse minPauseBtwInterstitialsSec, using default value " + minPauseBtwInterstitialsSec + ". Error: " + e.Message);
        }
    }

    void InitInterstitial(string id) {
        adMobInterstitialID = id;

        // On other platforms the id is stored but no ad is requested, so Show finds nothing and
        // does nothing.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            Preload();
        }
    }

    public static void Show() {
        if (adMobInterstitial != null && adMobInterstitial.IsLoaded()) {
            adMobInterstitial.Show();
        }
    }

    static void Preload() {
        Debug.Log("Preloading AdMob Interstitial");
        adMobInterstitial = new InterstitialAd(adMobInterstitialID);

        adMobInterstitial.OnAdClosed += (object sender, EventArgs e) => {
            Debug.Log("AdMob Interstitial OnAdClosed");
            if (adMobInterstitial != null) {
                adMobInterstitial.Destroy();
                adMobInterstitial = null;
            }
            // Loads the next ad right after a close, so one is ready for the next Show.
            Preload();
        };

        adMobInterstitial.LoadAd((new GoogleMobileAds.Api.AdRequest.Builder())
                .AddExtra("max_ad_content_rating", "G")
                .TagForChildDirectedTreatment(true)
                .AddExtra("npa", "1")
                .Build());
    }

    public static void ShowSometimes() {
        // The timestamp moves even when no ad was loaded. With a 180-second pause, a call at 100
        // does nothing, a call at 200 shows an ad, and a call at 300 is then refused.
        if (Time.time - timestampLastInterstitialShown > minPauseBtwInterstitialsSec) {
            Show();
            timestampLastInterstitialShown = Time.time;
        }
    }

    public static void ShowSometimesAfterDelay(float delaySecs) {
        if (null != instance) {
            // The coroutine needs the live instance to run; without one the call is ignored.
            instance.StartCoroutine(instance.ShowSometimesAfterDelayCoroutine(delaySecs));
        }
    }

    IEnumerator ShowSometimesAfterDelayCoroutine(float delaySecs) {
        yield return new WaitForSeconds(delaySecs);

        ShowSometimes();
    }

    void OnDestroy() {
        if (instance == this) {
            instance = null;

            if (adMobInterstitial != null) {
                adMobInterstitial.Destroy();
                adMobInterstitial = null;
            }
        }
    }
}
