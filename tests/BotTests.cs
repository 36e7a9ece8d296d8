// Job 24: bots, from the bot prefab that GameManager.SpawnBot instantiates on the Game scene.
using System.Text.RegularExpressions;

public class BotTests : Host
{
    /// <summary>
    /// Set by Match and shared by Spawn, Speed and every test.
    /// </summary>
    GameScene s;
    GameManager g;

    /// <summary>
    /// A fixed level and random seed make the bot name, skin and weapon rolls repeat. Stage 3 loads
    /// the Game scene. The weapons GameManager placed are destroyed so that only the weapons a test
    /// adds can be picked up.
    /// </summary>
    void Match(int stage = 3)
    {
        GlobalData.LevelPlayer = 5;
        Random.InitState(5);
        s = GameScene.Build(stage);
        g = s.Game;
        World.RunFrames(1);
        g.AllWeapons.ForEach(Object.Destroy);
        g.AllWeapons.Clear();
    }

    /// <summary>
    /// SpawnBot's second argument is the number of bots requested (30 requested gives 30 bots
    /// below). The last bot is taken and its root, the parent of the controller, is moved dx to the
    /// right of the player at y 0.
    /// </summary>
    EnemyController Spawn(float dx, float sessionTime = 0)
    {
        (g.GeneralCountPlayers, g.SessionTime) = (3, sessionTime);
        g.SpawnBot(g.LevelIsCurrent.transform, 5);
        var bot = g.AllBots.Last().GetComponent<EnemyController>();
        bot.transform.parent.position = new Vector3(s.Player.transform.position.x + dx, 0);
        World.RunFrames(1);
        return bot;
    }

    /// <summary>
    /// Horizontal velocity: a negative value means moving left, toward a player placed to its left.
    /// </summary>
    float Speed(EnemyController bot) => bot.GetComponent<Rigidbody2D>().velocity.x;

    [Fact]
    public void BotsSpawnWhilePlayersRemainWithNameFlagAndSometimesASkin()
    {
        Match();
        // With one player left, SpawnBot adds no bot.
        g.GeneralCountPlayers = 1;
        g.SpawnBot(g.LevelIsCurrent.transform, 3);
        Assert.Empty(g.AllBots);
        g.GeneralCountPlayers = 20;
        g.SpawnBot(g.LevelIsCurrent.transform, 30);
        World.RunFrames(1);
        // Thirty bots are requested while GeneralCountPlayers is 20, and the test expects all 30.
        Assert.Equal(30, g.AllBots.Count);
        var bots = g.AllBots.Select(b => b.GetComponent<EnemyController>()).ToList();
        // A bot name is one capital letter, four lowercase letters and three digits.
        Assert.All(bots, b => Assert.Matches(new Regex("^[A-Z][a-z]{4}[0-9]{3}$"), b.PlayerName.text));
        Assert.All(bots, b => Assert.Contains(b.FlagImage.sprite, g.AllFlags));
        Assert.All(bots, b => Assert.StartsWith("Bot(Clone)", b.transform.parent.name));
        int skinned = bots.Count(b => !b.EyesObj.activeSelf);
        // With seed 5, between 1 and 20 of the 30 bots wear a skin. A skinned bot hides its eyes
        // and shows one head skin.
        Assert.InRange(skinned, 1, 20);
        Assert.All(bots.Where(b => !b.EyesObj.activeSelf), b => Assert.Contains(b.HeadSkin, h => h.activeSelf));
    }

    [Fact]
    public void InTheFirstThirtySecondsABotStartsWithTheBatThePistolOrBareHands()
    {
        Match();
        (g.GeneralCountPlayers, g.SessionTime) = (30, 10);
        g.SpawnBot(g.LevelIsCurrent.transform, 12);
        World.RunFrames(1);
        var start = g.AllBots.Select(b => b.GetComponent<EnemyController>()).Select(b => (b.CurrentWeapon?.name, b.typeWeapon)).Distinct();
        // Before 30 s, the start weapons must be exactly none, Bat or Pistol. Ordering by name
        // puts null before "Bat" and "Pistol", and typeWeapon is 0 for both none and the bat.
        Assert.Equal(new (string, int)[] { (null, 0), ("Bat", 0), ("Pistol", 1) }, start.OrderBy(w => w.name));
    }

    [Theory]
    [InlineData(50, 1, "Pistol", 1)]
    [InlineData(150, 6, "Shotgun Ak47 Sniper", 2)]
    public void TheStartWeaponFollowsTheSessionTime(float time, int wave, string weapons, int type)
    {
        Match();
        g.CountWave = wave;
        var bot = Spawn(5, time);
        Assert.Equal(type, bot.typeWeapon);
        if (weapons == null) Assert.Null(bot.CurrentWeapon);
        else Assert.Contains(bot.CurrentWeapon.name, weapons.Split(' '));
        // At 50 s in wave 1 the bot gets the pistol (type 1) and no armour. At 150 s in wave 6 it
        // gets one of the long guns (type 2) and 100 armour, because the wave is above 5.
        Assert.Equal(wave > 5 ? 100 : 0, bot.Armor);
        if (weapons != null) Assert.True(bot.CurrentWeapon.gameObject.activeSelf);
    }

    [Fact]
    public void BotsTargetTheNearestOfTheOtherBotsAndThePlayer()
    {
        Match();
        // The bots stand 12 and 13 right of the player, 1 apart, so each targets the other. Once
        // the second moves to +30, the first's nearest is the player: 12 away against 18.
        var (first, second) = (Spawn(12), Spawn(13));
        Assert.Equal((second.gameObject, first.gameObject), (first.Target, second.Target));
        second.transform.parent.position = new Vector3(s.Player.transform.position.x + 30, 0);
        World.RunFrames(1);
        Assert.Equal(s.Player.gameObject, first.Target);

        // With the second at +23 and new bots at +15 and +14, the bot 2 away is nearest. After it
        // moves to +40, the one at +15 (3 away) beats the player (12) and the second bot (11).
        second.transform.parent.position = new Vector3(s.Player.transform.position.x + 23, 0);
        var (near, nearest) = (Spawn(15), Spawn(14));
        Assert.Equal(nearest.gameObject, first.Target);
        nearest.transform.parent.position = new Vector3(s.Player.transform.position.x + 40, 0);
        World.RunFrames(1);
        Assert.Equal(near.gameObject, first.Target);
    }

    [Fact]
    public void AGunBotApproachesKeepsItsDistanceAndShoots()
    {
        Match();
        var bot = Spawn(20, 50);
        World.RunFrames(3);
        // At +20 with a pistol, the bot walks left at 4 units/s without attacking.
        Assert.Equal((-4f, false), (Speed(bot), bot.isAttack));
        bot.transform.parent.position = new Vector3(s.Player.transform.position.x + 12, 0);
        bot.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        World.RunSeconds(1.6f);
        Assert.True(bot.isAttack);
        // At +12 it stops, turns to scale x 1 and fires, so the 12-round magazine drops.
        Assert.Equal(1f, bot.transform.localScale.x);
        Assert.True(bot.CurrentWeapon.AmmoCaseCount < 12);
        bot.gameObject.SendMessage("ShootEffect");
        World.RunSeconds(0.45f);
        // One shot delivered through ShootEffect is expected to cost the player 10 to 15 health.
        Assert.InRange(s.Player.Health, 85, 90);

        bot.transform.parent.position = new Vector3(s.Player.transform.position.x + 5, 0);
        World.RunFrames(2);
        // At +5 the bot backs off to the right at 3 units/s.
        Assert.Equal(3f, Speed(bot));
    }

    [Fact]
    public void ABareHandedBotTakesABetterWeaponAndFightsUpClose()
    {
        Match();
        // At +0.6 with session time 0 the bot fights bare-handed. One hit costs 5 to 9 health, and
        // the hand collider is off again within 0.5 s.
        var bot = Spawn(0.6f);
        World.RunFrames(2);
        Assert.True(bot.isAttack);
        bot.gameObject.SendMessage("ShootEffect");
        World.RunFrames(3);
        Assert.InRange(s.Player.Health, 91, 95);
        World.RunSeconds(0.5f);
        Assert.False(bot.HitCollider.enabled);

        bot.transform.parent.position = new Vector3(s.Player.transform.position.x + 8, 0);
        // An inactive Sniper is placed as a decoy; the bot must take the active shotgun 2 units to
        // its right at floor height.
        Object.Instantiate(s.Prefabs["Sniper"]).SetActive(false);
        var shotgun = Object.Instantiate(s.Prefabs["Shotgun"], new Vector3(bot.transform.position.x + 2, -1.3f), Quaternion.identity);
        shotgun.name = "Shotgun";
        World.RunSeconds(1.5f);
        // After the pick-up, the floor shotgun is destroyed and removed from AllWeapons, and the
        // bot holds a shotgun of type 2 whose shot spawns pellets.
        Assert.True(shotgun == null);
        Assert.DoesNotContain(shotgun, g.AllWeapons);
        Assert.Equal(("Shotgun", 2), (bot.CurrentWeapon.name, bot.typeWeapon));
        bot.gameObject.SendMessage("ShootEffect");
        World.RunFrames(1);
        Assert.NotNull(Object.FindObjectOfType<Bullet_Shotgun>());
    }

    [Theory]
    [InlineData(3, 10)]
    [InlineData(0, 35)]
    public void ArmourGoesFirstAndDeathDropsTheWeaponsAndCountsTheKill(int stage, int dropped)
    {
        Match(stage);
        // The pistol is dropped at the player's feet before a bot is spawned.
        GlobalData.SelectedActiveMission = new List<int> { 0, 8, 12, 13, 1 };
        Object.Instantiate(s.Prefabs["Pistol"], new Vector3(s.Player.transform.position.x, -1.3f), Quaternion.identity).name = "Pistol";
        World.RunFrames(2);
        s.Tutorial.step = 4;
        var bot = Spawn(5, 50);
        bot.Armor = 20;
        bot.Damage(30, 1, Vector2.zero, false);
        // Armour 20 soaks the whole 30-point hit: armour falls to -10 and health stays at 100.
        Assert.Equal((-10f, 100f), (bot.Armor, bot.Health));
        bot.Damage(120, 1, Vector2.zero, true);
        // The 120-point hit kills the bot. Players go from 3 to 2, one kill is counted, and the
        // bot leaves AllBots. The death line shows its name, and the ragdoll replaces the body.
        Assert.Equal((2, 1, false), (g.GeneralCountPlayers, g.CountKill, g.AllBots.Contains(bot.gameObject)));
        Assert.Equal((bot.PlayerName.text, true, false), (g.DeadInfoObj.transform.GetChild(0).GetChild(1).GetComponent<Text>().text, bot.PhisicsBody.activeSelf, bot.Body.activeSelf));
        var drop = g.LevelIsCurrent.transform.Find("Pistol");
        // The ammo in the pistol the dead bot drops is expected to be 10 at stage 3 and 35 at
        // stage 0.
        Assert.Equal(dropped, drop.GetComponent<WeaponManager>().AmmoCount);
        // Missions 0, 1 and 8 are counted once each, and missions 12 and 13 stay at 0.
        Assert.Equal(new[] { 1, 1, 1, 0, 0 }, new[] { 0, 1, 8, 12, 13 }.Select(m => PlayerPrefs.GetInt("MissionValue" + m)));
        // At stage 0 the test stops here. At stage 3 the bot's root must be gone within 5.1 s.
        if (stage == 0) return;
        var root = bot.transform.parent.gameObject;
        World.RunSeconds(5.1f);
        Assert.True(root == null);
    }
}
