// The host's part for the match scenes (Game, Tutorial) in the tests: levels named like the map's
// zones with their borders, exits and houses, the loot and weapon prefabs, the player with his
// hands, HUD and probes, the bot prefab, the map with its zones and dots, the camera rig, the
// windows GameManager uses, the tutorial panel and the ad runner.
using static MainScene;

public class GameScene
{
    /// <summary>
    /// The player's probe masks are 1 &lt;&lt; these layers, so only colliders that Box puts on
    /// these layers are seen by the weapon, ground and ammo probes.
    /// </summary>
    public const int WeaponLayer = 8, GroundLayer = 9, AmmoLayer = 10;
    /// <summary>
    /// The 16 zones form a 4×4 grid: the letter is the column A–D and the digit the row 1–4.
    /// MakeLevel and MakeMap read a zone's grid position from these two characters.
    /// </summary>
    public static readonly string[] Zones = { "A1", "A2", "A3", "A4", "B1", "B2", "B3", "B4", "C1", "C2", "C3", "C4", "D1", "D2", "D3", "D4" };
    public static readonly string[] WeaponNames = { "Bat", "Pistol", "Shotgun", "Ak47", "Sniper" };
    /// <summary>
    /// Parallel to WeaponNames: Bat is type 0, Pistol type 1, and Shotgun, Ak47 and Sniper type 2.
    /// </summary>
    static readonly int[] weaponTypes = { 0, 1, 2, 2, 2 };

    public GameManager Game;
    public PlayerController Player;
    public MapManager Map;
    public PathManager Path;
    public CameraManager Camera;
    public TutorialManager Tutorial;
    /// <summary>
    /// Prefabs keyed by weapon name and by loot name.
    /// </summary>
    public Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// A layer of 0 keeps the object's current layer instead of setting layer 0.
    /// </summary>
    public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger, int layer = 0)
    {
        var box = go.AddComponent<BoxCollider2D>();
        (box.size, box.isTrigger, go.layer) = (new Vector2(w, h), trigger, layer == 0 ? go.layer : layer);
        return box;
    }

    /// <summary>
    /// Sets the local position with z 0 and returns the object so calls can be chained.
    /// </summary>
    public static GameObject At(GameObject go, float x, float y = 0)
    {
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>A weapon as it lies on the floor, or as it is held when a hand is given.</summary>
    public static WeaponManager Weapon(string name, Transform parent, int ammo, PlayerController hand = null)
    {
        // Without a parent the weapon becomes a prefab. With a parent it becomes a child that is
        // active only when lying on the floor, since a held weapon is made inactive. A name
        // outside WeaponNames gives index -1 and throws.
        var go = parent == null ? World.Prefab(name) : Obj(name, parent, hand == null);
        var w = go.AddComponent<WeaponManager>();
        int type = weaponTypes[Array.IndexOf(WeaponNames, name)];
        (w.WeaponType, w.Damage, w.ShootDelay, w.MaxAmmoCase, w.ReloadDelay, w.AmmoCount) = (type, new[] { 20, 30 }, 0.3f, type == 0 ? 0 : 12, 1, ammo);
        go.AddComponent<AudioSource>();
        if (hand == null)
        {
            // A weapon on the floor falls with a rigidbody and sits on the weapon layer, where
            // hand probes can find it.
            go.AddComponent<Rigidbody2D>();
            Box(go, 0.6f, 0.3f, false, WeaponLayer);
            return w;
        }
        (w.isEqipid, w.isPlayerWeapon, w.pController, w.anim) = (true, true, hand, hand.GetComponent<Animator>());
        if (type == 0) return w;
        // Only guns get a hidden muzzle sprite and a fire point 1 unit behind and 0.5 up.
        Obj("Muzzle", go.transform).AddComponent<SpriteRenderer>().color = Color.clear;
        w.Firepos = At(Obj("Firepos", go.transform), -1, 0.5f).transform;
        return w;
    }

    /// <summary>
    /// Creates a prefab through World and lets the caller add its parts.
    /// </summary>
    static GameObject Prefab(string name, Action<GameObject> make)
    {
        var go = World.Prefab(name);
        make(go);
        return go;
    }

    public static GameScene Build(int stage = 3, string level = "B2")
    {
        var s = new GameScene();
        // Stage 3 or above loads the Game scene and lower stages load Tutorial; the extra frame
        // lets the load finish before objects are added.
        UnityEngine.SceneManagement.SceneManager.LoadScene(stage >= 3 ? "Game" : "Tutorial");
        World.RunFrames(1);
        // The root stays inactive until everything below is wired, and is activated only at the
        // end of Build.
        var root = Obj("Scene", null, false).transform;
        var ui = Obj("Canvas", root).transform;
        var minimap = Obj("MiniMap", ui);

        // Bullets are triggers with no gravity, and the shotgun pellet prefab spawns copies of
        // this bullet.
        var bullet = Prefab("Bullet", b => { b.AddComponent<BulletManager>(); b.AddComponent<Rigidbody2D>().gravityScale = 0; Box(b, 0.2f, 0.2f, true); });
        var pellets = Prefab("BulletShotgun", b => b.AddComponent<Bullet_Shotgun>().Bullet = bullet);
        var blood = World.Prefab("Blood");
        // Floor weapon prefabs each carry 10 rounds.
        foreach (var name in WeaponNames) s.Prefabs[name] = Weapon(name, null, 10).gameObject;
        foreach (var name in new[] { "pistol ammo", "shotgun ammo", "AK47 ammo", "sniper ammo", "Kit", "Armor" })
            s.Prefabs[name] = Prefab(name, a => Box(a, 0.4f, 0.4f, true, AmmoLayer));

        var game = s.Game = Obj("GameManager", root).AddComponent<GameManager>();
        game.AllFlags = Flags.Select(f => new Sprite(f)).ToList();
        game.GeneralCountPlayers = 30;
        game.CountWave = 1;
        // Loot holds six pick-ups followed by the five weapons.
        game.Loots = new[] { "pistol ammo", "shotgun ammo", "AK47 ammo", "sniper ammo", "Kit", "Armor", "Pistol", "Bat", "Shotgun", "Ak47", "Sniper" }
            .Select(n => s.Prefabs[n]).ToArray();
        // Only in a tutorial stage does the chosen level start active; in the Game scene all 16
        // start inactive.
        game.AllLevels = Zones.Select(z => MakeLevel(z, root, stage < 3 && z == level)).ToList();
        var house = Obj("house", root, false);
        // The inactive house holds one trigger named after the level, offset one unit to the
        // right, and a loot spot at (2, -1.3).
        var back = Box(At(Obj(level, house.transform), 3), 1, 3, true);
        back.offset = new Vector2(1, 0);
        back.gameObject.AddComponent<TravelTrigger>();
        At(Obj("Loot", house.transform), 2, -1.3f);
        game.AllHouses = new List<GameObject> { house };

        game.BlackPanel = Ui<Animator>("BlackPanel", ui);
        game.BluePanel = Ui<Image>("BluePanel", ui);
        game.CountKillsText = Ui<Text>("Kills", ui);
        (game.InputPlayer, game.AllButtonsUi) = (Obj("Input", ui), Obj("Buttons", ui));
        var travel = Obj("Travel", ui).transform;
        (game.TravelButton, game.TravelButtonHouse) = (Obj("TravelButton", travel, false), Obj("HouseButton", travel, false));
        game.ArrowsPath = Enumerable.Range(0, 3).Select(i => Obj("Arrow" + i, ui, false)).ToArray();
        game.UiTimer = Ui<Text>("Timer", ui);
        game.UiTimer.gameObject.AddComponent<Animator>();
        game.GeneralCountPlayersText = Ui<Text>("Players", ui);
        game.DeadInfoObj = Obj("DeadInfo", ui, false);
        var info = Obj("Line", game.DeadInfoObj.transform).transform;
        Ui<Image>("Flag", info);
        Ui<Text>("Name", info);
        game.GameOverWindow = Obj("GameOver", ui, false);
        game.SettingWindows = Ui<Animator>("Setting", ui, false).gameObject;
        (game.Nickname, game.Title, game.CountKillsGameOver, game.NumberTop, game.RewardCoin) =
            (Ui<Text>("Nick", ui), Ui<Text>("Title", ui), Ui<Text>("KillsOver", ui), Ui<Text>("Top", ui), Ui<Text>("Coins", ui));
        game.VideoRewardedButton = Obj("VideoReward", ui);

        // The floor is 200 wide and 2 high at y -2.5, so its top is at -1.5, where the feet probe
        // and the bottom of each body sit.
        var floor = Box(At(Obj("Floor", root), 0, -2.5f), 200, 2, false, GroundLayer);
        floor.tag = "Floor";
        var player = s.Player = MakePlayer(At(Obj("PlayerRoot", root), 0).transform, ui, bullet, pellets, blood, s.Prefabs);
        // The player starts 10 units left of the root.
        player.transform.localPosition = new Vector3(-10, 0);

        var rig = s.Camera = Obj("CameraRig", root).AddComponent<CameraManager>();
        var cam = Obj("Camera", rig.transform).AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<Animator>();

        s.Tutorial = root.gameObject.AddComponent<TutorialManager>();
        // The tutorial panel, its text and ten hints start hidden.
        s.Tutorial.TutorialObj = Kids(Obj("Tutorial", ui, false), 3);
        s.Tutorial.TutorialText = Ui<Text>("Text", s.Tutorial.TutorialObj.transform);
        s.Tutorial.OtherObj = Enumerable.Range(0, 10).Select(i => Obj("Hint" + i, ui, false)).ToArray();
        Obj("Admob", root).AddComponent<Admob_Runner>().ImageADS = Ui<Image>("ADS", ui).rectTransform;

        // The map uses the player's transform, and the bot uses the player's weapon prefabs, so
        // both are built after the player.
        MakeMap(s, minimap, ui);
        game.BotObj = MakeBot(s, bullet, pellets, blood);
        // The stage is stored before activation so that components read it when they start.
        GlobalData.TutorialStage = stage;
        root.gameObject.SetActive(true);
        return s;
    }

    static GameObject MakeLevel(string zone, Transform root, bool active)
    {
        var level = Obj(zone, root, active);
        var ground = Obj("Ground", level.transform);
        var loot = Obj("Loot", ground.transform);
        At(Obj("Spot", loot.transform), 5, -1.3f);
        // For example, "B2" gives col 1 and row 1. Its exits lead west to A2 at x -20, east to C2
        // at x 20, and to B1 at x -8 and B3 at x 8.
        int col = zone[0] - 'A', row = zone[1] - '1';
        void Exit(string to, float x, float offset)
        {
            // A west or east exit past the grid is named West or East and becomes a solid wall
            // without a TravelTrigger. At the top and bottom rows no exit is made.
            bool edge = !Zones.Contains(to);
            var exit = Box(At(Obj(to, level.transform), x), 1, 3, !edge);
            exit.offset = new Vector2(offset, 0);
            // The entry point sits 3 units inside the exit, opposite its offset: x 3 for offset -1
            // and x -3 for offset 1. A row exit's entry stays on the exit.
            At(Obj("Entry", exit.transform), offset == 0 ? 0 : -3 * offset);
            if (!edge) exit.gameObject.AddComponent<TravelTrigger>();
        }
        Exit(col > 0 ? "" + (char)('A' + col - 1) + zone[1] : "West", -20, -1);
        Exit(col < 3 ? "" + (char)('A' + col + 1) + zone[1] : "East", 20, 1);
        if (row > 0) Exit("" + zone[0] + (char)(zone[1] - 1), -8, 0);
        if (row < 3) Exit("" + zone[0] + (char)(zone[1] + 1), 8, 0);
        // The door to the house is a trigger named "0", tagged so that travel can tell it apart
        // from the zone exits.
        var door = Box(At(Obj("0", level.transform), 4), 1, 3, true);
        door.tag = "Travel house trigger";
        door.gameObject.AddComponent<TravelTrigger>();
        return level;
    }

    static PlayerController MakePlayer(Transform root, Transform ui, GameObject bullet, GameObject pellets, GameObject blood, Dictionary<string, GameObject> prefabs)
    {
        var go = Obj("Player", root);
        go.tag = "Player";
        var p = go.AddComponent<PlayerController>();
        Body(go);
        (p.Health, p.Bullet, p.BulletShotgun, p.ParticleBlood, p.ParticleExtraBlood) = (100, bullet, pellets, blood, blood);
        // The player holds all five weapons with 0 rounds. Only the bat, pistol and shotgun fill
        // the three weapon slots, and there are two equipped slots.
        p.WeaponsCase = WeaponNames.Select(n => Weapon(n, go.transform, 0, p).gameObject).ToList();
        p.PrefabWeapons = WeaponNames.Select(n => prefabs[n]).ToList();
        p.Weapons = p.WeaponsCase.Take(3).ToArray();
        p.WeaponsEqipid = new GameObject[2];
        p.Armors = new[] { Obj("Vest", go.transform, false) };
        var bag = Obj("Bag", go.transform).transform;
        foreach (var n in WeaponNames) Obj(n, bag, false);
        p.Bags = new[] { bag };
        p.Body = Obj("Body", go.transform);
        p.PhisicsBody = Obj("PhisicsBody", go.transform, false);
        var dead = p.PhisicsBody.AddComponent<DeadScript>();
        (dead.rBody, dead.Legs) = (p.PhisicsBody.AddComponent<Rigidbody2D>(), new Rigidbody2D[0]);
        p.DragButton = Obj("Drag", ui, false);
        p.TriggerWeapon = At(Obj("HandProbe", go.transform), 0, -1).transform;
        // The hand probe sits 1 unit down and the feet probe 1.5 down, at the bottom of the body
        // capsule.
        p.TriggerGround = At(Obj("FeetProbe", go.transform), 0, -1.5f).transform;
        (p.WatsIsWeapon, p.WatsIsGround, p.WatsIsAmmo) = (1 << WeaponLayer, 1 << GroundLayer, 1 << AmmoLayer);
        p.HitCollider = Hit(go.transform, "Hand", true);
        p.HitWeaponCollider = Hit(go.transform, "BatHit", true);
        p.BagSprites = new[] { new Sprite("bag empty"), new Sprite("bag half"), new Sprite("bag full") };
        p.BagImage = Ui<Image>("Bag", ui);
        p.ArmorText = Ui<Text>("Armor", ui);
        p.UIEqipAmmoObj = Prefab("Picked", a => { Ui<Image>("Icon", a.transform); Ui<Text>("Text", a.transform); });
        // The six weapon boxes are "Empty" followed by each weapon name, and only the empty one
        // starts shown.
        p.WeaponsCasesUI = new[] { "Empty" }.Concat(WeaponNames).Select(n => Kids(Ui<Image>(n + "Case", ui, false).gameObject, 1)).ToArray();
        foreach (var c in p.WeaponsCasesUI) Ui<Text>("Ammo", c.transform);
        p.WeaponsCasesUI[0].SetActive(true);
        p.HealthText = Ui<Text>("Health", ui);
        var canvas = Obj("Canvas", go.transform);
        p.CanvasTransform = canvas.transform;
        var panel = Kids(Obj("Panel", canvas.transform), 1);
        var reload = Obj("Reload", panel.transform, false);
        Ui<Image>("Fill", reload.transform);
        p.PlayerName = Ui<Text>("Name", panel.transform);
        p.FlagImage = Ui<Image>("Flag", panel.transform);
        p.ButtonHealth = Kids(Obj("HealthButton", ui, false), 1);
        p.KitCountText = Ui<Text>("Kits", ui);
        p.PanelHealth = Ui<Image>("HealPanel", ui, false).gameObject;
        p.PanelHealthText = Ui<Text>("Time", Obj("Frame", p.PanelHealth.transform).transform);
        var hud = Obj("Hud", ui).transform;
        p.FlagMainUI = Ui<Image>("Flag", Obj("Top", hud).transform);
        p.TextMainUI = Ui<Text>("Name", hud);
        p.ammoSprite = Enumerable.Range(0, 6).Select(i => new Sprite("ammo" + i)).ToArray();
        (p.ReloadPanel, p.ReloadButton) = (Obj("ReloadPanel", ui, false), Obj("ReloadButton", ui, false));
        p.ButtonsChangeWeapon = new[] { Obj("Slot0", ui), Obj("Slot1", ui, false) };
        p.DamagePanel = Ui<Animator>("Damage", ui);
        return p;
    }

    /// <summary>A fighter's body: rigidbody, animator and the standing capsule, its feet at y -1.5.</summary>
    static void Body(GameObject go)
    {
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<Animator>();
        var body = go.AddComponent<CapsuleCollider2D>();
        (body.size, body.offset) = (new Vector2(0.5f, 2.76f), new Vector2(0, -0.12f));
    }

    static Collider2D Hit(Transform owner, string name, bool isPlayer)
    {
        // A disabled trigger 0.8 to the left, dealing 10 or 20 damage; the owner turns it on for a
        // blow.
        var hit = Box(At(Obj(name, owner), -0.8f), 0.8f, 1, true);
        hit.enabled = false;
        var manager = hit.gameObject.AddComponent<HitManager>();
        (manager.Damage, manager.isPlayer) = (new[] { 10, 20 }, isPlayer);
        hit.gameObject.AddComponent<AudioSource>();
        return hit;
    }

    static void MakeMap(GameScene s, GameObject minimap, Transform ui)
    {
        var map = s.Map = minimap.AddComponent<MapManager>();
        var mask = Obj("Mask", Obj("Frame", map.transform).transform);
        map.MaskComponent = mask.AddComponent<Mask>();
        map.Map = Obj("Map", mask.transform).transform;
        map.GrayPanel = Ui<Animator>("Gray", ui);
        map.materialFromLine = new[] { new Material("open"), new Material("closed") };
        map.Player = s.Player.transform;
        map.playerPoint = Obj("PlayerPoint", map.Map).transform;
        map.ImagePlayer = Ui<Image>("PlayerMark", ui).transform;
        map.ImageTarget = Ui<Image>("TargetMark", ui, false).transform;
        map.SpriteDeadPlayer = new Sprite("dead");
        map.Compas = Ui<Image>("Compas", ui).transform;
        Obj("Needle", map.Compas);

        var path = s.Path = map.gameObject.AddComponent<PathManager>();
        // One line renderer is shared by the map and the path.
        path.Line = map.Line = Obj("Line", map.Map, false).AddComponent<LineRenderer>();
        (path.Player, path.Target, path.DorCurrentPath) = (map.playerPoint, Obj("Target", map.Map, false), Obj("Route", map.Map).transform);
        path.ContainerBox = Zones.Select(z =>
        {
            var box = Ui<Image>(z, map.Map).gameObject;
            box.AddComponent<Animator>();
            // Boxes are placed on a 512-unit square. Column A is at x -256 and D at 256; row 1 is
            // at y 256 and row 4 at -256. Each box has three dots at -50, 0 and 50.
            At(box, -256 + (z[0] - 'A') * 512 / 3f, 256 - (z[1] - '1') * 512 / 3f);
            var dots = Obj("Dots", box.transform).transform;
            for (int i = 0; i < 3; i++) At(Obj("Dot" + i, dots), -50 + 50 * i);
            box.AddComponent<NeighborManager>();
            return box;
        }).ToList();
        // Neighbours are the boxes whose names differ by one step in exactly one character. For
        // example, B2 gets A2, C2, B1 and B3.
        foreach (var box in path.ContainerBox)
            box.GetComponent<NeighborManager>().Neighbor = path.ContainerBox
                .Where(o => Math.Abs(o.name[0] - box.name[0]) + Math.Abs(o.name[1] - box.name[1]) == 1).ToList();
    }

    static GameObject MakeBot(GameScene s, GameObject bullet, GameObject pellets, GameObject blood)
    {
        // The controller sits on the child "Enemy" of the "Bot" root, which is why the tests move
        // the bot through transform.parent.
        var bot = World.Prefab("Bot");
        var go = Obj("Enemy", bot.transform);
        go.tag = "Enemy";
        var e = go.AddComponent<EnemyController>();
        Body(go);
        (e.Health, e.Bullet, e.BulletShotgun, e.ParticleBlood, e.ParticleExtraBlood) = (100, bullet, pellets, blood, blood);
        e.AllWeapons = WeaponNames.Select(n => Weapon(n, go.transform, 30, s.Player).gameObject).ToList();
        // The bot's five weapons carry 30 rounds each, are marked as non-player weapons and
        // animate with the bot's own animator.
        foreach (var w in e.AllWeapons) (w.GetComponent<WeaponManager>().isPlayerWeapon, w.GetComponent<WeaponManager>().anim) = (false, go.GetComponent<Animator>());
        e.PrefabWeapons = s.Player.PrefabWeapons;
        // The three weapon slots start empty.
        e.Weapons = new GameObject[3];
        e.ArmorsObj = new[] { Obj("Vest", go.transform, false) };
        e.Body = Obj("Body", go.transform);
        e.PhisicsBody = Obj("PhisicsBody", go.transform, false);
        var dead = e.PhisicsBody.AddComponent<DeadScript>();
        (dead.rBody, dead.Legs) = (e.PhisicsBody.AddComponent<Rigidbody2D>(), new Rigidbody2D[0]);
        e.CanvasTransform = Obj("Canvas", go.transform).transform;
        (e.PlayerName, e.FlagImage) = (Ui<Text>("Name", e.CanvasTransform), Ui<Image>("Flag", e.CanvasTransform));
        e.HitCollider = Hit(go.transform, "Hand", false);
        e.HitWeaponCollider = Hit(go.transform, "BatHit", false);
        (e.BagHandle, e.BagPistol, e.BagMashinegun) = (Bag(go, "BagHandle", "Bat"), Bag(go, "BagPistol", "Pistol"), Bag(go, "BagGun", "Shotgun", "Ak47", "Sniper"));
        e.TriggerWeapon = At(Obj("HandProbe", go.transform), 0, -1).transform;
        e.WatsIsWeapon = 1 << WeaponLayer;
        // Each of the ten body parts gets ten inactive skins. The eyes start active, and the tests
        // read a hidden eyes object as a skinned bot.
        GameObject[] Skins(string part) => Enumerable.Range(0, 10).Select(i => Obj(part + i, go.transform, false)).ToArray();
        (e.HeadSkin, e.BodySkin, e.RightHandSkin, e.RightHandmSkin, e.LeftHandSkin) = (Skins("Head"), Skins("Body"), Skins("RHand"), Skins("RHandm"), Skins("LHand"));
        (e.LeftHandmSkin, e.RightLegSkin, e.RightLegmSkin, e.LeftLegSkin, e.LeftLegmSkin) = (Skins("LHandm"), Skins("RLeg"), Skins("RLegm"), Skins("LLeg"), Skins("LLegm"));
        e.EyesObj = Obj("Eyes", go.transform);
        return bot;
    }

    static Transform Bag(GameObject owner, string name, params string[] weapons)
    {
        var bag = Obj(name, owner.transform).transform;
        foreach (var w in weapons) Obj(w, bag, false);
        return bag;
    }
}
