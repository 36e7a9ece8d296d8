// The host's part for scene Main: the objects and fields that the scene would hold for Main,
// LoadingManager, DayliReward, TutorialManager, StartMainWindow and Android_Unity_Ads, made on the
// engine stand-in (stubs/UnityEngine). The windows that other scripts drive are left empty here.
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    public static readonly string[] Flags = { "us", "cn", "ru", "de" };

    /// <summary>
    /// Parenting with worldPositionStays false keeps the new object's local position, rotation and
    /// scale under the parent; a null parent leaves it a root object.
    /// </summary>
    public static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
        => Obj(name, parent, active).AddComponent<T>();

    /// <summary>Gives an object the number of empty children that a window laid out by index reads.</summary>
    public static GameObject Kids(GameObject go, int children)
    {
        // Each child is named after the parent plus its index, so Day0 given five children gets
        // Day00 to Day04 at indexes 0 to 4; a count of zero or less adds none.
        for (int i = 0; i < children; i++) Obj(go.name + i, go.transform);
        return go;
    }

    /// <summary>Makes scene Main inactive, sets the fields, then wakes it as a scene load does.</summary>
    public static Main Build()
    {
        // The canvas stays inactive while the scripts are added and filled, which holds back their
        // Awake until every field below is set.
        var canvas = Obj("Canvas", null, false).transform;
        var main = canvas.gameObject.AddComponent<Main>();
        // The logo is the only one of Main's windows created visible; the rest start hidden.
        main.StartLogoWindow = Obj("StartLogo", canvas);
        main.CheckInternetWindow = Obj("CheckInternet", canvas, false);
        main.StartMainWindow = Obj("StartMainWindow", canvas, false);
        main.MainWindow = Obj("MainWindow", canvas, false);
        main.SettingWindow = Obj("SettingWindow", canvas, false);
        main.SelectFlagWindow = Obj("SelectFlagWindow", canvas, false);
        main.SelectAvatarWindow = Obj("SelectAvatarWindow", canvas, false);
        main.ShopWindow = Obj("ShopWindow", canvas, false);
        main.LeaderboardWindow = Obj("LeaderboardWindow", canvas, false);
        main.MissionWindow = Obj("MissionWindow", canvas, false);
        main.RewardWindow = Obj("RewardWindow", canvas, false);

        var profile = main.StartMainWindow.transform;
        main.NameInput = Ui<InputField>("NameInput", profile);
        main.FlagSelected = Ui<Image>("FlagSelected", profile);
        // One sprite per Flags entry in the same order, so sprite i is named Flags[i].
        main.AllFalgSprite = Flags.Select(f => new Sprite(f)).ToList();

        var menu = main.MainWindow.transform;
        main.FlagImageMain = Ui<Image>("Flag", menu);
        main.NicknameMain = Ui<Text>("Nickname", menu);
        main.CoinMain = Ui<Text>("Coin", menu);
        main.GemsMain = Ui<Text>("Gems", menu);
        main.LevelMain = Ui<Text>("Level", menu);
        main.ExpBar = Ui<Image>("ExpBar", menu);
        main.MainAnim = main.MainWindow.AddComponent<Animator>();
        main.NoADSButtons = new[] { Obj("NoADS", menu, false), Obj("NoADS shop", main.ShopWindow.transform, false) };
        main.CoinSelectAvatars = Ui<Text>("Coin", main.SelectAvatarWindow.transform);

        // Seven sprites, avatar0 to avatar6; the grid below also has seven cells, so cell i pairs
        // with sprite i by index.
        main.AllAvatars = Enumerable.Range(0, 7).Select(i => new Sprite("avatar" + i)).ToArray();
        main.AvatarsImage = new[] { Ui<Image>("Avatar", menu), Ui<Image>("Avatar", profile) };
        main.AvatarGridImage = Enumerable.Range(0, 7).Select(i =>
        {
            // Child 0 of each cell is its Avatar image and child 1 its Lock object, by creation
            // order.
            var cell = Ui<Image>("Grid" + i, main.SelectAvatarWindow.transform);
            Ui<Image>("Avatar", cell.transform);
            Obj("Lock", cell.transform);
            return cell;
        }).ToArray();

        main.LoadingAnim = Ui<Animator>("Loading", canvas, false);
        main.LoadingBar = Ui<Image>("LoadingBar", main.LoadingAnim.transform);
        main.LoadingBar.fillAmount = 0;
        // This one Animator is also handed to LoadingManager, so both scripts drive the same
        // panel.
        main.BlackPanel = Ui<Animator>("BlackPanel", canvas);

        // The scripts other than the ads one all sit on the canvas object, so they wake together
        // when it is activated.
        var loading = canvas.gameObject.AddComponent<LoadingManager>();
        loading.StartLogo = main.StartLogoWindow;
        loading.LoadingWindow = Obj("LoadingWindow", canvas);
        loading.LoadBarImage = Ui<Image>("LoadBar", loading.LoadingWindow.transform);
        loading.LoadBarImage.fillAmount = 0;
        loading.NoNetwork = Obj("NoNetwork", canvas, false);
        loading.BlackPanel = main.BlackPanel;

        // DayliReward is kept both in main.dayManager and as days, one component under two names.
        var days = main.dayManager = canvas.gameObject.AddComponent<DayliReward>();
        days.MainWindow = main.MainWindow;
        days.RewardWindow = Obj("DayRewardWindow", canvas, false);
        days.RewardWindow.AddComponent<Animator>();
        var calendar = Obj("Days", days.RewardWindow.transform).transform;
        for (int i = 0; i < 7; i++) Kids(Ui<Image>("Day" + i, calendar).gameObject, 5);
        days.ButtonEffect = Obj("ButtonEffect", menu);
        days.obj = Obj("VideoWait", canvas, false);
        days.Particles = new[] { Ui<ParticleSystem>("Particle0", canvas), Ui<ParticleSystem>("Particle1", canvas) };
        days.RewardedVideoWindow = Ui<Animator>("RewardedVideoWindow", canvas, false).gameObject;
        days.RewardedWindow = Ui<Animator>("RewardedWindow", canvas, false).gameObject;
        days.RewardAnim = Ui<Animator>("FreeChest", menu);
        days.TimeText = Ui<Text>("Time", days.RewardAnim.transform);

        var tutorial = canvas.gameObject.AddComponent<TutorialManager>();
        // The hidden tutorial gets children Tutorial0 to Tutorial2, and its message Text goes on
        // the first.
        tutorial.TutorialObj = Kids(Obj("Tutorial", canvas, false), 3);
        tutorial.TutorialText = tutorial.TutorialObj.transform.GetChild(0).gameObject.AddComponent<Text>();
        tutorial.OtherObj = Enumerable.Range(0, 3).Select(i => Obj("Hint" + i, menu, false)).ToArray();

        var levelUp = canvas.gameObject.AddComponent<StartMainWindow>();
        levelUp.LevelRewardWindow = Ui<Animator>("LevelRewardWindow", menu, false).gameObject;
        // Builds LevelRewardWindow, then Frame, then Content; Content gets two empty children
        // before the Level text, which makes Level its child at index 2.
        Ui<Text>("Level", Kids(Obj("Content", Obj("Frame", levelUp.LevelRewardWindow.transform).transform), 2).transform);
        levelUp.ParticleCoin = Ui<ParticleSystem>("ParticleCoin", canvas);

        // The ads object is an active root of its own, outside the canvas, so its waking does not
        // wait for the canvas.
        Obj("Ads", null).AddComponent<Android_Unity_Ads>();
        canvas.gameObject.SetActive(true);
        return main;
    }
}
