// Job 15: the Android ad bridge and Admob_Runner, with the ids each screen sets and the rewards
// each video names.
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

public class AdsTests : Host
{
    /// <summary>
    /// Reads a non-public instance field by name through reflection and casts it to T; a misspelled
    /// name makes GetField return null, so the GetValue call then throws a NullReferenceException.
    /// </summary>
    internal static T Private<T>(object owner, string field) => (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

    /// <summary>
    /// Counts the logged lines that equal the fixed prefix followed by the id. For example,
    /// Shown(1002) counts only the lines ending in exactly "1002", so each screen's ad request is
    /// counted separately.
    /// </summary>
    static int Shown(int id) => Debug.Logged.Count(l => l == "ChaPingId..........." + id);

    [Fact]
    public void TheAndroidBridgeShowsEachScreensAdAndPaysItsVideo()
    {
        var main = MainScene.Build();
        var (place, chests, _, admob) = Windows.Rewards(main);
        // The test expects the main window to have logged id 1002 once after the first frame; each
        // added Set1002 component logs it again.
        World.RunFrames(1);
        Assert.Equal(1, Shown(1002));
        MainScene.Obj("Set1002", main.MainWindow.transform).AddComponent<Set1002>();
        Assert.Equal(2, Shown(1002));
        main.OpenMission(true);
        main.OpenRewardChest(true);
        Assert.Equal(2, Shown(1001));
        MainScene.Obj("GameManager", null, false).AddComponent<GameManager>().OpenSetting();
        Assert.Equal(1, Shown(1000));
        // Each logged screen id is matched by one showChap(0) bridge call: 2 for 1002, 2 for 1001
        // and 1 for 1000 make 5.
        Assert.Equal(5, AndroidJavaObject.Calls.Count(c => c == "showChap(0)"));

        World.RunSeconds(0.55f);
        chests.SelectedChest(0);
        World.RunSeconds(0.3f);
        // ShiPin_Id picks what the next ShiPinShow pays. Id 0 is expected to open card 3 with
        // count 1, and id 1 to add one chest of kind 0 and to close the rewarded-video window
        // within 0.55 s.
        Android_Unity_Ads.ShiPin_Id = 0;
        Android_Unity_Ads.m_Android_Unity_Ads.ShiPinShow();
        Assert.Equal((1, "Open"), (place.OpenedCard[3], place.Cards[3].GetComponent<Animator>().CurrentState));
        main.dayManager.RewardedVideoWindow.SetActive(true);
        Android_Unity_Ads.ShiPin_Id = 1;
        Android_Unity_Ads.m_Android_Unity_Ads.ShiPinShow();
        Assert.Equal(1, PlayerPrefs.GetInt("ChestCount0"));
        World.RunSeconds(0.55f);
        Assert.False(main.dayManager.RewardedVideoWindow.activeSelf);
        // Each of the two ShiPinShow calls above is expected to make one fullVideofall(0) call.
        Assert.Equal(2, AndroidJavaObject.Calls.Count(c => c == "fullVideofall(0)"));

        Android_Unity_Ads.HengFuShow(1);
        Assert.Equal("showBanner(0)", AndroidJavaObject.Calls.Last());
        var first = Find<Android_Unity_Ads>();
        // The bridge is a single instance: a second component is gone after one frame, and the
        // static field still holds the first.
        var second = MainScene.Obj("Ads", null).AddComponent<Android_Unity_Ads>();
        World.RunFrames(1);
        Assert.True(second == null);
        Assert.Same(first, Android_Unity_Ads.m_Android_Unity_Ads);
    }

    [Fact]
    public void AdmobRunsItsBannerInterstitialAndVideoInMenuAndMatch()
    {
        var main = MainScene.Build();
        var (_, _, _, admob) = Windows.Rewards(main);
        World.RunFrames(1);
        Assert.Equal(("ca-app-pub-3940256099942544/6300978111", "ca-app-pub-3940256099942544/1033173712", "ca-app-pub-3940256099942544/5224354917"),
            (admob._bannerId, admob._interstitialId, admob._videoId));
        // The banner is read from a private field. It is expected to be created with the banner id
        // and hidden until BannerManager(true) shows it.
        var banner = Private<BannerView>(admob, "bannerView");
        Assert.Equal((admob._bannerId, false), (banner.AdUnitId, banner.IsShown));
        Assert.Equal(admob._videoId, RewardBasedVideoAd.Instance.AdUnitId);
        admob.BannerManager(true);
        Assert.True(banner.IsShown);

        SceneManager.LoadScene("Game");
        World.RunFrames(1);
        // After the Game scene loads, a new runner is added, so admob now refers to this new
        // runner rather than the menu one.
        admob = MainScene.Obj("Admob", null).AddComponent<Admob_Runner>();
        var game = MainScene.Obj("GameManager", null, false).AddComponent<GameManager>();
        // The GameManager object starts inactive and its component is disabled, so the UI fields
        // below are assigned before the object is activated.
        game.enabled = false;
        var ui = game.transform;
        (game.InputPlayer, game.AllButtonsUi, game.GameOverWindow) = (MainScene.Obj("Input", ui), MainScene.Obj("Buttons", ui), MainScene.Obj("GameOver", ui, false));
        (game.Title, game.NumberTop, game.CountKillsGameOver, game.RewardCoin) =
            (MainScene.Ui<Text>("Title", ui), MainScene.Ui<Text>("Top", ui), MainScene.Ui<Text>("Kills", ui), MainScene.Ui<Text>("Reward", ui));
        game.VideoRewardedButton = MainScene.Obj("VideoReward", ui);
        game.GeneralCountPlayers = 5;
        game.AllLevels = new List<GameObject>();
        game.gameObject.SetActive(true);
        World.RunFrames(1);

        game.GameOver();
        World.RunSeconds(0.55f);
        var interstitial = Private<InterstitialAd>(admob, "interstitial");
        Assert.Equal((1, false), (interstitial.ShowCount, Private<BannerView>(admob, "bannerView").IsShown));
        // The test reads the amount paid from the shown text. The expected total of 100 plus that
        // amount relies on a starting balance of 100.
        int paid = int.Parse(game.RewardCoin.text);
        Assert.Equal(100 + paid, GlobalData.Coin);

        game.Buttons("Reward");
        World.RunFrames(1);
        // The reward button is expected to pay twice the base amount again. For example, with paid
        // = 20 the saved coins become 160, the text shows 40, and the button is hidden.
        Assert.Equal((100 + 3 * paid, (2 * paid).ToString(), false), (PlayerPrefs.GetInt("Coin"), game.RewardCoin.text, game.VideoRewardedButton.activeSelf));
        // A second call must not pay again: the balance stays at 100 + 3·paid.
        game.isRewardedVideoADS();
        Assert.Equal(100 + 3 * paid, GlobalData.Coin);
    }
}
