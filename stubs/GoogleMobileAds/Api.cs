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

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class CustomNativeTemplateAd { }

    public class BannerView
    {
        public bool IsShown { get; private set; } = true;

        public void Hide() => IsShown = false;
    }

    public class InterstitialAd { }

    public class RewardBasedVideoAd
    {
        bool loaded;

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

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
