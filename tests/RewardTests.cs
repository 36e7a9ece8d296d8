// Jobs 7 to 10: the daily calendar, the timed free chest, chests and cards, daily missions.
using System.Text.RegularExpressions;

public class RewardTests : Host
{
    /// <summary>
    /// Writes the day, month and year of a date into three int prefs, in that order. Keys must hold
    /// at least three names. The tests use it to move the calendar and mission dates into the past.
    /// </summary>
    static void SaveDate(DateTime date, params string[] keys)
    {
        PlayerPrefs.SetInt(keys[0], date.Day);
        PlayerPrefs.SetInt(keys[1], date.Month);
        PlayerPrefs.SetInt(keys[2], date.Year);
    }

    /// <summary>
    /// Gets the slot for calendar day i (0 to 6) in the first child of the reward window.
    /// </summary>
    static Transform Day(Main main, int i) => main.dayManager.RewardWindow.transform.GetChild(0).GetChild(i);

    /// <summary>
    /// Each row gives a calendar day index, the pref that should hold that day's reward and the
    /// value expected there after the claim.
    /// </summary>
    [Theory]
    [InlineData(0, "ChestCount0", 2)]
    [InlineData(1, "ChestCount0", 3)]
    [InlineData(2, "Coin", 450)]
    [InlineData(3, "ChestCount2", 1)]
    [InlineData(4, "Diamond", 10)]
    [InlineData(5, "ChestCount4", 1)]
    [InlineData(6, "isOpenedSkins8", 1)]
    public void TheCalendarOffersEachDayItsReward(int day, string key, int paid)
    {
        // Stage 3 is the value the main-menu tutorial test reads once that tutorial ends, so the
        // calendar opens without the tutorial getting in the way.
        PlayerPrefs.SetInt("TutorialStage", 3);
        // For day 3, for example, the stored date lies three days back and OpenedDays0 to
        // OpenedDays2 are set, so slot 3 should be the current one. Day 0 keeps the first-start
        // defaults.
        if (day > 0)
        {
            PlayerPrefs.SetInt("isFirstStart", 0);
            SaveDate(DateTime.Now.AddDays(-day), "Day", "Month", "Year");
            for (int i = 0; i < day; i++) PlayerPrefs.SetInt("OpenedDays" + i, 1);
        }
        var main = MainScene.Build();
        Windows.Rewards(main);
        World.RunSeconds(3.2f);
        // The fallback of 1 shows that the key is really written as 0, even for day 0, where the
        // test never set it.
        Assert.Equal(0, PlayerPrefs.GetInt("isFirstStart", 1));
        Assert.True(main.dayManager.RewardWindow.activeSelf);
        // The current slot is white and shows its child 3.
        Assert.Equal((Color.white, true), (Day(main, day).GetComponent<Image>().color, Day(main, day).GetChild(3).gameObject.activeSelf));
        // An earlier, already-claimed slot turns gray and hides its child 4.
        if (day > 0) Assert.Equal((Color.gray, false), (Day(main, 0).GetComponent<Image>().color, Day(main, 0).GetChild(4).gameObject.activeSelf));

        // Claiming marks the slot opened and pays its reward in the same call, before any time
        // passes.
        main.dayManager.GetReward();
        Assert.Equal((1, paid), (PlayerPrefs.GetInt("OpenedDays" + day), PlayerPrefs.GetInt(key)));
        // After 0.85 s the window has closed and the button effect stays on.
        World.RunSeconds(0.85f);
        Assert.False(main.dayManager.RewardWindow.activeSelf);
        Assert.True(main.dayManager.ButtonEffect.activeSelf);
    }

    [Fact]
    public void AMissedDayStartsTheCalendarAgain()
    {
        PlayerPrefs.SetInt("TutorialStage", 3);
        PlayerPrefs.SetInt("isFirstStart", 0);
        // This is the same two-day-old date as the day-2 row above, but only day 0 is marked
        // opened. The window then stays shut and Day is rewritten to today.
        SaveDate(DateTime.Now.AddDays(-2), "Day", "Month", "Year");
        PlayerPrefs.SetInt("OpenedDays0", 1);
        var main = MainScene.Build();
        World.RunSeconds(3.2f);
        Assert.False(main.dayManager.RewardWindow.activeSelf);
        Assert.Equal(DateTime.Now.Day, PlayerPrefs.GetInt("Day"));
    }

    [Fact]
    public void TheFreeChestCountsDownThenPaysAfterTheVideo()
    {
        var main = MainScene.Build();
        Windows.Rewards(main);
        var days = main.dayManager;
        World.RunSeconds(3.2f);
        // On a fresh start the countdown reads at or within five seconds of zero.
        Assert.Matches(new Regex("^0:00:0[0-5]$"), days.TimeText.text);
        // At this point opening the video reward leaves the video window closed.
        days.OpenVideoReward();
        Assert.False(days.RewardedVideoWindow.activeSelf);

        // Restarts, then stores a timer time and date, rebuilds the scene and opens the rewards
        // window. It also reassigns the captured main, so the later checks work on the new scene.
        DayliReward RelaunchWithTimerAt(DateTime at)
        {
            Restart();
            foreach (var (key, value) in new[] { ("isAddTime", 1), ("Hour", at.Hour), ("Minute", at.Minute), ("Second", at.Second), ("DayReward", at.Day), ("MonthReward", at.Month), ("YearReward", at.Year) })
                PlayerPrefs.SetInt(key, value);
            main = MainScene.Build();
            Windows.Rewards(main);
            World.RunSeconds(3.2f);
            return main.dayManager;
        }

        // Stores the first day of the month two months ahead. For a run in March that is 1 May,
        // which is in the future, so no reward is waiting.
        RelaunchWithTimerAt(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(2));
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("isWaitRewarded"), PlayerPrefs.GetInt("countReward")));
        // A timer that ended a minute ago makes the reward ready. The text switches and both
        // counters become 1.
        days = RelaunchWithTimerAt(DateTime.Now.AddMinutes(-1));
        Assert.Equal(("得到奖励", 1, 1), (days.TimeText.text, PlayerPrefs.GetInt("isWaitRewarded"), PlayerPrefs.GetInt("countReward")));
        Assert.True(days.RewardAnim.GetBool("isComplite"));

        days.OpenVideoReward();
        Assert.True(days.RewardedVideoWindow.activeSelf);
        // Watching the video adds one chest of tier 0, giving a total of 2 in both memory and
        // prefs, and records video id 1.
        days.ShiPing();
        Assert.Contains("fullVideofall(0)", AndroidJavaObject.Calls);
        Assert.Equal((1, 2, 2), (Android_Unity_Ads.ShiPin_Id, GlobalData.ChestCount[0], PlayerPrefs.GetInt("ChestCount0")));
        Assert.True(days.obj.activeSelf);
        World.RunSeconds(0.55f);
        Assert.False(days.RewardedVideoWindow.activeSelf);
        // After the reward, the countdown restarts somewhere between 0:04:00 and 0:05:59.
        Assert.Matches(new Regex("^0:0[45]:[0-5][0-9]$"), days.TimeText.text);
        World.RunSeconds(0.5f);
        Assert.False(days.obj.activeSelf || days.RewardedWindow.activeSelf);

        // The video-end callback opens the rewarded window again.
        days.VideoEndReward();
        Assert.True(days.RewardedWindow.activeSelf);
    }

    /// <summary>
    /// Reads a card face. The text under child 1/0 is the amount, and a sprite named "coins" on
    /// child 0 means coins, otherwise gems. One side of the pair is always 0. The text must parse
    /// as an int.
    /// </summary>
    static (int coins, int gems) Paid(PlaceOfChestManager place, int card)
    {
        var face = place.Cards[card].transform.GetChild(0);
        int value = int.Parse(face.GetChild(1).GetChild(0).GetComponent<Text>().text);
        return face.GetChild(0).GetComponent<Image>().sprite.name == "coins" ? (value, 0) : (0, value);
    }

    [Fact]
    public void ChestsOpenIntoCardsOfTheirTier()
    {
        var main = MainScene.Build();
        var (place, chests, missions, admob) = Windows.Rewards(main);
        World.RunFrames(1);
        // Opening the chest window requests interstitial 1001.
        main.OpenRewardChest(true);
        Assert.Equal(1001, Android_Unity_Ads.ChaPing_Id);
        World.RunSeconds(0.55f);
        // With the fresh-start counts, only tiers 0 and 1 have a visible row. Tier 1 shows "1",
        // the list is 260 high and the no-chest text is hidden.
        Assert.Equal(new[] { true, true, false, false, false }, chests.AllChest.Select(c => c.transform.parent.gameObject.activeSelf));
        Assert.Equal(("1", 260f, false), (chests.CountsChestText[1].text, chests._content.sizeDelta.y, chests.TextNoChest.activeSelf));

        chests.SelectedChest(1);
        // Selecting tier 1 spends its only chest. The fallback of 9 proves the pref is written as
        // 0. The row hides and the chest object shows.
        Assert.Equal((0, false, true), (PlayerPrefs.GetInt("ChestCount1", 9), chests.AllChest[1].transform.parent.gameObject.activeSelf, chests.ChestObj.activeSelf));
        World.RunSeconds(0.3f);
        Assert.Equal((false, true, "chest1"), (chests.ChestObj.activeSelf, place.gameObject.activeSelf, place.ChestImage.sprite.name));

        place.OpenChest();
        Assert.Equal("opened1", place.ChestImage.sprite.name);
        World.RunSeconds(1.8f);
        Assert.True(place.CardPanel.activeSelf);
        // Seeds the random generator so that the card rolls repeat between runs.
        Random.InitState(7);
        int coins = GlobalData.Coin, gems = GlobalData.Diamond;
        // The three free cards each pay either 15 to 44 coins or 1 to 4 gems. The OK button stays
        // hidden until all three are open.
        for (int card = 0; card < 3; card++)
        {
            Assert.False(place.OkButtonObj.activeSelf);
            place.OpenCard(card);
            var (c, g) = Paid(place, card);
            Assert.True(c == 0 ? g >= 1 && g < 5 : c >= 15 && c < 45);
            (coins, gems) = (coins + c, gems + g);
            Assert.Equal("Open", place.Cards[card].GetComponent<Animator>().CurrentState);
        }
        // Coins are checked in both memory and prefs, gems only in memory.
        Assert.Equal((coins, gems, coins), (GlobalData.Coin, GlobalData.Diamond, PlayerPrefs.GetInt("Coin")));
        Assert.True(place.BackButtonObj.activeSelf && place.OkButtonObj.activeSelf);
        // Opening an already-open card pays nothing more.
        place.OpenCard(0);
        Assert.Equal(coins, GlobalData.Coin);

        // Two calls on card 3 in the same frame pay nothing at once. One frame later the card is
        // open and has paid only once.
        place.OpenCard(3);
        place.OpenCard(3);
        Assert.Equal((coins, gems), (GlobalData.Coin, GlobalData.Diamond));
        World.RunFrames(1);
        Assert.Equal((1, "Open"), (place.OpenedCard[3], place.Cards[3].GetComponent<Animator>().CurrentState));
        var (c3, g3) = Paid(place, 3);
        Assert.Equal((coins + c3, gems + g3), (GlobalData.Coin, GlobalData.Diamond));

        // The back button closes the panel after about a second, leaves chest mode and resets
        // every card flag to 0.
        place.BackButton();
        World.RunSeconds(1.05f);
        Assert.False(place.gameObject.activeSelf || place.BackButtonObj.activeSelf || place.isOpenedChestMode);
        Assert.Equal(new[] { 0, 0, 0, 0 }, place.OpenedCard);

        chests.SelectedChest(0);
        World.RunSeconds(0.3f);
        place.OpenChest();
        World.RunSeconds(1.8f);
        (coins, gems) = (GlobalData.Coin, GlobalData.Diamond);
        // The video path opens the fourth card with video id 0 and pays exactly its face value.
        place.ShiPing();
        Assert.Equal((0, 1), (Android_Unity_Ads.ShiPin_Id, place.OpenedCard[3]));
        Assert.Equal(Paid(place, 3), (GlobalData.Coin - coins, GlobalData.Diamond - gems));
        Assert.False(missions.WarningChest.activeSelf);
        // Every chest row is hidden but the no-chest text waits until the panel closes, as the
        // last assert shows.
        Assert.True(chests.TextNoChest.activeSelf == false && chests.AllChest.All(c => !c.transform.parent.gameObject.activeSelf));
        place.BackButton();
        World.RunSeconds(1.05f);
        Assert.True(chests.TextNoChest.activeSelf);
    }

    /// <summary>
    /// Gets the i-th child of the parent that holds the mission template. Rows 0 to 4 are read as
    /// the five active missions.
    /// </summary>
    static Transform Case(MissionManager missions, int i) => missions.CaseMission.transform.parent.GetChild(i);

    /// <summary>
    /// Reads the label under child 5/1 of a row, either progress such as "2/5" or a state text.
    /// </summary>
    static string Claim(MissionManager missions, int i) => Case(missions, i).GetChild(5).GetChild(1).GetComponent<Text>().text;

    [Fact]
    public void MissionsAreMadeKeptAndRenewed()
    {
        // Seed 3 makes the random mission pick repeat between runs.
        Random.InitState(3);
        var main = MainScene.Build();
        var (_, _, missions, _) = Windows.Rewards(main);
        World.RunFrames(1);
        // Five distinct, non-negative mission ids are chosen, and the list parent ends up with six
        // children.
        Assert.Equal(5, GlobalData.SelectedActiveMission.Distinct().Count(m => m >= 0));
        Assert.Equal((1, 6), (PlayerPrefs.GetInt("isGetMission"), missions.CaseMission.transform.parent.childCount));
        Assert.Equal(GlobalData.SelectedActiveMission[4], PlayerPrefs.GetInt("SelectedActiveMission4"));
        Assert.True(missions.WarningChest.activeSelf);

        var chosen = new[] { 0, 4, 6, 3, 1 };
        // daysAgo moves the daily mission date back and weeksDaysAgo the weekly one. The relaunch
        // then seeds progress: MissionValue is keyed by mission id, isCompliteMission by row, 40
        // stars on each counter, empty chest counts 0 and 1, and all five mission chests marked
        // opened.
        MissionManager Relaunch(int daysAgo, int weeksDaysAgo)
        {
            Restart();
            PlayerPrefs.SetInt("isGetMission", 1);
            SaveDate(DateTime.Now.AddDays(-daysAgo), "DayMission", "MouthMission", "YearMission");
            SaveDate(DateTime.Now.AddDays(-weeksDaysAgo), "DayMissionWeek", "MouthMissionWeek", "YearMissionWeek");
            for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("SelectedActiveMission" + i, chosen[i]);
            foreach (var key in new[] { "MissionValue4", "MissionValue6", "isCompliteMission2" }) PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.SetInt("MissionValue0", 2);
            PlayerPrefs.SetInt("CountDayliStars", 40);
            PlayerPrefs.SetInt("CountWeekStars", 40);
            PlayerPrefs.SetInt("ChestCount0", 0);
            PlayerPrefs.SetInt("ChestCount1", 0);
            for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("isOpenedChest" + i, 1);
            var (_, _, made, _) = Windows.Rewards(MainScene.Build());
            World.RunFrames(1);
            return made;
        }

        int[] Opened() => Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("isOpenedChest" + i)).ToArray();
        // With the same day and a week only 2 days old, nothing resets.
        missions = Relaunch(0, 2);
        Assert.Equal(new[] { 0, 4, 6, 3, 1 }, GlobalData.SelectedActiveMission);
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, Opened());
        // Row 2 (mission 6) reads done through isCompliteMission2. Row 1 (mission 4) is claimable.
        // Row 0 (mission 0, value 2) reads 2/5.
        Assert.Equal(("2/5", "获取", "完成", "0/5", "0/15"), (Claim(missions, 0), Claim(missions, 1), Claim(missions, 2), Claim(missions, 3), Claim(missions, 4)));
        Assert.True(Case(missions, 1).GetChild(5).GetComponent<Button>().interactable);
        Assert.False(Case(missions, 0).GetChild(5).GetComponent<Button>().interactable);
        Assert.True(Case(missions, 2).GetChild(6).gameObject.activeSelf);
        // The progress fill is 2/5 = 0.4.
        Assert.Equal(0.4f, Case(missions, 0).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount, 3);
        Assert.True(missions.WarningMission.activeSelf);
        Assert.False(missions.WarningChest.activeSelf);
        // 40 daily stars fill 0.4 of the daily bar.
        Assert.Equal(("40", 0.4f), (missions.DayliStarText.text, (float)Math.Round(missions.DayliSliderImage.fillAmount, 3)));

        // Claiming row 1 adds 20 stars to each counter (40 to 60), records isCompliteMission1 by
        // row index, and sets coins to 110 and experience to 0.3.
        missions.GetGift(Case(missions, 1).gameObject);
        Assert.Equal((110, 0.3f, 60, 60, 1), (PlayerPrefs.GetInt("Coin"), PlayerPrefs.GetFloat("ExpPlayer"), PlayerPrefs.GetInt("CountDayliStars"),
            PlayerPrefs.GetInt("CountWeekStars"), PlayerPrefs.GetInt("isCompliteMission1")));
        Assert.Equal(("完成", true, "60"), (Claim(missions, 1), Case(missions, 1).GetChild(6).gameObject.activeSelf, missions.WeekStarText.text));

        // A new day in the same week clears only chests 0 to 2. Chests 3 and 4 keep their flags,
        // both in prefs and in GlobalData.
        Relaunch(1, 2);
        Assert.Equal(new[] { 0, 0, 0, 1, 1 }, Opened());
        Assert.Equal(new[] { 0, 0, 0, 1, 1 }, GlobalData.isOpenedChest);
        // A week date 8 days old resets everything: new missions are picked, progress and stars
        // are zeroed, and the week date moves to today.
        Relaunch(1, 8);
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Opened());
        Assert.Equal(5, GlobalData.SelectedActiveMission.Distinct().Count(m => m >= 0));
        Assert.Equal((0, 0, 0, 0), (PlayerPrefs.GetInt("MissionValue0", 9), PlayerPrefs.GetInt("isCompliteMission2", 9), PlayerPrefs.GetInt("CountDayliStars", 9), PlayerPrefs.GetInt("CountWeekStars", 9)));
        Assert.Equal(DateTime.Now.Day, PlayerPrefs.GetInt("DayMissionWeek"));
    }

    /// <summary>
    /// Each row gives the daily and weekly stars, the chests already opened and the chest index the
    /// first mission claim should open. Chests 0 to 2 follow the daily counter, chests 3 and 4 the
    /// weekly one.
    /// </summary>
    [Theory]
    [InlineData(10, 0, new int[0], 0)]
    [InlineData(40, 0, new[] { 0 }, 1)]
    [InlineData(80, 0, new[] { 0, 1 }, 2)]
    [InlineData(0, 380, new int[0], 3)]
    [InlineData(0, 680, new[] { 3 }, 4)]
    public void StarsBringTheMissionChests(int daily, int weekly, int[] opened, int chest)
    {
        PlayerPrefs.SetInt("CountDayliStars", daily);
        PlayerPrefs.SetInt("CountWeekStars", weekly);
        foreach (var i in opened) PlayerPrefs.SetInt("isOpenedChest" + i, 1);
        var main = MainScene.Build();
        var (place, _, missions, _) = Windows.Rewards(main);
        // Clones the chest panel into the mission window and wires it in, so a mission claim opens
        // its chest there.
        var missionPlace = Object.Instantiate(place, main.MissionWindow.transform);
        missionPlace.isMissionWindow = true;
        missions.PlaceManager = missionPlace;
        missions.ChestOpenPanel = missionPlace.gameObject;
        World.RunFrames(1);
        main.OpenMission(true);
        World.RunSeconds(0.55f);
        // An opened chest's icon is named "open chest" plus its index. With none opened, icon 0
        // has no sprite, so its name reads as "".
        Assert.Equal(opened.Length > 0 ? "open chest" + opened[0] : "", missions.IconChest[opened.Length > 0 ? opened[0] : 0].sprite?.name ?? "");

        missions.GetGift(Case(missions, 0).gameObject);
        World.RunFrames(2);
        Assert.True(missionPlace.gameObject.activeSelf);
        Assert.Equal(chest, missionPlace.numberChest);
        missionPlace.OpenChest();
        World.RunSeconds(1.8f);
        // Opening the chest saves its flag and swaps its icon.
        Assert.Equal(1, PlayerPrefs.GetInt("isOpenedChest" + chest));
        Assert.Equal("open chest" + chest, missions.IconChest[chest].sprite.name);
    }
}
