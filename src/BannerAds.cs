/*
 * Keeps one banner-ad object alive across scene loads: the first instance survives and later
 * copies destroy themselves. Start asks ConfigLoader for the banner unit id and then creates a
 * banner at the bottom of the screen. The static Show, Hide and OnBannerLoaded let other code use
 * the banner without holding a reference.
 */
using System;

using UnityEngine;

public class BannerAds : MonoBehaviour {

    static BannerAds instance = null;

    const string ADMOB_BANNER_ID_ANDROID = "ADMOB_BANNER_ID_ANDROID_PLACEHOLDER";
    const string ADMOB_BANNER_ID_IOS = "ADMOB_BANNER_ID_IOS_PLACEHOLDER";

    GoogleMobileAds.Api.BannerView bannerView;

    public static event Action OnBannerLoaded;
    public static bool wasBannerLoaded = false;

    void Awake() {
        if (null == instance) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    void Start() {
        if (instance != this) {
            return;
        }

        // The key's default value is passed along, and CreateBanner runs once a value arrives.
        ConfigLoader.GetValueForKeyAsync("ADMOB_BANNER_ID_ANDROID", ADMOB_BANNER_ID_ANDROID, CreateBanner, this);
    }

    void CreateBanner(string id) {
        bannerView = new GoogleMobileAds.Api.BannerView(id, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);
        // The request asks for content rated G and tags it for child-directed treatment.
        var request = new GoogleMobileAds.Api.AdRequest.Builder()
                .AddExtra("max_ad_content_rating", "G")
                .TagForChildDirectedTreatment(true)
                .AddExtra("npa", "1")
                .Build();

        bannerView.LoadAd(request);

        // Sets the static wasBannerLoaded flag, so code that subscribes later can still learn that
        // a banner loaded.
        bannerView.OnAdLoaded += (object sender, EventArgs e) => {
            wasBannerLoaded = true;
            if (OnBannerLoaded != null) {
                OnBannerLoaded.Invoke();
            }
        };
    }

    void OnDestroy() {
        if (instance == this) {
            instance = null;

            if (bannerView != null) {
                bannerView.Destroy();
                bannerView = null;
            }
        }
    }

    public static void Show() {
        if (null != instance && instance.bannerView != null) {
            instance.bannerView.Show();
        }
    }

    public static void Hide() {
        if (null != instance && instance.bannerView != null) {
            instance.bannerView.Hide();
        }
    }
}
