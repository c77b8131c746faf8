// Stand-in for the Google Mobile Ads plugin (no ad service here): records what the game asks for and shows nothing.
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>App id of the last Initialize, null before it.</summary>
        public static string AppId { get; private set; }

        static MobileAds()
        {
            Engine.Resetting += () => AppId = null;
        }

        public static void Initialize(string appId) => AppId = appId;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    /// <summary>A full-screen ad: every request fills at once, showing only counts.</summary>
    public class InterstitialAd
    {
        /// <summary>What the game asked, for the host and tests; cleared on Engine.Reset.</summary>
        public static int LoadCount { get; private set; }
        public static int ShowCount { get; private set; }
        public static List<string> ShownAdUnitIds { get; } = new List<string>();

        private readonly string _adUnitId;
        private bool _loaded;

        static InterstitialAd()
        {
            Engine.Resetting += () =>
            {
                LoadCount = 0;
                ShowCount = 0;
                ShownAdUnitIds.Clear();
            };
        }

        public InterstitialAd(string adUnitId) => _adUnitId = adUnitId;

        public void LoadAd(AdRequest request)
        {
            LoadCount++;
            _loaded = true;
        }

        public bool IsLoaded() => _loaded;

        /// <summary>Counts the show of a loaded ad; an ad shows once.</summary>
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            ShowCount++;
            ShownAdUnitIds.Add(_adUnitId);
        }
    }
}
