/*
 * Wires the Google Mobile Ads plugin into the game. Start picks the ad unit IDs, initializes the
 * SDK, and then loads a bottom banner, an interstitial and a rewarded video. Other scripts call
 * the public Show and BannerManager methods. When a rewarded video completes, its callback only
 * sets a flag. The next Update consumes that flag and passes the reward to the chest place or to
 * the GameManager, depending on the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class Admob_Runner : MonoBehaviour
{
    public bool isTesting;
    [Space(10)]
    public string AppId;
    public string _bannerId;
    public string _interstitialId;
    public string _videoId;
    [HideInInspector]
    public RectTransform ImageADS;
    [HideInInspector]
    public RectTransform MainCanvas;

    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd videoView;

    private GameObject targetCard;
    private DayliReward dayRewardManager;
    private bool isRewardActive;

    void Start()
    {
        // When isTesting is set, the inspector IDs for all three formats are overwritten with
        // fixed IDs before anything is requested, so these steps must stay ahead of Init.
        if (isTesting == true)
        {
            _bannerId = "ca-app-pub-3940256099942544/6300978111";
            _interstitialId = "ca-app-pub-3940256099942544/1033173712";
            _videoId = "ca-app-pub-3940256099942544/5224354917";
        }

        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(AppId);
        Init();

        // This runs after Init because it may call Hide on the banner that RequestBanner creates.
        SizeBannerManager();
    }

    void Update()
    {
        // The reward callback only raises this flag, so the scene lookups and component calls run
        // here inside the frame loop rather than inside the ad callback. The flag is cleared after
        // one handling, so each reward is processed once.
        if (isRewardActive)
        {
            RewardedVideoManager();
            isRewardActive = false;
        }
    }

    #region ----------------INIT

    void Init()
    {
        dayRewardManager = FindObjectOfType<DayliReward>();
        RequestBanner();
        RequestInterstitial();

        // The rewarded-video object is a shared instance. Its handlers are attached once here, and
        // a new request is made after every close.
        videoView = RewardBasedVideoAd.Instance;
        videoView.OnAdRewarded += VideoHandelReward;
        videoView.OnAdClosed += VideoAdClosed;
        LoadRewardedVideoAd();
    }
    #endregion

    #region ------------------BANNER

    private void RequestBanner()
    {
        bannerView = new BannerView(_bannerId, AdSize.Banner, AdPosition.Bottom);
        bannerView.OnAdLoaded += BannerLoaded;
        bannerView.LoadAd(new AdRequest.Builder().Build());
    }

    void BannerLoaded(object sender, System.EventArgs args)
    {
    }
    #endregion

    #region ------------------INTERSTITIAL

    private void RequestInterstitial()
    {
        interstitial = new InterstitialAd(_interstitialId);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }
    #endregion

    #region ------------------REWARDED VIDEO

    void LoadRewardedVideoAd()
    {
        videoView.LoadAd(new AdRequest.Builder().Build(), _videoId);
    }

    public void VideoHandelReward(object sender, Reward args)
    {
        isRewardActive = true;
        print("-------------------VIDEO REWARD----------------------");
    }

    public void VideoAdClosed(object sender, System.EventArgs args)
    {
        // Reloading on close lets the next ShowRewardedVideo find a loaded ad. Without it,
        // IsLoaded would stay false after the first view.
        LoadRewardedVideoAd();
        print("-------------------VIDEO CLOSED----------------------");
    }

    #endregion

    #region -------------MANAGER ADS

    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
            interstitial.Show();
    }

    /// <summary>
    /// Nothing happens when no video is loaded. A card whose name is the literal text "null" clears
    /// the target, so a reward in the Main scene then opens no card.
    /// </summary>
    public void ShowRewardedVideo(GameObject card)
    {
        if (videoView.IsLoaded())
        {
            videoView.Show();

            if (card.name != "null")
            {
                targetCard = card;
            }
            else
            {
                targetCard = null;
            }
        }
    }

    public void BannerManager(bool active)
    {
        if (active)
            bannerView.Show();
        else
            bannerView.Hide();
    }

    void RewardedVideoManager()
    {
        // The scene name decides who receives the reward. In Main it goes to the
        // PlaceOfChestManager two levels above the stored card; in any other scene it goes to the
        // first GameManager found.
        string sceneName = SceneManager.GetActiveScene().name;

        if (sceneName == "Main")
        {
            if (targetCard != null)
                targetCard.transform.parent.parent.GetComponent<PlaceOfChestManager>().OpenVideoCard();
        }
        else
        {
            FindObjectOfType<GameManager>().isRewardedVideoADS();
        }
    }

    public void OffADSPurchase()
    {
    }

    /// <summary>
    /// In the Game scene the banner is left as it is, and ImageADS is hidden once NoADSPurchaser is
    /// nonzero. In every other scene the banner is hidden.
    /// </summary>
    void SizeBannerManager()
    {
        if (SceneManager.GetActiveScene().name == "Game")
        {
            if (GlobalData.NoADSPurchaser == 0)
            {
            }
            else
            {
                ImageADS.gameObject.SetActive(false);
            }
        }
        else
        {
            bannerView.Hide();
        }
    }

    #endregion
}
