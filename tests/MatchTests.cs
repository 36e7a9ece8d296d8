// Jobs 16 and 25 to 30: the match from GameManager on the Game scene the host builds.
using UnityEngine.SceneManagement;

/// <summary>
/// Each test builds the Game scene through Match and then steps World frame by frame or by seconds,
/// so every expected value is read after exactly the stated amount of simulated time.
/// </summary>
public class MatchTests : Host
{
    GameScene s;
    GameManager g;

    /// <summary>
    /// Fixes the player's level at 5 and seeds Random before building, so the starting level, bots
    /// and loot come out the same on every run; with the default seed 5 the match starts in B2. The
    /// optional x moves the player before the first frame, so the first update already sees that
    /// position.
    /// </summary>
    void Match(int seed = 5, float? x = null)
    {
        GlobalData.LevelPlayer = 5;
        Random.InitState(seed);
        s = GameScene.Build();
        if (x != null) MoveTo(x.Value);
        g = s.Game;
        // One frame lets the scene's start-up run before any assertion reads it.
        World.RunFrames(1);
    }

    void MoveTo(float x) => s.Player.transform.position = new Vector3(x, 0);

    [Fact]
    public void AMatchStartsInARandomLevelWithLootMapAndTimer()
    {
        Match();
        Assert.Equal(new[] { "B2" }, g.AllLevels.Where(l => l.activeSelf).Select(l => l.name));
        Assert.Equal(("B2", "2:00"), (g.currentNameLevel, g.UiTimer.text));
        // The borders are the levels on either side of the current one: A2 to the west of B2 and
        // C2 to the east.
        Assert.Equal(("A2", "C2"), (s.Camera.borders[0].name, s.Camera.borders[1].name));
        // Every level holds exactly one loot item three children down, and the first house holds
        // one item placed at (2, -1.3).
        Assert.All(g.AllLevels, l => Assert.Equal(1, l.transform.GetChild(0).GetChild(0).GetChild(0).childCount));
        Assert.Equal(1, g.AllHouses[0].transform.GetChild(1).childCount);
        Assert.Equal(new Vector3(2, -1.3f), g.AllHouses[0].transform.GetChild(1).GetChild(0).position);
        // The offset follows the zone mapping traced in TheMapOpensClosesAndFollowsThePlayer:
        // column B gives x 85 and row 2 gives y -85.
        Assert.Equal(new Vector3(85, -85), s.Map.Map.localPosition);
        // Starting a match counts one round and lifts mission 6 to 1 in both PlayerPrefs and
        // GlobalData.
        Assert.Equal((1, 1, 1), (GlobalData.RoundCount, PlayerPrefs.GetInt("MissionValue6"), GlobalData.MissionValue[6]));
        Assert.Contains("showBanner(0)", AndroidJavaObject.Calls);
        Assert.Equal(GlobalData.Nickname, g.Nickname.text);
    }

    [Fact]
    public void ExitsTravelToTheNeighbourAndHousesAreEntered()
    {
        Match();
        // x -20.5 lies beyond -20, the west limit used in the camera test, so the exit fires; 0.55
        // s covers the transition.
        MoveTo(-20.5f);
        World.RunSeconds(0.55f);
        // A2 places the player at x 17, on its east side, and switches off B2, which sits at index
        // 5 of AllLevels.
        Assert.Equal(("A2", 17f, false), (g.currentNameLevel, s.Player.transform.position.x, g.AllLevels[5].activeSelf));
        // A2 is in column A, so its western border is the world edge named West and not a level.
        Assert.Equal(("West", "B2"), (s.Camera.borders[0].name, s.Camera.borders[1].name));
        Assert.InRange(g.AllBots.Count, 1, 4);
        // New bots sit two levels deep under the current level, so the level is their parent's
        // parent.
        Assert.All(g.AllBots, b => Assert.Equal(g.LevelIsCurrent.transform, b.transform.parent.parent));

        g.AllBots.ForEach(b => Object.Destroy(b.transform.parent.gameObject));
        // With the bots gone, walking past the west edge of A2 leads nowhere: A2 stays current and
        // remains active at index 1.
        MoveTo(-20.5f);
        World.RunSeconds(0.55f);
        Assert.Equal(("A2", true), (g.currentNameLevel, g.AllLevels[1].activeSelf));
        // At x 8 the travel button and its parent show within five frames; pressing it moves the
        // player to A3 at x -8.
        MoveTo(8);
        World.RunFrames(5);
        Assert.True(g.TravelButton.activeSelf && g.TravelButton.transform.parent.gameObject.activeSelf);
        g.TravelButtonDown();
        World.RunSeconds(0.55f);
        Assert.Equal(("A3", -8f), (g.currentNameLevel, s.Player.transform.position.x));
        g.AllBots.ForEach(b => Object.Destroy(b.transform.parent.gameObject));
        MoveTo(0);
        World.RunFrames(5);
        Assert.False(g.TravelButton.activeSelf);

        // At x 4 with localScale.x -1, the facing that pushing right gives in
        // JoysticksMoveAndTurnThePlayer, the house button shows within one second.
        MoveTo(4);
        s.Player.transform.localScale = new Vector3(-1, 1);
        World.RunSeconds(1);
        Assert.True(g.TravelButtonHouse.activeSelf);
        // The house's first child is given the current level's name, A3, before entering; after
        // leaving, the player is back in A3 at x 4 with the level camera on again.
        g.AllHouses[0].transform.GetChild(0).name = "A3";
        g.TravelHouseButtonDown();
        World.RunSeconds(0.55f);
        // Inside, the level name reads house, the level camera is off and the player starts at x
        // -1.
        Assert.Equal(("house", false, true), (g.currentNameLevel, s.Camera.enabled, g.AllHouses[0].activeSelf));
        Assert.Equal(-1f, s.Player.transform.position.x);
        MoveTo(3.5f);
        World.RunSeconds(0.55f);
        Assert.Equal(("A3", 4f, true), (g.currentNameLevel, s.Player.transform.position.x, s.Camera.enabled));
    }

    [Fact]
    public void TheCameraFollowsThePlayerWithinTheBorders()
    {
        Match();
        MoveTo(0);
        World.RunSeconds(3);
        // The third argument makes xUnit round both sides to one decimal place; at x 0 the camera
        // settles at -3 after 3 s.
        Assert.Equal(-3f, s.Camera.transform.position.x, 1);
        MoveTo(-16);
        World.RunSeconds(3);
        // At x -16 the camera stops at -20 + 16/9 × 5 ≈ -11.11 and does not follow further; at x
        // 16 it mirrors this at about 11.11.
        Assert.Equal(-20 + 16 / 9f * 5, s.Camera.transform.position.x, 1);
        MoveTo(16);
        World.RunSeconds(3);
        Assert.Equal(20 - 16 / 9f * 5, s.Camera.transform.position.x, 1);
    }

    [Fact]
    public void TheMapOpensClosesAndFollowsThePlayer()
    {
        // Starting at x 19.5 puts the player marker on a child of box 5, which is B2 under the
        // layout index = 4 × column + row (B = 1, 2 = 1, so 4 + 1 = 5).
        Match(x: 19.5f);
        Assert.Equal(s.Path.ContainerBox[5].transform.GetChild(0).GetChild(2).position, s.Map.playerPoint.position);
        var admob = Object.FindObjectOfType<Admob_Runner>();
        // The column letter picks x from 256, 85, -85, -256 and the row digit picks y from -256,
        // -85, 85, 256; D4, for example, gives (-256, 256).
        foreach (var zone in GameScene.Zones)
        {
            s.Map.RePosMap(zone);
            Assert.Equal(new Vector3(new[] { 256, 85, -85, -256 }[zone[0] - 'A'], new[] { -256, -85, 85, 256 }[zone[1] - '1']), s.Map.Map.localPosition);
        }
        // Puts the map back on B2, the zone the player is in, before the following checks.
        s.Map.RePosMap("B2");

        MoveTo(-19);
        World.RunSeconds(2);
        // The compass needle's x is -50 at x -19 and 100/3 × 2 - 50 ≈ 16.67 at x 19, both checked
        // to two decimals.
        Assert.Equal(-50f, s.Map.Compas.GetChild(0).localPosition.x, 2);
        MoveTo(19);
        World.RunSeconds(3);
        Assert.Equal(100 / 3f * 2 - 50, s.Map.Compas.GetChild(0).localPosition.x, 2);
        Assert.Equal(s.Map.playerPoint.position, s.Map.ImagePlayer.position);

        s.Map.OpenMap();
        World.RunSeconds(0.3f);
        // Once open, the map hangs directly under the map object at the origin with scale 1, the
        // small frame is hidden, the line material is named open and the mask is off; closing
        // restores the B2 offset, scale 0.7 and the mask.
        Assert.Equal((s.Map.transform, Vector3.zero, 1f), (s.Map.Map.parent, s.Map.Map.localPosition, s.Map.Map.localScale.x));
        Assert.Equal((false, true, "open", false), (s.Map.transform.GetChild(0).gameObject.activeSelf, s.Map.isOpenedMap, s.Map.Line.material.name, s.Map.MaskComponent.enabled));
        s.Map.CloseMap();
        World.RunSeconds(0.3f);
        Assert.Equal((s.Map.transform.GetChild(0).GetChild(0), new Vector3(85, -85), 0.7f), (s.Map.Map.parent, s.Map.Map.localPosition, s.Map.Map.localScale.x));
        Assert.Equal((true, false, "closed", true), (s.Map.transform.GetChild(0).gameObject.activeSelf, s.Map.isOpenedMap, s.Map.Line.material.name, s.Map.MaskComponent.enabled));
    }

    [Fact]
    public void ARouteIsDrawnOverNeighbouringZonesAndClearedOnArrival()
    {
        Match();
        Input.mousePosition = s.Path.ContainerBox[15].transform.position;
        // With the map still closed, a click on a zone builds no route.
        s.Path.CreateTarget();
        Assert.Empty(s.Path.CurBox);
        s.Map.OpenMap();
        World.RunSeconds(0.3f);
        Input.mousePosition = s.Path.ContainerBox[15].transform.position;
        // Box 15 is D4, so the route runs from the player's B2 to D4; the Zip check requires every
        // step to change either the column or the row by exactly one.
        s.Path.CreateTarget();
        var route = s.Path.CurBox.Select(b => b.name).ToList();
        Assert.Equal(("B2", "D4"), (route[0], route[^1]));
        Assert.All(route.Zip(route.Skip(1)), p => Assert.Equal(1, Math.Abs(p.First[0] - p.Second[0]) + Math.Abs(p.First[1] - p.Second[1])));
        Assert.True(s.Map.ImageTarget.gameObject.activeSelf && s.Path.Target.activeSelf && s.Path.Line.gameObject.activeSelf);
        // The line gets one point for each dot under DorCurrentPath.
        Assert.Equal(s.Path.DorCurrentPath.childCount, s.Path.Line.positionCount);
        World.RunFrames(2);
        Assert.Contains(g.ArrowsPath, a => a.activeSelf);

        // Clearing removes all dots within a frame and hides both the target and the line.
        s.Map.ClearDotPath();
        World.RunFrames(1);
        Assert.Equal((0, false, false), (s.Path.DorCurrentPath.childCount, s.Map.ImageTarget.gameObject.activeSelf, s.Path.Line.gameObject.activeSelf));

        // Box 9 is C2, next to B2, so the route is just those two zones; walking east out of B2 at
        // x 20.5 reaches C2, and arriving clears the target and the route.
        Input.mousePosition = s.Path.ContainerBox[9].transform.position;
        s.Path.CreateTarget();
        Assert.Equal(new[] { "B2", "C2" }, s.Path.CurBox.Select(b => b.name));
        s.Map.CloseMap();
        MoveTo(20.5f);
        World.RunSeconds(1);
        Assert.Equal("C2", g.currentNameLevel);
        Assert.False(s.Map.ImageTarget.gameObject.activeSelf);
        Assert.Empty(s.Path.CurBox);
    }

    [Fact]
    public void ZonesCloseWaveAfterWaveAndTireThePlayerInside()
    {
        // With seed 4 the first wave is B4, C4, D4, D3 and D2. After 120 s the timer shows 0:50 to
        // 0:59 and carries the closing flag, as do those five zones.
        Match(4);
        World.RunSeconds(120);
        Assert.Matches("^0:5[0-9]$", g.UiTimer.text);
        Assert.True(g.UiTimer.GetComponent<Animator>().GetBool("isClosed"));
        var first = new[] { "B4", "C4", "D4", "D3", "D2" };
        var zones = s.Path.ContainerBox.Where(b => first.Contains(b.name)).ToList();
        Assert.All(zones, z => Assert.True(z.GetComponent<Animator>().GetBool("isClosed")));
        // 59 s later those zones head nameClosedZone in any order and have turned black. D2 (box
        // 13) is gone from the neighbour list of C2 (box 9), and the wave counter reads 2.
        World.RunSeconds(59);
        Assert.Equal(first.OrderBy(n => n), g.nameClosedZone.Take(5).OrderBy(n => n));
        Assert.All(zones, z => Assert.Equal(Color.black, z.GetComponent<Image>().color));
        Assert.DoesNotContain(s.Path.ContainerBox[13], s.Path.ContainerBox[9].GetComponent<NeighborManager>().Neighbor);
        Assert.Equal(2, g.CountWave);
        float health = s.Player.Health;
        // During the next 3.1 s the player loses between 6 and 8 health, the blue overlay alpha is
        // 0.177, and four zones carry the closing flag.
        World.RunSeconds(3.1f);
        Assert.InRange(health - s.Player.Health, 6, 8);
        Assert.Equal(0.177f, g.BluePanel.color.a);
        Assert.Equal(4, s.Path.ContainerBox.Count(b => b.GetComponent<Animator>().GetBool("isClosed")));
    }

    [Fact]
    public void TheKillFeedShowsDeathsAndTheLastOneWins()
    {
        Match();
        // The entry shows the sprite of AllFlags[2], named ru, together with the given name.
        g.SpawnDeadInfo(g.AllFlags[2], "Rarel");
        Assert.Equal(("ru", "Rarel"), (g.DeadInfoObj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite.name,
            g.DeadInfoObj.transform.GetChild(0).GetChild(1).GetComponent<Text>().text));
        // The entry hides after 3.1 s. By 15.1 s one of the 30 players (the count drops to 29
        // after one kill in the pistol test) has died and a new entry shows.
        World.RunSeconds(3.1f);
        Assert.False(g.DeadInfoObj.activeSelf);
        World.RunSeconds(12);
        Assert.Equal(29, g.GeneralCountPlayers);
        Assert.True(g.DeadInfoObj.activeSelf);
        World.RunSeconds(20);
        Assert.InRange(g.GeneralCountPlayers, 2, 28);

        // Forcing the count to 1 wins within 0.6 s: first place, 80 coins added to the starting
        // 100, and win mission 4. Afterwards the count stays at 1.
        g.GeneralCountPlayers = 1;
        World.RunSeconds(0.6f);
        Assert.Equal(("大吉大利  今晚吃鸡!", "#1", "80", 180), (g.Title.text, g.NumberTop.text, g.RewardCoin.text, PlayerPrefs.GetInt("Coin")));
        Assert.Equal(1, PlayerPrefs.GetInt("MissionValue4"));
        World.RunSeconds(30);
        Assert.Equal(1, g.GeneralCountPlayers);
    }

    [Theory]
    [InlineData(12, 1, "祝你下次好运", 2, 1f)]
    [InlineData(5, 7, "你在上面 10!", 7, 0.93f)]
    public void GameOverShowsTheRankAndPaysExpAndCoins(int rank, int level, string title, int newLevel, float exp)
    {
        // First row: rank 12 at level 1 expects a rise to level 2 with the level-up flag. Second
        // row: rank 5 at level 7 keeps level 7 and lifts experience from 0.8 to 0.93.
        Match();
        GlobalData.LevelPlayer = level;
        GlobalData.ExpPlayer = 0.8f;
        (g.GeneralCountPlayers, g.CountKill) = (rank, 3);
        // A bot is created in the current level and gets one frame before GameOver; once the
        // window appears, the bot holder has no children left.
        var bot = Object.Instantiate(g.BotObj, g.LevelIsCurrent.transform);
        World.RunFrames(1);
        g.GameOver();
        Assert.Equal((title, "#" + rank, "消除 3", 3), (g.Title.text, g.NumberTop.text, g.CountKillsGameOver.text, PlayerPrefs.GetInt("LeadboardKills")));
        // GetInt falls back to the old level, so a level that was never saved still matches the
        // second row; experience is compared after rounding to two decimals.
        Assert.Equal((newLevel, exp), (PlayerPrefs.GetInt("LevelPlayer", level), (float)Math.Round(PlayerPrefs.GetFloat("ExpPlayer"), 2)));
        Assert.Equal(newLevel > level ? 1 : 0, PlayerPrefs.GetInt("isReadyShowLevelUp"));
        int coins = int.Parse(g.RewardCoin.text);
        Assert.InRange(coins, 6, 15);
        // Coins earned are added to the starting 100 and count in full towards mission 5.
        Assert.Equal((100 + coins, coins), (PlayerPrefs.GetInt("Coin"), PlayerPrefs.GetInt("MissionValue5")));
        // Right after GameOver the controls are hidden and the window is not yet shown; it appears
        // 0.55 s later.
        Assert.False(g.InputPlayer.activeSelf || g.AllButtonsUi.activeSelf || g.GameOverWindow.activeSelf);
        World.RunSeconds(0.55f);
        Assert.True(g.GameOverWindow.activeSelf && g.isPlayerDead);
        Assert.Equal(0, bot.transform.childCount);
        Assert.Contains("ChaPingId...........1000", Debug.Logged);
    }

    [Fact]
    public void ButtonsLeadBackToTheMenuOrReplayAndCloseTheSettings()
    {
        Match();
        g.SettingWindows.SetActive(true);
        // OpenSetting writes exactly one ChaPingId line to the log.
        g.OpenSetting();
        Assert.Equal(1, Debug.Logged.Count(l => l == "ChaPingId...........1000"));
        g.Buttons("Close setting");
        Assert.Equal("Close", g.SettingWindows.GetComponent<Animator>().CurrentState);
        World.RunSeconds(0.3f);
        Assert.False(g.SettingWindows.activeSelf);

        // Replay returns to Main with isLoading set, which AReplayStartsLoadingAtOnce shows makes
        // Main load the next match at once; the Main button returns without it.
        g.Buttons("Replay");
        World.RunSeconds(0.55f);
        Assert.Equal(("Main", true), (SceneManager.GetActiveScene().name, GlobalData.isLoading));

        // The scene change has torn the match down, so a fresh world is built before the second
        // match.
        Restart();
        Match();
        g.Buttons("Main");
        World.RunSeconds(0.55f);
        Assert.Equal(("Main", false), (SceneManager.GetActiveScene().name, GlobalData.isLoading));
    }

    [Fact]
    public void SlowMotionRunsOnceAtATime()
    {
        Match();
        // The second call comes while the first is still running. Normal speed returns between 2 s
        // and 2.3 s, which brackets 1 / 0.45 ≈ 2.22 s and so fits the first call's 1, not the 5.
        g.SlowMotion(1);
        g.SlowMotion(5);
        Assert.Equal(0.45f, Time.timeScale);
        World.RunSeconds(2);
        Assert.Equal(0.45f, Time.timeScale);
        World.RunSeconds(0.3f);
        Assert.Equal(1f, Time.timeScale);
    }
}
