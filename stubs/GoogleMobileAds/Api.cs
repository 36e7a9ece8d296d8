// Stand-in for the Google Mobile Ads SDK (namespace GoogleMobileAds.Api), with only the members the
// game's Admob_Runner calls, plus CustomNativeTemplateAd, which AdEventArgs.cs names. An ad loads at
// once when asked; a banner keeps whether it is shown; a rewarded video shown is watched to the end.
// Not the SDK.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }

        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class CustomNativeTemplateAd { }

    public class BannerView
    {
        public readonly string AdUnitId;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { AdUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnAdLoaded;

        /// <summary>Stand-in-only reading: whether the banner is on the screen.</summary>
        public bool IsShown { get; private set; }

        public void LoadAd(AdRequest request)
        {
            IsShown = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show() => IsShown = true;
        public void Hide() => IsShown = false;
    }

    public class InterstitialAd
    {
        public readonly string AdUnitId;
        bool loaded;

        /// <summary>Stand-in-only reading: how often it was shown.</summary>
        public int ShowCount { get; private set; }

        public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }

        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (loaded) ShowCount++;
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        /// <summary>Stand-in-only reading: the ad unit last loaded.</summary>
        public string AdUnitId { get; private set; }
        bool loaded;

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdUnitId = adUnitId;
            loaded = true;
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
