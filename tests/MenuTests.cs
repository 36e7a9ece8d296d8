// Jobs 2, 3, 6, 11, 12 and 13: profile, avatars, leaderboard, level-up reward, starting a match and
// the no-ads result, each from Main's scene as the host builds it.
using UnityEngine.SceneManagement;

public class MenuTests : Host
{
    /// <summary>
    /// Creates a stand-alone flag button whose sprite is named after the flag, which is the name
    /// SelectFlag copies.
    /// </summary>
    static Image FlagButton(string flag) => MainScene.Ui<Image>("FlagButton", null).Also(i => i.sprite = new Sprite(flag));

    [Fact]
    public void ProfileFlagNicknameAndSettings()
    {
        // TutorialStage 3 together with a saved nickname and flag describes a returning player;
        // after 3.5 s the daily reward window shows and is closed so it does not interfere.
        PlayerPrefs.SetInt("TutorialStage", 3);
        PlayerPrefs.SetString("Nickname", "Oleg");
        PlayerPrefs.SetString("NumberFlag", "cn");
        var main = MainScene.Build();
        // The settings manager is attached by hand with a Nick text and a Flag image, the two
        // fields the settings window fills.
        var setting = main.SettingWindow.AddComponent<Setting_Main_Manager>();
        setting.NickName = MainScene.Ui<Text>("Nick", main.SettingWindow.transform);
        setting.FlagImage = MainScene.Ui<Image>("Flag", main.SettingWindow.transform);
        World.RunSeconds(3.5f);
        Assert.True(main.dayManager.RewardWindow.activeSelf);
        main.dayManager.RewardWindow.SetActive(false);

        main.OpenEditorCharaters("setting_screen");
        World.RunSeconds(0.55f);
        Assert.Equal((false, true, "Oleg", "cn"), (main.MainWindow.activeSelf, main.StartMainWindow.activeSelf, main.NameInput.text, main.FlagSelected.sprite.name));
        // An empty name is rejected: the profile window stays open and the saved nickname is still
        // Oleg after 1.1 s.
        main.NameInput.text = "";
        main.StartMain();
        World.RunSeconds(1.1f);
        Assert.True(main.StartMainWindow.activeSelf);
        Assert.Equal("Oleg", PlayerPrefs.GetString("Nickname"));

        main.NameInput.text = "Olga";
        main.StartMain();
        // A valid name is saved at once to PlayerPrefs, GlobalData and the main screen, along with
        // the flag chosen earlier.
        Assert.Equal(("Olga", "cn", "cn", "Olga"), (PlayerPrefs.GetString("Nickname"), PlayerPrefs.GetString("NumberFlag"), GlobalData.nameFlag, main.NicknameMain.text));
        World.RunSeconds(0.55f);
        Assert.Equal((false, true), (main.StartMainWindow.activeSelf, main.MainWindow.activeSelf));
        // The daily reward window comes back 0.5 s after the return to the main window, not
        // together with it.
        Assert.False(main.dayManager.RewardWindow.activeSelf);
        World.RunSeconds(0.5f);
        Assert.True(main.dayManager.RewardWindow.activeSelf);

        main.OpenSetting(true);
        World.RunSeconds(0.55f);
        Assert.Equal((true, false), (main.SettingWindow.activeSelf, main.MainWindow.activeSelf));
        Assert.Equal(("Olga", "cn"), (setting.NickName.text, setting.FlagImage.sprite.name));
        main.OpenSetting(false);
        World.RunSeconds(0.55f);
        Assert.Equal((false, true), (main.SettingWindow.activeSelf, main.MainWindow.activeSelf));

        main.OpenSelectedFlagWindow(true);
        // The black panel first plays Close; 0.55 s later the flag window is up and the panel is
        // in Open.
        Assert.Equal("Close", main.BlackPanel.CurrentState);
        World.RunSeconds(0.55f);
        Assert.Equal((true, false, "Open"), (main.SelectFlagWindow.activeSelf, main.StartMainWindow.activeSelf, main.BlackPanel.CurrentState));
        // Choosing a flag updates both the profile image and the main-screen image, then returns
        // to the profile window after 0.55 s.
        main.SelectFlag(FlagButton("ru"));
        Assert.Equal(("ru", "ru"), (main.FlagSelected.sprite.name, main.FlagImageMain.sprite.name));
        World.RunSeconds(0.55f);
        Assert.Equal((false, true), (main.SelectFlagWindow.activeSelf, main.StartMainWindow.activeSelf));
        main.NameInput.text = "Bob";
        main.StartMain();
        Assert.Equal(("Bob", "ru"), (PlayerPrefs.GetString("Nickname"), PlayerPrefs.GetString("NumberFlag")));
    }

    [Fact]
    public void AvatarsAreLockedChosenOrBought()
    {
        // Level 16 and 300 coins. Avatar 3 starts grey, which marks it as locked.
        PlayerPrefs.SetInt("LevelPlayer", 16);
        PlayerPrefs.SetInt("Coin", 300);
        var main = MainScene.Build();
        World.RunFrames(1);
        Assert.Equal(Color.gray, main.AvatarGridImage[3].transform.GetChild(0).GetComponent<Image>().color);

        // Selecting avatar 4 leaves the avatar at avatar0; it also stays unopened later with 50
        // coins.
        main.SelectAvatar(4);
        Assert.Equal("avatar0", main.AvatarsImage[0].sprite.name);
        // Avatar 1 is chosen at no cost; the choice is saved, and only the second grid entry is
        // highlighted.
        main.SelectAvatar(1);
        Assert.Equal(("avatar1", 1), (main.AvatarsImage[1].sprite.name, PlayerPrefs.GetInt("avatarSelectedNumber")));
        Assert.Equal(new[] { false, true }, main.AvatarGridImage.Take(2).Select(i => i.enabled));
        // Avatar 3 costs 250: 300 - 250 = 50 in GlobalData and PlayerPrefs; it is marked opened,
        // its lock overlay hides and it turns white.
        main.SelectAvatar(3);
        Assert.Equal(("avatar3", 50, 50, 1), (main.AvatarsImage[0].sprite.name, GlobalData.Coin, PlayerPrefs.GetInt("Coin"), PlayerPrefs.GetInt("isOpenedAvatars3")));
        Assert.False(main.AvatarGridImage[3].transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal(Color.white, main.AvatarGridImage[3].transform.GetChild(0).GetComponent<Image>().color);

        main.SelectAvatar(1);
        main.SelectAvatar(4);
        Assert.Equal(("avatar1", 50, 0), (main.AvatarsImage[0].sprite.name, GlobalData.Coin, GlobalData.isOpenedAvatars[4]));
    }

    [Fact]
    public void TheLeaderboardRanksThePlayer()
    {
        PlayerPrefs.SetInt("LeadboardKills", 20);
        PlayerPrefs.SetString("Nickname", "Ana");
        var main = MainScene.Build();
        var board = main.LeaderboardWindow.AddComponent<Leaderboard_manager>();
        // The player row needs six children alternating Image and Text, because the board reads
        // rank at 1, name at 3, flag at 4 and kills at 5.
        board.Player = MainScene.Obj("PlayerRow", main.LeaderboardWindow.transform);
        foreach (var child in new[] { "Image", "Text", "Image", "Text", "Image", "Text" })
            if (child == "Text") MainScene.Ui<Text>(child, board.Player.transform); else MainScene.Ui<Image>(child, board.Player.transform);
        var content = MainScene.Obj("Content", main.LeaderboardWindow.transform).transform;
        // Each bot row has Back, Avatar, Name, Flag and Kills, so name sits at index 2 and kills
        // at index 4.
        board.AllOtherPlayers = new[] { 10, 50, 30 }.Select(kills =>
        {
            var row = MainScene.Obj("Row" + kills, content);
            MainScene.Obj("Back", row.transform);
            MainScene.Ui<Image>("Avatar", row.transform);
            MainScene.Ui<Text>("Name", row.transform).text = "Bot" + kills;
            MainScene.Ui<Image>("Flag", row.transform);
            MainScene.Ui<Text>("Kills", row.transform).text = kills.ToString();
            return row;
        }).ToList();
        World.RunFrames(1);

        main.OpenLeaderboard(true);
        World.RunSeconds(0.55f);
        Assert.True(main.LeaderboardWindow.activeSelf);
        // Opening the board reorders the rows by kills, highest first: 50, 30, 10.
        Assert.Equal(new[] { "Row50", "Row30", "Row10" }, Enumerable.Range(0, 3).Select(i => content.GetChild(i).name));
        // With 20 kills Ana ranks 3rd behind 50 and 30; her flag reads us because no flag was
        // saved.
        Assert.Equal(("3", "Ana", "us", "20"), (board.Player.transform.GetChild(1).GetComponent<Text>().text,
            board.Player.transform.GetChild(3).GetComponent<Text>().text, board.Player.transform.GetChild(4).GetComponent<Image>().sprite.name,
            board.Player.transform.GetChild(5).GetComponent<Text>().text));
        // The third row keeps its name Row10 but now shows Ana's name and kills, while Row30 still
        // shows Bot30.
        var taken = content.GetChild(2);
        Assert.Equal(("Ana", "20"), (taken.GetChild(2).GetComponent<Text>().text, taken.GetChild(4).GetComponent<Text>().text));
        Assert.Equal("Bot30", content.GetChild(1).GetChild(2).GetComponent<Text>().text);
        main.OpenLeaderboard(false);
        World.RunSeconds(0.55f);
        Assert.Equal((false, true), (main.LeaderboardWindow.activeSelf, main.MainWindow.activeSelf));
    }

    [Fact]
    public void TheLevelUpRewardPaysOnce()
    {
        // A pending level-up at level 4 opens the reward window on the first frame, with 4 as its
        // shown level.
        PlayerPrefs.SetInt("isReadyShowLevelUp", 1);
        PlayerPrefs.SetInt("LevelPlayer", 4);
        MainScene.Build();
        World.RunFrames(1);
        var levelUp = Find<StartMainWindow>();
        Assert.True(levelUp.LevelRewardWindow.activeSelf);
        Assert.Equal("4", levelUp.LevelRewardWindow.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text);

        // Claiming adds 150 to the starting 100, giving 250, clears the pending flag in both
        // stores and plays the coin particles once.
        levelUp.GetRewardWindow();
        Assert.Equal((250, 250, 0, 0), (GlobalData.Coin, PlayerPrefs.GetInt("Coin"), GlobalData.isReadyShowLevelUp, PlayerPrefs.GetInt("isReadyShowLevelUp")));
        Assert.Equal(1, levelUp.ParticleCoin.PlayCount);
        World.RunSeconds(0.55f);
        // The window enters its Close state by 0.55 s and is gone 0.3 s after that.
        Assert.Equal("Close", levelUp.LevelRewardWindow.GetComponent<Animator>().CurrentState);
        World.RunSeconds(0.3f);
        Assert.False(levelUp.LevelRewardWindow.activeSelf);
    }

    [Theory]
    [InlineData(0, "Tutorial")]
    [InlineData(3, "Game")]
    public void StartLoadingLeadsToTheMatch(int stage, string scene)
    {
        // Stage 0 still routes the player to the Tutorial scene; stage 3 goes to Game.
        PlayerPrefs.SetInt("TutorialStage", stage);
        var main = MainScene.Build();
        World.RunSeconds(3.5f);
        main.StartLoading();
        Assert.Equal("Close", main.MainAnim.CurrentState);
        World.RunSeconds(0.55f);
        Assert.True(main.LoadingAnim.gameObject.activeSelf);
        World.RunSeconds(1);
        // About halfway through, 1.55 s after the click, the bar is near half full; the next scene
        // is active by 3.05 s.
        Assert.InRange(main.LoadingBar.fillAmount, 0.45f, 0.55f);
        World.RunSeconds(1.5f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // Unity's == reports a destroyed object as null, so this shows the Main scene was torn
        // down.
        Assert.True(main == null);
    }

    [Fact]
    public void AReplayStartsLoadingAtOnce()
    {
        PlayerPrefs.SetInt("TutorialStage", 3);
        // When it is not the first game and isLoading is set, Main starts loading on its first
        // frame and clears the flag, with no click needed.
        GlobalData.isFirstGame = false;
        GlobalData.isLoading = true;
        var main = MainScene.Build();
        World.RunFrames(1);
        Assert.True(main.LoadingAnim.gameObject.activeSelf);
        Assert.False(GlobalData.isLoading);
        World.RunSeconds(2.6f);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NoAdsButtonsShowOnlyWhileUnpaid()
    {
        var main = MainScene.Build();
        World.RunFrames(1);
        Assert.All(main.NoADSButtons, b => Assert.True(b.activeSelf));
        main.NoADSPurchase();
        Assert.All(main.NoADSButtons, b => Assert.False(b.activeSelf));
        // The purchase hides all the no-ads buttons and stores 1 in both PlayerPrefs and
        // GlobalData.
        int paid = PlayerPrefs.GetInt("NoADSPurchaser");
        Assert.Equal((1, 1), (paid, GlobalData.NoADSPurchaser));

        // Restart wipes everything, and only the saved purchase is put back, as a relaunch would
        // find it.
        Restart();
        PlayerPrefs.SetInt("NoADSPurchaser", paid);
        main = MainScene.Build();
        World.RunFrames(1);
        Assert.All(main.NoADSButtons, b => Assert.False(b.activeSelf));
        var match = GameScene.Build();
        World.RunFrames(1);
        var admob = Find<Admob_Runner>();
        // With the purchase stored, the Game scene hides the ad image, and GameOver shows its
        // window without ever showing the interstitial.
        Assert.False(admob.ImageADS.gameObject.activeSelf);
        match.Game.GameOver();
        World.RunSeconds(0.55f);
        Assert.True(match.Game.GameOverWindow.activeSelf);
        Assert.Equal(0, AdsTests.Private<GoogleMobileAds.Api.InterstitialAd>(admob, "interstitial").ShowCount);
    }
}

static class Fluent
{
    /// <summary>
    /// Runs act on value and returns the same value, so a setup step can sit inside an expression.
    /// </summary>
    public static T Also<T>(this T value, Action<T> act)
    {
        act(value);
        return value;
    }
}
