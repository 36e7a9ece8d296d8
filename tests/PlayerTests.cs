// Jobs 17 to 23: the player in a match, from PlayerController on the Game scene the host builds.
using UnityEngine.EventSystems;

public class PlayerTests : Host
{
    GameScene s;
    PlayerController p;

    /// <summary>
    /// Seeds Random with 2 so the layout is repeatable, and gives two frames for the scene to
    /// start; the level argument feeds the damage cuts tested below.
    /// </summary>
    void Match(int level = 5)
    {
        GlobalData.LevelPlayer = level;
        Random.InitState(2);
        s = GameScene.Build();
        p = s.Player;
        World.RunFrames(2);
    }

    /// <summary>
    /// Spawns a prefab at ground height -1.3, dx from the player; an ammo of -1 keeps the prefab's
    /// own count.
    /// </summary>
    GameObject Drop(string prefab, float dx, int ammo = -1)
    {
        var go = Object.Instantiate(s.Prefabs[prefab], new Vector3(p.transform.position.x + dx, -1.3f), Quaternion.identity);
        go.name = prefab;
        if (ammo >= 0) go.GetComponent<WeaponManager>().AmmoCount = ammo;
        return go;
    }

    /// <summary>
    /// The bot gets one frame first, then is disabled, stopped and moved onto its holder, so it
    /// stands still as a target with the given health.
    /// </summary>
    EnemyController Bot(float dx, float health = 100)
    {
        var bot = Object.Instantiate(s.Game.BotObj, s.Game.LevelIsCurrent.transform);
        bot.transform.position = new Vector3(p.transform.position.x + dx, 0);
        var e = bot.transform.GetChild(0).GetComponent<EnemyController>();
        World.RunFrames(1);
        (e.Health, e.enabled, e.GetComponent<Rigidbody2D>().velocity) = (health, false, Vector2.zero);
        e.transform.position = bot.transform.position;
        return e;
    }

    /// <summary>
    /// Builds a joystick image with a Knob child; one frame lets the joystick set itself up. Touch
    /// x 40 pushes right and -40 pushes left.
    /// </summary>
    static VirtualJoystick Stick(bool right)
    {
        var stick = MainScene.Ui<Image>(right ? "Attack" : "Move", null).gameObject;
        MainScene.Ui<Image>("Knob", stick.transform);
        var joystick = stick.AddComponent<VirtualJoystick>();
        joystick.isRightJoystick = right;
        World.RunFrames(1);
        return joystick;
    }

    static PointerEventData Touch(float x) => new PointerEventData { position = new Vector2(x, 0) };

    Vector2 Velocity => p.GetComponent<Rigidbody2D>().velocity;

    WeaponManager Hand(string name) => p.WeaponsCase.Find(w => w.name == name).GetComponent<WeaponManager>();

    [Fact]
    public void JoysticksMoveAndTurnThePlayer()
    {
        Match();
        var move = Stick(false);
        move.OnPointerDown(Touch(40));
        World.RunFrames(2);
        // Pushing right gives speed 4.5 and localScale.x -1; pushing left gives -4.5 and 1.
        Assert.Equal((4.5f, -1f), (Velocity.x, p.transform.localScale.x));
        move.OnDrag(Touch(-40));
        World.RunFrames(2);
        Assert.Equal((-4.5f, 1f), (Velocity.x, p.transform.localScale.x));

        var aim = Stick(true);
        aim.OnPointerDown(Touch(40));
        World.RunFrames(2);
        // Aiming right while moving left turns the player to face right, slows the run to -2 and
        // sets isBack.
        Assert.Equal((-2f, -1f, true), (Velocity.x, p.transform.localScale.x, p.GetComponent<Animator>().GetBool("isBack")));
        aim.OnPointerUp(Touch(40));
        World.RunFrames(2);
        Assert.Equal(-4.5f, Velocity.x);
        // Releasing the move stick clears both input flags and recentres the knob; the remaining
        // speed dies out within 1.2 s.
        move.OnPointerUp(Touch(-40));
        Assert.False(p.isMobileInput || p.isAttackMobile);
        Assert.Equal(Vector3.zero, (Vector3)move.transform.GetChild(0).GetComponent<Image>().rectTransform.anchoredPosition);
        World.RunSeconds(1.2f);
        Assert.Equal(0f, Velocity.x);
    }

    [Fact]
    public void JumpOnlyFromTheGroundAndCrouchOnlyWhenStill()
    {
        Match();
        Drop("Pistol", 0, 10);
        World.RunFrames(2);
        // Setting the magazine to 5 makes ReloadWeapon start a reload, so the test can check below
        // that a jump cancels it.
        Hand("Pistol").AmmoCaseCount = 5;
        p.ReloadWeapon();
        Assert.True(Hand("Pistol").isReload);
        p.SitButton();
        World.RunFrames(1);
        var capsule = p.GetComponent<CapsuleCollider2D>();
        // Crouching shrinks the capsule to height 1.77 with offset -0.59; standing height is 2.76.
        Assert.Equal((1.77f, -0.59f), (capsule.size.y, capsule.offset.y));

        p.Jump();
        Assert.Equal(16f, Velocity.y, 3);
        Assert.False(Hand("Pistol").isReload);
        World.RunSeconds(0.2f);
        float rising = Velocity.y;
        // A second jump while rising leaves the speed unchanged, so jumps only start from the
        // ground; the collider is a trigger while airborne.
        p.Jump();
        Assert.Equal(rising, Velocity.y);
        Assert.True(p.GetComponent<Collider2D>().isTrigger);
        World.RunSeconds(3.5f);
        Assert.Equal((0f, false), (Velocity.y, p.GetComponent<Collider2D>().isTrigger));
        // After landing, the body rests between -0.03 and 0 and is no longer a trigger.
        Assert.InRange(p.transform.position.y, -0.03f, 0);

        p.GetComponent<Rigidbody2D>().velocity = new Vector2(3, 0);
        World.RunFrames(1);
        Assert.Equal(2.76f, capsule.size.y);
        // At speed 3 the player stands up, and SitButton is ignored while moving.
        p.SitButton();
        World.RunFrames(1);
        Assert.Equal(2.76f, capsule.size.y);
    }

    [Fact]
    public void WeaponsAmmoArmourAndKitsArePickedUp()
    {
        Match();
        // A pistol 0.2 away is picked up and destroyed: it fills slot 0, becomes the current
        // weapon of type 1 and keeps its 10 spare rounds.
        var pistol = Drop("Pistol", 0.2f, 10);
        World.RunFrames(2);
        Assert.True(pistol == null);
        Assert.Equal((p.WeaponsCase[1], p.WeaponsCase[1], 1), (p.WeaponsEqipid[0], p.CurrentWeapon, p.numberTypeWeapon));
        Assert.Equal(10, Hand("Pistol").AmmoCount);
        Assert.True(p.WeaponsCasesUI[2].activeSelf && p.WeaponsCasesUI[0].activeSelf);

        // The Ak47 goes into the free second slot without taking the hand: it shows on the back
        // while the pistol in hand is hidden from the back.
        Drop("Ak47", 0, 20);
        World.RunFrames(2);
        Assert.Equal((p.WeaponsCase[3], p.WeaponsCase[1]), (p.WeaponsEqipid[1], p.CurrentWeapon));
        Assert.Equal((true, false), (p.Bags[0].Find("Ak47").gameObject.activeSelf, p.Bags[0].Find("Pistol").gameObject.activeSelf));
        Assert.True(p.WeaponsCasesUI[4].activeSelf && !p.WeaponsCasesUI[0].activeSelf);

        // A second pistol with 25 rounds raises the spares from 10 to 22 instead of taking a slot.
        Drop("Pistol", 0, 25);
        World.RunFrames(2);
        Assert.Equal(22, Hand("Pistol").AmmoCount);

        // With both slots full, a shotgun only brings up the drag button. EquipObjButton swaps it
        // for the current pistol, which is thrown to the left carrying its 22 rounds, leaving 0 on
        // the hidden hand pistol.
        Drop("Shotgun", 0, 8);
        World.RunFrames(2);
        Assert.True(p.DragButton.activeSelf);
        Assert.Equal(p.WeaponsCase[1], p.CurrentWeapon);
        p.EquipObjButton();
        World.RunFrames(1);
        Assert.Equal((p.WeaponsCase[2], p.WeaponsCase[2], 8), (p.WeaponsEqipid[0], p.CurrentWeapon, Hand("Shotgun").AmmoCount));
        var thrown = s.Game.AllWeapons.Last(w => w.name == "Pistol");
        Assert.Equal((22, 0), (thrown.GetComponent<WeaponManager>().AmmoCount, Hand("Pistol").AmmoCount));
        Assert.True(thrown.GetComponent<Rigidbody2D>().velocity.x < 0);
        Assert.False(Hand("Pistol").gameObject.activeSelf);

        Assert.Equal("bag empty", p.BagImage.sprite.name);
        // Each pack is picked up; going by the totals, pistol ammo adds 30 and the other ammo
        // packs 15 (shotgun 8 to 23, Ak47 20 to 35, sniper 0 to 15). Armour sets 100 and counts
        // mission 7, and a kit makes 1.
        foreach (var ammo in new[] { "pistol ammo", "shotgun ammo", "AK47 ammo", "sniper ammo", "Armor", "Kit" })
        {
            var item = Drop(ammo, 0);
            World.RunFrames(2);
            Assert.True(item == null);
        }
        Assert.Equal((30, 23, 35, 15), (Hand("Pistol").AmmoCount, Hand("Shotgun").AmmoCount, Hand("Ak47").AmmoCount, Hand("Sniper").AmmoCount));
        Assert.Equal((100f, 1, 1), (p.Armor, PlayerPrefs.GetInt("MissionValue7"), p.KitCount));
        Assert.Equal("bag half", p.BagImage.sprite.name);

        // With 6 kits a kit is left lying. 140 pistol rounds show the full bag, yet one more
        // pistol pack is taken (170), and the next one is left.
        p.KitCount = 6;
        var kit = Drop("Kit", 0);
        Hand("Pistol").AmmoCount = 140;
        World.RunFrames(2);
        Assert.Equal((6, true, "bag full"), (p.KitCount, kit != null, p.BagImage.sprite.name));
        Object.Destroy(kit);
        var more = Drop("pistol ammo", 0.1f);
        World.RunFrames(2);
        Assert.True(more == null);
        more = Drop("pistol ammo", 0.1f);
        World.RunFrames(2);
        Assert.Equal((true, 170), (more != null, Hand("Pistol").AmmoCount));
    }

    [Fact]
    public void APistolFiresReloadsAndItsBulletsHitBots()
    {
        Match();
        Drop("Pistol", 0, 5);
        World.RunFrames(3);
        var pistol = Hand("Pistol");
        var aim = Stick(true);
        aim.OnPointerDown(Touch(40));
        // Holding fire for 1 s empties one round of the 12-round magazine, leaving 11, and plays
        // the pistol shot; a fresh press fires again at once, leaving 10.
        World.RunSeconds(1);
        Assert.Equal((11, "pistol Shoot"), (pistol.AmmoCaseCount, p.GetComponent<Animator>().CurrentState));
        aim.OnPointerUp(Touch(40));
        World.RunFrames(1);
        aim.OnPointerDown(Touch(40));
        World.RunFrames(1);
        Assert.Equal(10, pistol.AmmoCaseCount);
        aim.OnPointerUp(Touch(40));

        // A bot 3 to the right with 10 health dies from one player bullet: one kill, 29 players
        // left, its body handed to physics and a feed entry shown.
        var bot = Bot(3, 10);
        World.RunFrames(1);
        p.gameObject.SendMessage("ShootEffect");
        Assert.True(Object.FindObjectOfType<BulletManager>().isPlayer);
        World.RunSeconds(0.3f);
        Assert.Equal((true, 100f), (bot.Health <= 0, p.Health));
        Assert.Equal((1, 29), (s.Game.CountKill, s.Game.GeneralCountPlayers));
        Assert.True(bot.PhisicsBody.activeSelf && s.Game.DeadInfoObj.activeSelf);

        // Firing with an empty magazine starts a reload instead; the bar starts nearly full and
        // drains during the reload.
        pistol.AmmoCaseCount = 0;
        aim.OnPointerDown(Touch(-40));
        World.RunFrames(2);
        aim.OnPointerUp(Touch(-40));
        Assert.True(pistol.isReload);
        var bar = p.transform.Find("Canvas").GetChild(0).GetChild(1);
        Assert.True(bar.gameObject.activeSelf);
        Assert.InRange(bar.GetChild(0).GetComponent<Image>().fillAmount, 0.9f, 1f);
        World.RunSeconds(1.05f);
        // After 1.05 s the 5 spares fill the magazine, the reload ends and the slot text reads
        // 5/0.
        Assert.Equal((5, 0, false, false), (pistol.AmmoCaseCount, pistol.AmmoCount, pistol.isReload, bar.gameObject.activeSelf));
        Assert.Equal("5/0", p.WeaponsCasesUI[2].transform.GetChild(1).GetComponent<Text>().text);
    }

    [Theory]
    [InlineData(0, 30, 12, 18)]
    [InlineData(0, 7, 7, 0)]
    [InlineData(9, 5, 12, 2)]
    [InlineData(9, 2, 11, 0)]
    public void AReloadFillsTheMagazineFromTheSpares(int loaded, int spare, int nowLoaded, int nowSpare)
    {
        Match();
        Drop("Pistol", 0, spare);
        World.RunFrames(3);
        var pistol = Hand("Pistol");
        pistol.AmmoCaseCount = loaded;
        pistol.ReloadWeapon();
        World.RunSeconds(1.05f);
        Assert.Equal((nowLoaded, nowSpare), (pistol.AmmoCaseCount, pistol.AmmoCount));
    }

    [Fact]
    public void TheShotgunFiresFivePelletsAndBareHandsHit()
    {
        Match();
        // Putting mission 12 in the first active slot makes this kill count towards
        // MissionValue12.
        GlobalData.SelectedActiveMission[0] = 12;
        // With no weapon, a bot 1.2 to the left with 10 health dies from the bare-hand hit, and
        // the hit collider is off again three frames later.
        var bot = Bot(-1.2f, 10);
        World.RunFrames(2);
        p.gameObject.SendMessage("ShootEffect");
        World.RunFrames(3);
        Assert.Equal((true, 1, 1), (bot.Health <= 0, s.Game.CountKill, PlayerPrefs.GetInt("MissionValue12")));
        Assert.False(p.HitCollider.enabled);

        Drop("Shotgun", 0, 5);
        World.RunFrames(3);
        bot = Bot(-3);
        p.gameObject.SendMessage("ShootEffect");
        World.RunFrames(1);
        // The shotgun fires five bullets at once. Scale 1 is the left-facing sign, matching the
        // bot at -3, which loses over 20 health within five frames.
        var pellets = Object.FindObjectOfType<Bullet_Shotgun>();
        Assert.True(pellets.isPlayer);
        Assert.Equal((1f, 5), (pellets.transform.localScale.x, World.Live().Count(g => g.GetComponent<BulletManager>() != null)));
        World.RunFrames(5);
        Assert.True(bot.Health < 80);
    }

    [Fact]
    public void ChangingWeaponsEndsReloadsAndEmptySlotsLeaveBareHands()
    {
        Match();
        Drop("Pistol", 0, 20);
        World.RunFrames(3);
        Hand("Pistol").AmmoCaseCount = 3;
        p.ReloadWeapon();
        // Switching to the empty slot 1 mid-reload ends the reload and leaves bare hands: no
        // current weapon and type 0, with the pistol shown on the back.
        p.ChangeWeapon(1);
        Assert.False(Hand("Pistol").isReload || Hand("Pistol").gameObject.activeSelf);
        Assert.Equal((null, 0), (p.CurrentWeapon, p.numberTypeWeapon));
        Assert.True(p.Bags[0].Find("Pistol").gameObject.activeSelf);

        // With a free slot current, a new Ak47 goes straight into the hand as type 2.
        Drop("Ak47", 0, 20);
        World.RunFrames(3);
        Assert.Equal((p.WeaponsCase[3], 2, true), (p.CurrentWeapon, p.numberTypeWeapon, Hand("Ak47").gameObject.activeSelf));
        Drop("Shotgun", 0, 8);
        World.RunFrames(2);
        // The shotgun swaps out the Ak47 in hand, which becomes the last weapon lying in the
        // world; slot 0 gives the pistol as type 1 and slot 1 the shotgun as type 2.
        p.EquipObjButton();
        World.RunFrames(1);
        Assert.Equal((p.WeaponsCase[2], p.WeaponsCase[2], "Ak47"), (p.WeaponsEqipid[1], p.CurrentWeapon, s.Game.AllWeapons.Last().name));
        p.ChangeWeapon(0);
        Assert.Equal((p.WeaponsCase[1], 1), (p.CurrentWeapon, p.numberTypeWeapon));
        p.ChangeWeapon(1);
        Assert.Equal((p.WeaponsCase[2], 2), (p.CurrentWeapon, p.numberTypeWeapon));
        Assert.Equal((true, false), (p.Bags[0].Find("Pistol").gameObject.activeSelf, p.Bags[0].Find("Shotgun").gameObject.activeSelf));
    }

    [Fact]
    public void HealingTakesAKitUnlessThePlayerMoves()
    {
        Match();
        p.KitCount = 2;
        // At full health no kit is used, so mission 3 stays 0; at 40 health it counts at once and
        // the heal panel opens.
        p.HealthButton();
        Assert.Equal(0, PlayerPrefs.GetInt("MissionValue3"));
        p.Health = 40;
        p.HealthButton();
        Assert.Equal(1, PlayerPrefs.GetInt("MissionValue3"));
        World.RunFrames(2);
        Assert.True(p.PanelHealth.activeSelf);
        // One frame of movement cancels the heal: after 6 s health is still 40 and both kits
        // remain.
        p.GetComponent<Rigidbody2D>().velocity = new Vector2(1, 0);
        World.RunFrames(1);
        p.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        World.RunSeconds(6);
        Assert.Equal((40f, 2), (p.Health, p.KitCount));

        // A heal left undisturbed shows its fill near 0.05 to 0.13 at 5 s, and by 5.6 s health is
        // 100, one kit is spent and the panel is closed.
        p.HealthButton();
        World.RunSeconds(5);
        Assert.InRange(p.PanelHealth.GetComponent<Image>().fillAmount, 0.05f, 0.13f);
        World.RunSeconds(0.6f);
        Assert.Equal((100f, 1, false), (p.Health, p.KitCount, p.PanelHealth.activeSelf));
    }

    [Theory]
    [InlineData(1, 0, 50, 95, 0)]
    [InlineData(5, 0, 50, 75, 0)]
    [InlineData(5, 60, 50, 100, 35)]
    public void DamageIsCutAtLowLevelsAndArmourGoesFirst(int level, float armor, int hit, float health, float armorLeft)
    {
        Match(level);
        p.Armor = armor;
        p.Damage(hit, 1, Vector2.zero);
        Assert.Equal((health, armorLeft), (p.Health, p.Armor));
    }

    [Fact]
    public void DeathHandsTheBodyToPhysicsAndEndsTheMatch()
    {
        Match();
        // Two players remain, so this death ranks the player #2.
        s.Game.GeneralCountPlayers = 2;
        p.Health = 10;
        // A 40-point hit on 10 health kills: health shows 0, the body is swapped for the physics
        // body, the controller is disabled and the rigidbody turns static.
        p.Damage(40, 1, Vector2.zero);
        Assert.Equal(("0", false, true, false), (p.HealthText.text, p.Body.activeSelf, p.PhisicsBody.activeSelf, p.enabled));
        // The kill feed shows the player's own nickname.
        Assert.Equal(GlobalData.Nickname, s.Game.DeadInfoObj.transform.GetChild(0).GetChild(1).GetComponent<Text>().text);
        Assert.Equal(RigidbodyType2D.Static, p.GetComponent<Rigidbody2D>().bodyType);
        World.RunSeconds(0.55f);
        Assert.True(s.Game.GameOverWindow.activeSelf && s.Game.isPlayerDead);
        Assert.Equal(("#2", "你在上面 10!"), (s.Game.NumberTop.text, s.Game.Title.text));
        World.RunSeconds(1);
        int coins = int.Parse(s.Game.RewardCoin.text);
        // Second place pays under 10 coins on top of the 100 and leaves win mission 4 at 0.
        Assert.Equal((true, 100 + coins, 0), (coins < 10, PlayerPrefs.GetInt("Coin"), PlayerPrefs.GetInt("MissionValue4")));
    }
}
