// Jobs 1 and 32: boot with saved progress, the loading bar, the first start, restart.
using UnityEngine.SceneManagement;

public class BootTests : Host
{
    [Fact]
    public void SavedProgressIsShownAndTheLoadingBarOpensTheMenu()
    {
        // These values are saved before Build so that the Main scene reads them when it starts.
        PlayerPrefs.SetInt("Coin", 420);
        PlayerPrefs.SetInt("Diamond", 7);
        PlayerPrefs.SetString("Nickname", "Ana");
        PlayerPrefs.SetString("NumberFlag", "cn");
        PlayerPrefs.SetInt("LevelPlayer", 3);
        PlayerPrefs.SetFloat("ExpPlayer", 0.4f);
        PlayerPrefs.SetInt("SessionCount", 4);
        PlayerPrefs.SetInt("ChestCount2", 5);
        PlayerPrefs.SetInt("isOpenedSkins6", 1);
        PlayerPrefs.SetInt("TutorialStage", 3);
        PlayerPrefs.SetInt("AvatarNumber", 2);
        var main = MainScene.Build();
        var loading = Find<LoadingManager>();

        World.RunFrames(2);
        Assert.Equal(("Ana", "420", "7", "3"), (main.NicknameMain.text, main.CoinMain.text, main.GemsMain.text, main.LevelMain.text));
        Assert.Equal("cn", main.FlagImageMain.sprite.name);
        Assert.Equal(0.4f, main.ExpBar.fillAmount);
        Assert.Equal((5, 1, 2), (GlobalData.ChestCount[2], GlobalData.isOpenedSkins[6], GlobalData.AvatarNumber));
        // Booting raises the session count from the saved 4 to 5.
        Assert.Equal(5, PlayerPrefs.GetInt("SessionCount"));
        Assert.True(loading.LoadingWindow.activeSelf);
        // After two frames the loading bar has only just begun to fill, between 1 % and 5 %.
        Assert.InRange(loading.LoadBarImage.fillAmount, 0.01f, 0.05f);

        // At 2.1 s the black panel is closing. Half a second later the loading and logo windows
        // are hidden and the panel reopens on the main window. The internet check follows after
        // 0.3 s, then the daily reward after another 0.3 s. The tutorial stays hidden because
        // stage 3 was saved.
        World.RunSeconds(2.1f);
        Assert.Equal("Close", main.BlackPanel.CurrentState);
        World.RunSeconds(0.5f);
        Assert.False(loading.LoadingWindow.activeSelf);
        Assert.False(main.StartLogoWindow.activeSelf);
        Assert.Equal("Open", main.BlackPanel.CurrentState);
        Assert.True(main.MainWindow.activeSelf);
        World.RunSeconds(0.3f);
        Assert.True(main.CheckInternetWindow.activeSelf);
        World.RunSeconds(0.3f);
        Assert.True(main.dayManager.RewardWindow.activeSelf);
        Assert.False(Find<TutorialManager>().TutorialObj.activeSelf);
    }

    [Fact]
    public void TheVeryFirstStartWelcomesThePlayer()
    {
        // No values are saved, so this is a first start: the tutorial text appears, the daily
        // reward window does not, and the session count becomes 1.
        var main = MainScene.Build();
        World.RunSeconds(3.2f);
        var tutorial = Find<TutorialManager>();
        Assert.True(tutorial.TutorialObj.activeSelf);
        Assert.StartsWith("欢迎来到皇家之战", tutorial.TutorialText.text);
        Assert.False(main.dayManager.RewardWindow.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("SessionCount"));
    }

    [Fact]
    public void ALaterSceneLoadSkipsTheLoadingWindow()
    {
        // With isFirstGame false, the main window appears after one frame without the loading
        // window, and the session count is not raised (it stays 0).
        GlobalData.isFirstGame = false;
        var main = MainScene.Build();
        World.RunFrames(1);
        Assert.False(Find<LoadingManager>().LoadingWindow.activeSelf);
        Assert.True(main.MainWindow.activeSelf);
        Assert.False(main.StartLogoWindow.activeSelf);
        Assert.True(main.CheckInternetWindow.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("SessionCount"));
    }

    [Fact]
    public void RestartReloadsTheActiveScene()
    {
        int loads = 0;
        // Reloading the scene drops the objects the test built, so every load builds Main again;
        // loads counts how often this happens.
        SceneManager.sceneLoaded += (scene, mode) => { loads++; MainScene.Build(); };
        var first = MainScene.Build();
        World.RunFrames(1);
        Find<LoadingManager>().RestartButton();
        Assert.Equal("Close", first.BlackPanel.CurrentState);
        World.RunSeconds(0.45f);
        Assert.Equal(1, loads);
        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // shows the old Main was torn down.
        Assert.True(first == null);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find<Main>());
    }
}
