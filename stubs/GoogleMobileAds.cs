// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api), an ad service that can't be
// had here: every request logs its id and extras and is filled on the next frame; showing and
// hiding are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public sealed class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public sealed class AdRequest
    {
        readonly string description;

        AdRequest(string description) { this.description = description; }

        internal void Log(string adUnitId) { Debug.Log("Ad request " + adUnitId + " " + description); }

        public sealed class Builder
        {
            readonly List<string> extras = new List<string>();
            bool childDirected;

            public Builder AddExtra(string key, string value)
            {
                extras.Add(key + "=" + value);
                return this;
            }

            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                childDirected = tagForChildDirectedTreatment;
                return this;
            }

            public AdRequest Build() { return new AdRequest(string.Join(" ", extras) + " childDirected=" + childDirected); }
        }
    }

    public sealed class BannerView
    {
        readonly string adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            request.Log(adUnitId);
            // Every request is filled on the next frame and never fails here, whereas the real
            // plug-in loads over the network and may report a failure instead.
            Engine.OnNextFrame(() => {
                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        public void Show() { Debug.Log("Banner shown"); }

        public void Hide() { Debug.Log("Banner hidden"); }

        public void Destroy() { }
    }

    public sealed class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            request.Log(adUnitId);
            Engine.OnNextFrame(() => loaded = true);
        }

        public bool IsLoaded() { return loaded; }

        /// <summary>The ad is closed as soon as it is shown.</summary>
        public void Show()
        {
            Debug.Log("Interstitial shown " + adUnitId);
            // The real interstitial stays on screen until the user closes it.
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        public void Destroy() { }
    }
}
