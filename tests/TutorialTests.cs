// Jobs 14 and 31: the main-menu tutorial and the tutorial level, walked by the player's own taps,
// moves, pick-ups and kills.
public class TutorialTests : Host
{
    /// <summary>
    /// The tutorial under test. Each test sets it before using Shown or Close.
    /// </summary>
    TutorialManager t;

    /// <summary>
    /// Gives the tutorial text while the panel is active, otherwise "". As a result, StartsWith("")
    /// passes for any state.
    /// </summary>
    string Shown => t.TutorialObj.activeSelf ? t.TutorialText.text : "";

    /// <summary>
    /// Closing must always bring time back to normal speed. After the wait, the next panel must
    /// begin with next. An empty next only checks the time scale.
    /// </summary>
    void Close(string next, float wait = 0.3f)
    {
        t.CloseTutorial();
        Assert.Equal(1f, Time.timeScale);
        World.RunSeconds(wait);
        Assert.StartsWith(next, Shown);
    }

    [Fact]
    public void TheFirstStartPointsAtPlay()
    {
        MainScene.Build();
        t = Find<TutorialManager>();
        World.RunSeconds(3.2f);
        Assert.StartsWith("欢迎来到皇家之战", Shown);
        Close("");
        Assert.True(t.OtherObj[0].activeSelf);
    }

    [Fact]
    public void TheMainMenuTutorialWalksToTheEnd()
    {
        // Step 1 resumes at the second-level message. Unlike the game level, the main menu does
        // not pause time here.
        PlayerPrefs.SetInt("Tutorial_step", 1);
        var main = MainScene.Build();
        t = Find<TutorialManager>();
        World.RunSeconds(3.2f);
        Assert.StartsWith("你已经到了第二级", Shown);
        Assert.False(t.TutorialObj.transform.GetChild(2).gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Close("提升你的地位");
        Close("转到“奖励”菜单");
        Close("");
        Assert.True(t.OtherObj[0].activeSelf);

        // Opening and then closing the chest window moves on to the mission prompt and hides the
        // pointer in OtherObj[0]. Closing that prompt gives step 4 and shows the pointer again.
        main.OpenRewardChest(true);
        World.RunSeconds(0.6f);
        main.OpenRewardChest(false);
        World.RunSeconds(1.1f);
        Assert.StartsWith("现在打开“任务”窗口", Shown);
        Assert.False(t.OtherObj[0].activeSelf);
        Close("");
        Assert.Equal((4, true), (t.step, t.OtherObj[0].activeSelf));

        main.OpenMission(true);
        World.RunSeconds(0.6f);
        main.OpenMission(false);
        World.RunSeconds(1.1f);
        Assert.StartsWith("顺便说一下", Shown);
        Close("每天都来找我们");
        Close("");
        // After the two messages the daily calendar is open, and claiming from it leads on to the
        // naming prompt.
        Assert.True(main.dayManager.RewardWindow.activeSelf);
        main.dayManager.GetReward();
        World.RunSeconds(0.6f);
        Assert.StartsWith("该自我介绍了", Shown);
        Close("", 0.6f);
        Assert.True(main.StartMainWindow.activeSelf);

        main.NameInput.text = "Mia";
        // Entering a name finishes the tutorial with stage 3 in both memory and prefs.
        main.StartMain();
        World.RunSeconds(1.1f);
        Assert.StartsWith("很好！", Shown);
        Close("");
        Assert.Equal((3, 3), (GlobalData.TutorialStage, PlayerPrefs.GetInt("TutorialStage")));
    }

    [Fact]
    public void TheTutorialLevelTeachesEachStepToTheEnd()
    {
        GlobalData.LevelPlayer = 1;
        Random.InitState(1);
        var s = GameScene.Build(0, "B2");
        var (g, p) = (s.Game, s.Player);
        t = s.Tutorial;
        var level = g.AllLevels.ToDictionary(l => l.name, l => l.transform);
        // Deactivates the template before copying it, so the copy starts inactive. The template is
        // then reactivated, and the copy is placed at x under the named level with 10 health.
        GameObject Bot(string where, float x)
        {
            g.BotObj.SetActive(false);
            var bot = Object.Instantiate(g.BotObj, level[where]);
            g.BotObj.SetActive(true);
            bot.transform.localPosition = new Vector3(x, 0);
            bot.transform.GetChild(0).GetComponent<EnemyController>().Health = 10;
            return bot;
        }
        // Fills the OtherObj slots that the level tutorial turns on and off, with marks, bots and
        // hints placed where the steps below expect them.
        t.OtherObj[0] = GameScene.At(MainScene.Obj("HouseMark", level["B2"]), 1);
        t.OtherObj[2] = Bot("B1", 7.2f);
        t.OtherObj[5] = MainScene.Obj("HealHint", MainScene.Obj("HealPanel", null, false).transform);
        t.OtherObj[7] = s.Path.ContainerBox[8];
        t.OtherObj[8] = Bot("C1", -17.8f);
        t.OtherObj[9] = GameScene.At(MainScene.Obj("ShotgunMark", level["C1"]), -15);
        var house = g.AllHouses[0].transform;
        // Instantiate appends "(Clone)" to names, so the house entries are renamed so that the
        // picked weapon reads "Bat".
        house.GetChild(0).name = "B2";
        foreach (var item in new[] { "Bat", "Kit" })
            Object.Instantiate(s.Prefabs[item], house).transform.localPosition = new Vector3(-1, -1.3f);
        house.GetChild(2).name = "Bat";
        house.GetChild(3).name = "Kit";
        void MoveTo(float x) => p.transform.position = new Vector3(x, 0);

        World.RunSeconds(1.1f);
        Assert.StartsWith("恭喜你成功着陆", Shown);
        // The landing message pauses time completely.
        Assert.Equal(0f, Time.timeScale);
        Close("你需要尽快找到武器");
        Close("附近有一所房子");
        Assert.True(t.OtherObj[1].activeSelf && s.Map.ImageTarget.gameObject.activeSelf);
        Close("");
        // Walking to -2 gives step 3 and shows the house hint again.
        MoveTo(-2);
        World.RunSeconds(0.4f);
        Assert.Equal(3, t.step);
        Assert.StartsWith("附近有一所房子", Shown);
        t.CloseTutorial();

        MoveTo(-8);
        World.RunFrames(5);
        // Before the house visit there is no travel button at -8. At x 4 the house button shows.
        Assert.False(g.TravelButton.activeSelf);
        MoveTo(4);
        World.RunFrames(5);
        Assert.True(g.TravelButtonHouse.activeSelf);
        g.TravelHouseButtonDown();
        World.RunSeconds(0.7f);
        // Entering the house picks up the bat and one kit.
        Assert.Equal(("house", "Bat", 1), (g.currentNameLevel, p.CurrentWeapon.name, p.KitCount));
        Assert.StartsWith("一种优秀的近战武器", Shown);
        Assert.True(t.OtherObj[4].activeSelf && !s.Map.ImageTarget.gameObject.activeSelf);
        t.CloseTutorial();
        MoveTo(3.5f);
        World.RunSeconds(0.6f);
        MoveTo(-8);
        World.RunFrames(5);
        Assert.True(g.TravelButton.activeSelf);
        g.TravelButtonDown();
        World.RunSeconds(1.2f);
        Assert.Equal(("B1", 4), (g.currentNameLevel, t.step));
        Assert.StartsWith("在他杀你之前杀了他", Shown);
        var first = t.OtherObj[2].GetComponentInChildren();
        Assert.Equal("Pistol", first.CurrentWeapon.name);
        MoveTo(first.transform.position.x + 0.8f);
        t.CloseTutorial();
        // Standing 0.8 from the bot and shooting kills it, because of its 10 health. It drops a
        // pistol with 35 rounds as the last weapon.
        p.gameObject.SendMessage("ShootEffect");
        World.RunFrames(3);
        var pistol = g.AllWeapons.Last();
        Assert.Equal(("Pistol", 35), (pistol.name, pistol.GetComponent<WeaponManager>().AmmoCount));
        World.RunSeconds(3.5f);
        // After 3.5 s the pistol lies at rest at y -1.35.
        Assert.Equal((-1.35f, 0f), ((float)Math.Round(pistol.transform.position.y, 2), pistol.GetComponent<Rigidbody2D>().velocity.magnitude));
        MoveTo(pistol.transform.position.x);
        World.RunSeconds(0.3f);
        // Walking over it fills weapon slot 1 and gives step 5.
        Assert.Equal((p.WeaponsCase[1], 5), (p.WeaponsEqipid[1], t.step));
        Assert.StartsWith("现在你有了真正的武器", Shown);
        t.CloseTutorial();
        // Health is 90 here. Healing hides the button's child 0 at once, and after 6 s health is
        // 100, the kit is used up and the step is 6.
        Assert.Equal((90f, true), (p.Health, t.OtherObj[5].activeInHierarchy));
        p.HealthButton();
        Assert.False(p.ButtonHealth.transform.GetChild(0).gameObject.activeSelf);
        World.RunSeconds(6);
        Assert.Equal((100f, 0, 6), (p.Health, p.KitCount, t.step));
        Assert.StartsWith("我们的区域刚变红", Shown);

        Close("我在你的导航仪上标出了地图上的下一个点");
        // Slot 6 is left null, and the tutorial does not need it.
        Assert.True(t.OtherObj[6] == null);
        t.CloseTutorial();
        World.RunFrames(2);
        // The zone timer starts at 0:59, with arrow 1 shown and the path ending at C1.
        Assert.Equal(("0:59", true), (g.UiTimer.text, g.ArrowsPath[1].activeSelf));
        Assert.Equal("C1", s.Path.CurBox.Last().name);
        // Walking to x 20.5 enters C1 at step 8, and closing the message moves on to step 9.
        MoveTo(20.5f);
        World.RunSeconds(1);
        Assert.Equal((8, "C1"), (t.step, g.currentNameLevel));
        Assert.StartsWith("小心，他有把猎枪", Shown);
        Assert.True(t.OtherObj[8].activeSelf && !s.Map.ImageTarget.gameObject.activeSelf);
        t.CloseTutorial();
        Assert.Equal(9, t.step);

        var second = t.OtherObj[8].GetComponentInChildren();
        Assert.Equal("Shotgun", second.CurrentWeapon.name);
        MoveTo(second.transform.position.x + 0.8f);
        // Killing the shotgun bot shows the last message. Closing it opens game over and saves
        // Tutorial_step as 1.
        p.gameObject.SendMessage("ShootEffect");
        World.RunSeconds(0.1f);
        Assert.StartsWith("恭喜你，你已经学会了基本知识", Shown);
        t.CloseTutorial();
        World.RunSeconds(0.6f);
        Assert.True(g.GameOverWindow.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_step"));
    }
}

static class BotObject
{
    /// <summary>
    /// GameObject's own GetComponentInChildren overloads all need a type, so a call with no
    /// arguments binds to this extension. It returns the EnemyController on the bot's first child.
    /// </summary>
    public static EnemyController GetComponentInChildren(this GameObject bot) => bot.transform.GetChild(0).GetComponent<EnemyController>();
}
