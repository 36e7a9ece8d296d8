/*
 * Drives one computer-controlled fighter in a 2D side view: it picks a target, moves, attacks,
 * takes damage, dies and drops loot. Awake adds the bot to the GameManager's shared AllBots list
 * and Death removes it. Other bots read that list to pick their targets, so a missing entry hides
 * a bot from everyone. Each Update runs a fixed pipeline. Ai_Manager acts on the Target chosen in
 * the previous frame, then the three target methods choose a new one. Attack, animation and
 * movement follow, and RemoveTarget clears references to bots or pickups that are gone. Weapons
 * are tracked as slots: typeWeapon indexes Weapons, the bag transforms and the AI decision tables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour
{

    /// <summary>
    /// Held weapon objects on this bot, matched by GameObject name; StartWeapon, Start and EquipObj
    /// activate one of them as the current weapon.
    /// </summary>
    [Header("Weapons")]
    public List<GameObject> AllWeapons = new List<GameObject>();

    /// <summary>
    /// Drop prefabs, looked up by name in LootGenerate; each held weapon needs a prefab with the
    /// same name or the drop has nothing to spawn.
    /// </summary>
    public List<GameObject> PrefabWeapons = new List<GameObject>();
    /// <summary>
    /// Armor absorbs all damage while above zero, and only then does Health drop (see Damage).
    /// </summary>
    public float Health, Armor;
    public float MaxMoveSpeed;

    /// <summary>
    /// typeWeapon is this bot's slot index (0 melee, 1 pistol, 2 machine gun, going by the bags in
    /// ChangeWeapon); typeWeaponEnemy is the current target's slot, copied each frame in
    /// Ai_Manager.
    /// </summary>
    public int typeWeapon, typeWeaponEnemy;
    public GameObject Target;
    public GameObject Body, PhisicsBody;
    /// <summary>
    /// Armor visuals, shown only while Armor &gt; 0.
    /// </summary>
    public GameObject[] ArmorsObj;
    public GameObject ParticleBlood, ParticleExtraBlood;
    /// <summary>
    /// CurrentWeapon is null when the bot fights bare-handed; many branches below switch on that.
    /// </summary>
    public WeaponManager CurrentWeapon, CurrentWeaponEnemy;

    /// <summary>
    /// Melee hit boxes, enabled for 0.4 s by HitCorountine: HitCollider for fists,
    /// HitWeaponCollider for a held melee weapon.
    /// </summary>
    public Collider2D HitCollider;
    public Collider2D HitWeaponCollider;

    public GameObject Bullet, BulletShotgun;

    public Transform CanvasTransform;
    public Text PlayerName;
    public Image FlagImage;
    /// <summary>
    /// One slot per weapon type, indexed by typeWeapon; a slot keeps its weapon after a switch, so
    /// LootGenerate can drop several weapons.
    /// </summary>
    public GameObject[] Weapons;

    /// <summary>
    /// Bag children are stowed copies of weapons, activated by name in ChangeWeapon when a slot
    /// stops being the active one.
    /// </summary>
    [Header("Bags")]
    public Transform BagHandle;
    public Transform BagPistol, BagMashinegun;
    [Header("Layer mask")]
    public Transform TriggerWeapon;
    /// <summary>
    /// Layers counted as pickups for the 0.5-unit overlap test in DetectWeaponManager.
    /// </summary>
    public LayerMask WatsIsWeapon;

    /// <summary>
    /// Parallel skin arrays indexed by numberSkin; each array must hold an element at every index
    /// SkinManager can pick (0, 5, 7, 9).
    /// </summary>
    [Header("Skin manager")]
    public GameObject[] HeadSkin;
    public GameObject[] BodySkin, RightHandSkin, RightHandmSkin, LeftHandSkin, LeftHandmSkin, RightLegSkin, RightLegmSkin, LeftLegSkin, LeftLegmSkin;
    public GameObject EyesObj;

    // Объект игрока
    /// <summary>
    /// Индентификаторы
    /// </summary>
    GameObject PlayerObj, TargetEnemy, TargetWeapon;
    /// <summary>
    /// Component references filled in Start, except gManager, which Awake sets so it exists before
    /// any Start runs.
    /// </summary>
    Animator anim;
    Rigidbody2D rBody;
    CapsuleCollider2D MainCollider;
    GameManager gManager;
    // Таймеры
    private float timerJump = 2, timeHit, waitAnimShoot;
    // переменная для отображения скорости в аниматоре
    private float velocityMagnitude, randomShootDelay;
    // Bool'оны
    private bool isGround = true, isWalkBack, isWeapon, isRunOut, isSit, isDeath, OnlySit = true; // Возможность прыжка, Анимация идти назад
    /// <summary>
    /// Public so other scripts can read it; Ai_Manager sets it every frame a target exists, and
    /// RemoveTarget clears it when the enemy target dies.
    /// </summary>
    public bool isAttack;
    // Перечисление
    private int typeMoved, randomWeapon, numberSkin = -1;

    /// <summary>
    /// Name stems for GenerateNameAndFlag; a three-digit suffix is appended to each.
    /// </summary>
    private string[] allNames = { "Mendi", "Skeni", "Hanan", "Arnda", "Beoni", "Iarin", "Zamoi", "Manni", "Winny", "Yreva", "Uilov", "Ainge", "Nelis", "Ekoti", "Ofela", "Usite", "Eyorr", "Gesem", "Zilen", "Gahar", "Qakar", "Kache", "Dannd", "Obrin", "Xinen", "Onema", "Lbara", "Holav", "Benan", "Izahe", "Holek", "Erril", "Benta", "Quroa", "Pelvo", "Xiema", "Reval", "Rarel", "Cithe", "Kalel", "Jando", "Waris", "Geyko", "Iaven", "Yikaa", "Celol", "Dissi", "Frwea", "Laito", "Felyu" };

    /// <summary>
    /// Registration happens in Awake rather than Start so every bot is in AllBots before any bot
    /// runs TargetEnemyManager.
    /// </summary>
    private void Awake()
    {
        gManager = FindObjectOfType<GameManager>();
        gManager.AllBots.Add(gameObject);

    }
    /// <summary>
    /// Sets up components and picks a starting loadout. Past tutorial stage 3 the loadout comes
    /// from StartWeapon; at stage 0 it comes from the tutorial step. randomWeapon (0–2) is rolled
    /// first because StartWeapon reads it.
    /// </summary>
    void Start()
    {
        // Ипортируем переменные
        anim = GetComponent<Animator>();
        rBody = GetComponent<Rigidbody2D>();
        PlayerObj = GameObject.FindGameObjectWithTag("Player");
        MainCollider = GetComponent<CapsuleCollider2D>();

        // Выбор рандомного оружия
        randomWeapon = Random.Range(0, 3);

        // Стартовое оружие зависит от этапа обучения
        if (GlobalData.TutorialStage >= 3)
        {
            // Stages 1 and 2 fall through both branches, so the bot starts unarmed.
            StartWeapon();
        }
        else if (GlobalData.TutorialStage == 0)
        {
            // At step 4 the bot gets AllWeapons[1] and at step 8 AllWeapons[2], both in slot 1;
            // any other step leaves it unarmed.
            int tutorialStep = FindObjectOfType<TutorialManager>().step;
            if (tutorialStep == 4)
            {
                // The slot is filled before ChangeWeapon so that the stowing logic sees the right
                // contents; ChangeWeapon(1) then sets typeWeapon from its default 0 to 1.
                Weapons[1] = AllWeapons[1];
                Weapons[1].SetActive(true);
                CurrentWeapon = Weapons[1].GetComponent<WeaponManager>();
                ChangeWeapon(1);
            }
            else if (tutorialStep == 8)
            {
                Weapons[1] = AllWeapons[2];
                Weapons[1].SetActive(true);
                CurrentWeapon = Weapons[1].GetComponent<WeaponManager>();
                ChangeWeapon(1);
            }
        }

        // Генерация рандомного имени и флага
        GenerateNameAndFlag();

        // Runs after the loadout, so a skin roll never touches weapon state.
        SkinManager();
    }
    /// <summary>
    /// The pickup overlap test runs at physics rate; Approach reads the isWeapon flag it sets in
    /// Update.
    /// </summary>
    private void FixedUpdate()
    {
        DetectWeaponManager();

    }
    /// <summary>
    /// Ai_Manager runs before the target methods, so movement and attack decisions use the Target
    /// chosen in the previous frame. On the first frame Target is null and the bot simply runs
    /// right.
    /// </summary>
    void Update()
    {
        // Определение цели ИИ
        Ai_Manager();
        
        // Выбор ближайшего приоритетного (определенный на типам оружия) игрока
        TargetEnemyManager();
        
        // Выбор ближайшего приоритетного (определенный на типам оружия) оружия из кольцевого триггера, который привязанный к игроку
        TargetWeaponManager();
        
        // Определение наиболее лучшего игрока или оружия в зависимости от типа
        TargetManager();
        
        // The muzzle flash fades before AttackManager can fire again. MovementManager runs last,
        // so it sees the velocity Ai_Manager set this frame and turns the bot to match.
        MuzzleFlashManager();
        AttackManager();
        AnimatorManager();
        MovementManager();

        // Обнуление таргета после определенной уничтожения игрока или подбора оружия
        RemoveTarget();

        // Скрипт кноторый контролирует броню
        ArmorsManager();

        // Изменение Колайдера после приседания
        MainCollider.offset = isSit ? new Vector2(0, -0.59f) : new Vector2(0, -0.12f);
        // The bottom edge of the capsule barely moves between poses. Standing, the bottom is at
        // -0.12 - 2.76/2 = -1.50; sitting, it is at -0.59 - 1.77/2 = -1.475. Crouching lowers only
        // the top.
        MainCollider.size = isSit ? new Vector2(0.5f, 1.77f) : new Vector2(0.5f, 2.76f);
    }
    // Скрипт случайного скина на боте
    private void SkinManager()
    {
        // roll is an int from 0 to 199.
        int roll = Random.Range(0, 200);
        // Traced: rolls 0–149 give -1 (no skin, 75%), 151–159 give 0, 161–174 give 5, 176–194 give
        // 7, and 150, 160, 175 and 195–199 give 9. For example, 170 gives 5 and 198 gives 9.
        numberSkin = roll < 150 ? -1 : roll <= 150 || roll >= 160 ? roll > 160 && roll < 175 ? 5 : roll > 175 && roll < 195 ? 7 : 9 : 0;

        // With a skin, every body-part array is switched on at that index and the eyes object is
        // hidden.
        if (numberSkin != -1)
        {
            HeadSkin[numberSkin].SetActive(true);
            BodySkin[numberSkin].SetActive(true);

            RightHandSkin[numberSkin].SetActive(true);
            LeftHandSkin[numberSkin].SetActive(true);
            RightLegSkin[numberSkin].SetActive(true);
            LeftLegSkin[numberSkin].SetActive(true);

            RightHandmSkin[numberSkin].SetActive(true);
            LeftHandmSkin[numberSkin].SetActive(true);
            RightLegmSkin[numberSkin].SetActive(true);
            LeftLegmSkin[numberSkin].SetActive(true);

            EyesObj.SetActive(false);
        }
    }
    // Генерация Имен
    private void GenerateNameAndFlag()
    {
        // The int overload of Random.Range excludes its upper bound, so the suffix is 0–998,
        // zero-padded to three digits (7 becomes "007"). A name looks like "Mendi007".
        PlayerName.text = allNames[Random.Range(0, allNames.Length)] + Random.Range(0, 999).ToString("000");
        // The flag is drawn from GameManager.AllFlags; Death passes the same sprite and name to
        // SpawnDeadInfo.
        FlagImage.sprite = gManager.AllFlags[Random.Range(0, gManager.AllFlags.Count)];
    }
    // Скрипт который показывает броню и BarScale над врагами
    private void ArmorsManager()
    {
        // The canvas is a child of the bot, so the parent's x flip would mirror the name and flag.
        // Giving the canvas the same sign cancels that: -1 × -0.05 = +0.05 in world scale.
        CanvasTransform.localScale = new Vector2(transform.localScale.x > 0 ? 0.05f : -0.05f, 0.05f);

        // Отключение обьектов если у врага нет брони
        for (int i = 0; i < ArmorsObj.Length; i++)
        {
            // Runs every frame, so armor pieces disappear on the first frame Armor reaches zero or
            // below.
            ArmorsObj[i].SetActive(Armor > 0);
        }
    }
    // Скрипт который выбирает стартовое оружие для врага по типу волны
    private void StartWeapon()
    {
        // SessionTime picks the tier. Below 30, randomWeapon 2 gives a melee weapon in slot 0, 1
        // gives a pistol-slot weapon, and 0 leaves the bot unarmed. A SessionTime of exactly 30 or
        // exactly 100 matches no branch, so the bot gets nothing.
        if (gManager.SessionTime < 30)
        {
            if (randomWeapon == 2)
            {

                Weapons[0] = AllWeapons[0];
                Weapons[0].SetActive(true);
                CurrentWeapon = Weapons[0].GetComponent<WeaponManager>();
                ChangeWeapon(0);
            }
            else if (randomWeapon == 1)
            {

                Weapons[1] = AllWeapons[1];
                Weapons[1].SetActive(true);
                CurrentWeapon = Weapons[1].GetComponent<WeaponManager>();
                ChangeWeapon(1);
            }
        }
        else if (gManager.SessionTime > 30 && gManager.SessionTime < 100)
        {
            // From 30 to 100, every bot gets AllWeapons[1] in slot 1.
            Weapons[1] = AllWeapons[1];
            Weapons[1].SetActive(true);
            CurrentWeapon = Weapons[1].GetComponent<WeaponManager>();
            ChangeWeapon(1);
        }
        else if (gManager.SessionTime > 100)
        {
            // Random.Range(2,5) is an int range, so the pick is AllWeapons index 2, 3 or 4; all of
            // them go in slot 2.
            Weapons[2] = AllWeapons[Random.Range(2,5)];
            Weapons[2].SetActive(true);
            CurrentWeapon = Weapons[2].GetComponent<WeaponManager>();
            ChangeWeapon(2);
            // There is a 3-in-10 chance of armor between 10 and 49; after wave 5 armor is always
            // 100.
            Armor = Random.Range(0, 10) < 3 ? Random.Range(10, 50) : 0;
            if(gManager.CountWave > 5)
            {
                Armor = 100;
            }
        }
    }
    /// <summary>
    /// isWeapon is true while any collider on the WatsIsWeapon layers overlaps a 0.5-radius circle
    /// at TriggerWeapon.
    /// </summary>
    void DetectWeaponManager()
    {
        // Метод который определяет, есть ли оружие рядом с врагом
        isWeapon = Physics2D.OverlapCircle(TriggerWeapon.position, 0.5f, WatsIsWeapon);
    }
    /// <summary>
    /// Damage goes entirely to armor while Armor &gt; 0, with no overflow. With Armor 5 and _damage
    /// 20, Armor becomes -15, Health is untouched, and the blood effect plays because armor is now
    /// spent. dir is the knockback direction passed on to the ragdoll, and isPlayer decides whether
    /// the kill counts for the player.
    /// </summary>
    public void Damage(int _damage, float dir, Vector2 pos, bool isPlayer)
    {

        if (Armor > 0)
        {
            Armor -= _damage;
        }
        else
        {
            Health -= _damage;
        }

        // The damage animation plays on every hit, including hits absorbed by armor.
        anim.Play("Damage");

        // Death has its own guard, so later lethal hits do not repeat the death sequence.
        if (Health <= 0)
        {
            Death(dir);
            // Only kills credited to the player increase CountKill and advance missions.
            if (isPlayer)
            {
                gManager.CountKill++;
                MissionChecker();
            }
            // Кровь 2
            Destroy(Instantiate(ParticleExtraBlood, pos, Quaternion.identity), 1);
        }
        else if (Armor <= 0)
        {
            // Blood appears only when the hit landed with no armor left; a lethal hit uses the
            // larger effect above instead. Both effects are destroyed after 1 second.
            Destroy(Instantiate(ParticleBlood, pos, Quaternion.identity), 1);
        }
    }

    /// <summary>
    /// Swaps the animated body for a physics ragdoll and removes the bot from every shared list.
    /// </summary>
    void Death(float dir)
    {
        if (!isDeath)
        {

            isDeath = true;
            // Decrements the shared player count once per bot, thanks to the isDeath flag.
            gManager.GeneralCountPlayers--;

            Body.SetActive(false);
            PhisicsBody.SetActive(true);
            CanvasTransform.gameObject.SetActive(false);
            // The main collider is disabled and the rigidbody made static, so the invisible root
            // no longer blocks or falls while the ragdoll flies.
            GetComponent<Collider2D>().enabled = false;
            // The ragdoll is pushed with 1500 × dir, so the sign of dir sets the side it is thrown
            // toward.
            PhisicsBody.GetComponent<DeadScript>().Damage(1500 * dir);
            rBody.bodyType = RigidbodyType2D.Static;
            // Removal from AllBots lets RemoveTarget on other bots notice this one is gone and
            // drop it as a target.
            gManager.AllBots.Remove(gameObject);
            gManager.SpawnDeadInfo(FlagImage.sprite, PlayerName.text);

            // Loot spawns before the component disables itself and before the parent is destroyed
            // 5 seconds later.
            LootGenerate();

            enabled = false;
            Destroy(transform.parent.gameObject, 5);
        }
    }

    /// <summary>
    /// Drops one pickup for every filled weapon slot, past tutorial stage 3 or at stage 0; stages 1
    /// and 2 drop nothing.
    /// </summary>
    void LootGenerate()
    {
        if (GlobalData.TutorialStage >= 3)
        {
            for (int i = 0; i < Weapons.Length; i++)
            {
                if (Weapons[i] != null)
                {
                    // The prefab is looked up by the held weapon's name, and the spawned copy
                    // takes the same name so that EquipObj can match it back to a held weapon.
                    GameObject go = Instantiate(PrefabWeapons.Find(gObj => gObj.name == Weapons[i].name), transform.position, Quaternion.identity);
                    go.name = Weapons[i].name;
                    // The throw is 200 ± 150 per axis, which is 50–349 with int Random.Range. The
                    // x part is opposite the bot's scale sign, so it lands on the side the bot
                    // faces under the convention in MovementManager.
                    go.GetComponent<Rigidbody2D>().AddForce(new Vector2(-transform.localScale.x * (200 + Random.Range(-150, 150)), transform.up.y * (200 + Random.Range(-150, 150))));
                    go.transform.SetParent(gManager.LevelIsCurrent.transform);
                }
            }
        }
        else if (GlobalData.TutorialStage == 0)
        {
            for (int i = 0; i < Weapons.Length; i++)
            {
                if (Weapons[i] != null)
                {
                    
                    GameObject go = Instantiate(PrefabWeapons.Find(gObj => gObj.name == Weapons[i].name), transform.position, Quaternion.identity);
                    // Tutorial drops are reset to 35 rounds of ammo.
                    go.GetComponent<WeaponManager>().AmmoCount = 35;
                    go.name = Weapons[i].name;
                    go.GetComponent<Rigidbody2D>().AddForce(new Vector2(-transform.localScale.x * (200 + Random.Range(-150, 150)), transform.up.y * (200 + Random.Range(-150, 150))));
                    go.transform.SetParent(gManager.LevelIsCurrent.transform);
                }
            }
        }
    }

    // Скрипт который управляет ссылками и анимацией игрока
    void AnimatorManager()
    {
        // velocityMagnitude is the absolute horizontal speed from MovementManager. "Wait" stays
        // true while a shot or punch pose timer is running.
        anim.SetBool("isBack", isWalkBack);
        anim.SetFloat("speed move", velocityMagnitude);
        anim.SetInteger("weapon type", typeWeapon);
        anim.SetBool("Wait", waitAnimShoot > 0);
        anim.SetBool("isSit", isSit);

    }
    /// <summary>
    /// Chooses TargetEnemy: the nearest other bot within 10 units, unless the player is closer.
    /// With only this bot registered, it is always the player.
    /// </summary>
    void TargetEnemyManager()
    {
        // Distances and bots are kept in parallel lists, so the index of the minimum distance
        // finds the matching bot.
        List<float> dist = new List<float>();
        List<GameObject> near = new List<GameObject>();
        // The choice is made again inside every loop pass; the last pass, which has seen every bot
        // within range, decides the result.
        if (gManager.AllBots.Count > 1)
        {
            for (int i = 0; i < gManager.AllBots.Count; i++)
            {
                // Self is skipped by reference.
                if (gManager.AllBots[i] != gameObject)
                {
                    // Создается список длин между вторым компонентом и компонентом игрока
                    if (Vector2.Distance(transform.position, gManager.AllBots[i].transform.position) < 10)
                    {

                        // Длины добавляются в список 
                        dist.Add(Vector2.Distance(transform.position, gManager.AllBots[i].transform.position));
                        // Example: bots at 3 and 7 units and the player at 5. The minimum is 3,
                        // and 3 < 5, so the bot at 3 wins.
                        near.Add(gManager.AllBots[i]);
                    }

                    //  Если список  список больше чем 0 
                    if (dist.Count > 0)
                    {
                        // Выбор короткой длины и присваиваем индекс для игрока
                        TargetEnemy = (Vector2.Distance(transform.position, near[dist.IndexOf(dist.Min())].transform.position) < Vector2.Distance(transform.position, PlayerObj.transform.position) ? near[dist.IndexOf(dist.Min())] : PlayerObj);
                    }
                    else
                    {
                        // When no other bot is within 10 units, the choice falls back to whichever
                        // of AllBots[0] and AllBots[1] is not this bot, compared with the player
                        // by distance alone.
                        TargetEnemy = (Vector2.Distance(transform.position, gManager.AllBots[gManager.AllBots[1] == gameObject ? 0 : 1].transform.position) < Vector2.Distance(transform.position, PlayerObj.transform.position) ? gManager.AllBots[gManager.AllBots[1] == gameObject ? 0 : 1] : PlayerObj);
                    }

                }

            }
        }
        else
        {
            // A lone bot always targets the player.
            TargetEnemy = PlayerObj;
        }
    }
    /// <summary>
    /// Picks the nearest active pickup and keeps it until RemoveTarget or EquipObj clears it, even
    /// if a nearer pickup appears later.
    /// </summary>
    void TargetWeaponManager()
    {
        // With no pickups at all, Target is set straight to the enemy; TargetManager runs next in
        // the same frame and may replace it.
        if (gManager.AllWeapons.Count > 0)
        {
            // Таргет не null то return оператор Return вызывающий остановку выполнения метода, 
            // в котором он использован, и возврат управления в метод, вызвавший данный метод
            if (TargetWeapon != null)
                return;

            // Inactive pickups are skipped, so hidden pickups are never chosen.
            List<float> dist = new List<float>();
            List<GameObject> active = new List<GameObject>();
            for (int i = 0; i < gManager.AllWeapons.Count; i++)
            {
                // Если компонент активен в ерархиии то выполнить
                if (gManager.AllWeapons[i].activeInHierarchy)
                {
                    // создается список длин между вторым компонентом и компонентом игрока
                    dist.Add(Vector2.Distance(transform.position, gManager.AllWeapons[i].transform.position));
                    active.Add(gManager.AllWeapons[i]);
                }
            }

            // Если список больше чем 0 и компонент активен в ерархиии то выполнить
            if (dist.Count > 0 && active[dist.IndexOf(dist.Min())].activeInHierarchy)
            {
                TargetWeapon = active[dist.IndexOf(dist.Min())];
            }
        }
        else
        {
            // Reached only when the shared pickup list is empty.
            Target = TargetEnemy;
        }
    }
    /// <summary>
    /// Decides between the enemy and the pickup by distance, then drops the player as a target when
    /// its PlayerController is disabled.
    /// </summary>
    void TargetManager()
    {

        // Если обьект не null
        if (TargetEnemy != null && TargetWeapon != null)
        {
            // Дистанция определяется между врагом и двумя компонентами оружия и игрока
            float toEnemy = Vector2.Distance(transform.position, TargetEnemy.transform.position);
            // Three distances: from this bot to the enemy, from this bot to the pickup, and from
            // the enemy to the pickup.
            float toWeapon = Vector2.Distance(transform.position, TargetWeapon.transform.position);
            float enemyToWeapon = Vector2.Distance(TargetEnemy.transform.position, TargetWeapon.transform.position);

            // The nearer of the two wins. Exactly equal distances assign nothing, so Target keeps
            // last frame's value.
            if (toEnemy < toWeapon)
            {
                Target = TargetEnemy;
            }
            else if (toWeapon < toEnemy)
            {
                // If the enemy is nearer the pickup than this bot, the bot goes for the enemy.
                // Example: toEnemy 6, toWeapon 3, enemyToWeapon 2 means the enemy is chosen.
                if (enemyToWeapon < toWeapon)
                {
                    Target = TargetEnemy;
                }
                else
                {
                    // An unarmed bot always takes a reachable pickup; an armed bot takes it only
                    // if its WeaponType is higher than the current weapon's.
                    if (CurrentWeapon == null)
                    {
                        // Нацеливаемся на вооружение
                        Target = TargetWeapon;

                    }
                    else
                    {
                        // Вооружение игрока лучше чем вооружение компонента, то идти к компоненту
                        if (CurrentWeapon.WeaponType < TargetWeapon.GetComponent<WeaponManager>().WeaponType)
                        {
                            Target = TargetWeapon;

                        }
                        else
                        {
                            Target = TargetEnemy;

                        }
                    }


                }

            }
        }
        else
        {
            // Тип игрока, если 0 то ударное, если 1 то стрелковое, если 2 то что либо
            switch (typeWeapon)
            {
                // Every weapon type prefers a pickup when one exists, so all three cases behave
                // the same; typeWeapon values outside 0–2 leave Target unchanged.
                case 0:
                    if (TargetWeapon != null)
                    {
                        Target = TargetWeapon;
                    }
                    else
                    {
                        Target = TargetEnemy;
                    }
                    break;
                case 1:
                    if (TargetWeapon != null)
                    {
                        Target = TargetWeapon;
                    }
                    else
                    {
                        Target = TargetEnemy;
                    }
                    break;
                case 2:
                    if (TargetWeapon != null)
                    {
                        Target = TargetWeapon;
                    }
                    else
                    {
                        Target = TargetEnemy;
                    }
                    break;
            }

        }

        // A disabled PlayerController makes the player an invalid target; with a null Target,
        // Ai_Manager sends the bot running right.
        if (Target == PlayerObj && !Target.GetComponent<PlayerController>().enabled)
        {
            Target = null;
        }
    }
    /// <summary>
    /// Drops targets whose objects have left the shared lists: bots removed in Death, pickups
    /// removed in EquipObj or elsewhere. The player is never dropped here.
    /// </summary>
    private void RemoveTarget()
    {
        // Если TargetEnemy не является null и не является PlayerObj. И если все мои Боты найдены не является null
        if (TargetEnemy != null && TargetEnemy != PlayerObj && gManager.AllBots.Find(x => x == TargetEnemy) == null)
        {
            // Если цель соответствует Target, мы удаляем цель
            if (Target == TargetEnemy)
            {
                // Target is cleared only if it pointed at the same object, so a pickup target
                // survives an enemy's death.
                Target = null;
            }
            // Удаляем TargetEnemy
            TargetEnemy = null;
            // Stopping the attack at once keeps AttackManager and Shoot from reading the stale
            // TargetEnemy.
            if (isAttack)
            {
                isAttack = false;
            }
        }
        // Если TargetWeapon является null. И если все My weapons оружие найдено не является null
        if (TargetWeapon != null && gManager.AllWeapons.Find(x => x == TargetWeapon) == null)
        {
            // Если цель соответствует Target, мы удаляем цель
            if (Target == TargetWeapon)
            {
                Target = null;
            }
            // Удаляем TargetWeapon
            TargetWeapon = null;
        }
    }
    /// <summary>
    /// Sets the speed cap and facing. The cap uses last frame's flags: 2 while walking back, 3
    /// while attacking, 4 otherwise. The velocities themselves are set in Ai_Manager, RunBack and
    /// Approach.
    /// </summary>
    void MovementManager()
    {
        // Переменная MaxMoveSpeed назначается в зависимости от состояния поведения
        MaxMoveSpeed = isWalkBack ? 2 : isAttack ? 3 : 4;


        // velocityMagnitude равен velocity.x; кодируется на скорость x
        velocityMagnitude = rBody.velocity.x;

        // Ограничения для скорости без декодировки
        if (velocityMagnitude < 0)
            velocityMagnitude = -velocityMagnitude;

        // Если isSit истина и скорость больше 0.5f, то бот встает
        if (isSit)
            isSit = !(velocityMagnitude > 0.5f);

        // Если есть оружие, присвоить ход
        if (CurrentWeapon != null)
        {
            // Если isRunOut является false.
            if (!isRunOut)
            {
                /*
                  Если два условия верны. Сравнить target.transform.position.x и transform.position.x 
                  true  обратное значение transform.localScale на -1 на х
                                                                                                 else
                  обратное значение transform.localScale на 1 на х 
                 */
                if (Target != null)
                {
                    // A scale x of 1 is used for facing negative x and -1 for facing positive x,
                    // everywhere in this class.
                    if (Target.transform.position.x < transform.position.x)
                    {
                        transform.localScale = new Vector2(1, 1);
                        // Walking back means moving more than 0.1 units per second away from the
                        // target while facing it.
                        isWalkBack = rBody.velocity.x > 0.1f;
                    }
                    else if (Target.transform.position.x > transform.position.x)
                    {
                        transform.localScale = new Vector2(-1, 1);
                        isWalkBack = rBody.velocity.x < -0.1f;
                    }
                }
            }
            // else,
            else
            {
                // While the run-out flag is on, and whenever the bot has no weapon, the bot faces
                // its direction of travel. Speeds within ±0.1 keep the current facing.
                if (rBody.velocity.x > 0.1f)
                {
                    transform.localScale = new Vector2(-1, 1);
                }
                else if (rBody.velocity.x < -0.1f)
                {
                    transform.localScale = new Vector2(1, 1);
                }

                // isWalkBack равен false
                isWalkBack = false;
            }
        }
        // else
        else
        {
            // Если текущая скорость x > 0.1f действительна на transform.localScale на х отрицательное значение 
            // Если текущая скорость x  < -0.1f действительна на transform.localScale положительное значение на x
            if (rBody.velocity.x > 0.1f)
            {
                transform.localScale = new Vector2(-1, 1);
            }
            else if (rBody.velocity.x < -0.1f)
            {
                transform.localScale = new Vector2(1, 1);
            }

            // isWalkBack равен false
            isWalkBack = false;
        }
    }
    // Определение местоположения ИИ
    void Ai_Manager()
    {
        // waitAnimShoot уменьшится Time.deltaTime
        if (waitAnimShoot > 0)
        {
            // The shoot or hit pose timer counts down here; AnimatorManager reads it as the "Wait"
            // flag.
            waitAnimShoot -= Time.deltaTime;
        }

        // existe o alvo do bot
        if (Target != null)
        {
            // Если цель является TargetEnemy, и тогда создаем возможность проверки и если все условия правдивое то что то выполнять
            // typeWeaponEnemy установить TargetEnemy является PlayerObj действительным значение numberTypeWeapon TargetEnemy otherwise значение  typeWeapon
            if (Target == TargetEnemy)
            {
                // The target's weapon slot comes from PlayerController.numberTypeWeapon for the
                // player and from typeWeapon for another bot.
                typeWeaponEnemy = TargetEnemy == PlayerObj ? TargetEnemy.GetComponent<PlayerController>().numberTypeWeapon : TargetEnemy.GetComponent<EnemyController>().typeWeapon;

                // Переключатели 
                switch (typeWeaponEnemy)
                {
                        // Если 0 то выполнить действия
                    case 0:
                        // The inner rules depend on this bot's slot. For melee (0), the bot
                        // approaches and attacks within 0.8 units with a weapon or 0.7
                        // bare-handed. For ranged slots (1 and 2), it attacks within 15,
                        // approaches beyond 15 and backs off inside 10. Exactly 15 neither
                        // approaches nor attacks.
                        switch (typeWeapon)
                        {
                            case 0:
                                Approach(true);
                                // Bare-handed bots also have typeWeapon 0, so the CurrentWeapon
                                // check separates the 0.8 and 0.7 reach.
                                isAttack = CurrentWeapon != null ? Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.8f : Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.7f; // Всегда ударное
                                break;
                            case 1:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15f;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                // Together with RunBack, this holds a ranged bot between about 10
                                // and 15 units away. At 12 it only shoots, at 8 it retreats while
                                // shooting, and at 20 it closes in without shooting.
                                RunBack();
                                break;
                            case 2:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15f; // Всегда стрелковое
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                        }
                        break;
                        // Если 1 то выполнить действия
                    case 1:
                        switch (typeWeapon)
                        {
                            case 0:
                            print("Attack");
                                Approach(true);
                                // Against a ranged opponent, an armed melee bot counts as
                                // attacking from 8 units away, though it still has to walk in to
                                // land a hit.
                                isAttack = CurrentWeapon != null ? Vector2.Distance(transform.position, TargetEnemy.transform.position) < 8 : Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.7f; // Ударное очень редко
                                break;
                            case 1:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15f;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                            case 2:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15f; // Стрелковое
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                        }
                        break;
                        // Если 2 то выполнить действия
                    case 2:
                        switch (typeWeapon)
                        {
                            case 0:
                                Approach(true);
                                isAttack = CurrentWeapon != null ? Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.8f : Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.7f; // Ударное
                                break;
                            case 1:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15f;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                            case 2:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15f; // Стрелковое
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                        }
                        break;
                }
            }

            // Если цель является TargetWeapon, то выполнить действия 
            if (Target == TargetWeapon)
            {
                // Approach equips the pickup once the overlap flag from DetectWeaponManager is
                // set.
                Approach(true);
            }
        }
        else
        {
            // With no target, the bot runs toward positive x at the current speed cap.
            isAttack = false;
            rBody.velocity = new Vector2(MaxMoveSpeed, rBody.velocity.y);
            isWalkBack = false;
        }
    }

    /// <summary>
    /// Within 10 units of TargetEnemy, sets horizontal velocity toward it at the speed cap.
    /// </summary>
    void EscapeManager()
    {
        if (Vector2.Distance(transform.position, TargetEnemy.transform.position) < 10)
        {
            float dir = TargetEnemy.transform.position.x - transform.position.x;
            dir = dir < 0 ? -1 : 1;
            rBody.velocity = new Vector2(MaxMoveSpeed * dir, rBody.velocity.y);
        }
    }
    /// <summary>
    /// Handles the attack state each frame and always ends by passing that state to Shoot.
    /// </summary>
    void AttackManager()
    {
        // Если НПС атакуют..
        if (isAttack)
        {
            // OnlySit makes the sit-or-jump move fire once per attack episode. typeMoved was
            // rolled on the last non-attacking frame: 1 sits, 2 jumps, and 0 does nothing.
            if (OnlySit)
            {
                SitAndJump(typeMoved);
                OnlySit = false;
            }

            // Facing while attacking uses the same convention as MovementManager: an enemy to the
            // right gives dir -1. This overrides facing by travel during a retreat.
            float dir = transform.position.x - TargetEnemy.transform.position.x;
            dir = dir < 0 ? -1 : 1;
            if ((Vector2)transform.localScale != new Vector2(dir, 1))
            {
                // Если localScale обьекта не меняется, то камера НПС следит за игроком
                transform.localScale = new Vector2(dir, 1);
            }
        }
        else
        {
            OnlySit = true;
            // The move for the next attack is rerolled each idle frame, and an empty magazine is
            // reloaded while not attacking.
            typeMoved = Random.Range(0, 3);
            if (CurrentWeapon != null)
            {
                if (CurrentWeapon.AmmoCaseCount <= 0)
                    CurrentWeapon.ReloadWeapon();
            }
        }

        // Called every frame, so the ranged weapon also gets a chance to receive StopShoot when
        // the attack ends.
        Shoot(isAttack);
    }

    /// <summary>
    /// Sitting stops the bot and sets isSit; MovementManager lifts the bot out of the crouch once
    /// its speed exceeds 0.5.
    /// </summary>
    private void SitAndJump(int type)
    {
        switch (type)
        {
            case 1: // SIT
                rBody.velocity = Vector2.zero;
                if (!isSit)
                {
                    isSit = true;
                }
                break;
            case 2: // JUMP
                // timerJump starts at 2 and drops by one frame's deltaTime per call. Because each
                // attack episode calls this once, the 800-unit upward force applies only after
                // enough jump rolls have used up the timer.
                if (timerJump > 0)
                {
                    timerJump -= Time.deltaTime;
                }
                else
                {
                    if (isGround)
                    {
                        rBody.AddForce(new Vector2(0, 800));
                    }
                }
                break;
        }
    }

    // Отбежать назад
    void RunBack()
    {
        // Within 10 units of Target, moves away at the speed cap; beyond that the bot keeps its
        // current velocity.
        if (Vector2.Distance(transform.position, Target.transform.position) < 10)
        {
            float dir = Target.transform.position.x - transform.position.x;
            dir = dir < 0 ? -1 : 1;
            rBody.velocity = new Vector2(MaxMoveSpeed * -dir, rBody.velocity.y);
            isRunOut = false;
        }
    }

    // Подойти к объекту
    void Approach(bool attackMode)
    {
        // isAll is always true, so the first branch is taken when attackMode is true and the
        // second when it is false.
        bool isAll = true;
        if (attackMode)
        {
            if (attackMode == isAll)
            {
                if (Target == TargetWeapon)
                {
                    // The bot walks toward the pickup until the overlap circle touches it, then
                    // equips it.
                    if (!isWeapon)
                    {
                        float dir = Target.transform.position.x - transform.position.x;
                        dir = dir < 0 ? -1 : 1;
                        rBody.velocity = new Vector2(MaxMoveSpeed * dir, rBody.velocity.y);
                    }
                    else
                    {
                        EquipObj(TargetWeapon);
                    }
                }
                else if (Target == TargetEnemy)
                {
                    // The bot closes in only while not attacking, so a bot that is in range holds
                    // its current velocity instead of pressing on.
                    float dir = Target.transform.position.x - transform.position.x;
                    dir = dir < 0 ? -1 : 1;
                    // Если боты не атакуют
                    if (!isAttack)
                    {
                        rBody.velocity = new Vector2(MaxMoveSpeed * dir, rBody.velocity.y);
                    }
                    isRunOut = false;
                }
            }
        }
        else if (attackMode != isAll)
        {
            // A false attackMode makes the bot flee from Target and sets isRunOut, which switches
            // MovementManager to facing the direction of travel.
            float dir = Target.transform.position.x - transform.position.x;
            dir = dir < 0 ? -1 : 1;
            rBody.velocity = new Vector2(MaxMoveSpeed * -dir, rBody.velocity.y);
            isRunOut = true;
        }
    }
    /// <summary>
    /// Takes a picked-up object into the matching slot and destroys the pickup.
    /// </summary>
    void EquipObj(GameObject obj)
    {
        // ChangeWeapon must run first. It stows the old slot's weapon using the previous
        // typeWeapon, then sets typeWeapon to the pickup's WeaponType, which the slot assignment
        // below relies on.
        ChangeWeapon(obj.GetComponent<WeaponManager>().WeaponType);
        // The held copy is found by the pickup's name, which LootGenerate keeps identical to the
        // held weapon's.
        GameObject weapon = AllWeapons.Find(x => x.name == obj.name);
        Weapons[typeWeapon] = weapon;
        weapon.SetActive(true);

        // Only the previous weapon object is hidden; its slot entry stays, so it can still drop as
        // loot.
        if (CurrentWeapon != null)
        {
            CurrentWeapon.gameObject.SetActive(false);
        }

        CurrentWeapon = weapon.GetComponent<WeaponManager>();

        // Removing the pickup from the shared list stops other bots targeting it.
        gManager.AllWeapons.Remove(obj);
        Destroy(obj);
        // Both targets are cleared so that selection starts fresh next frame.
        TargetWeapon = null;
        Target = null;
    }

    /// <summary>
    /// Before switching, if the new slot differs, shows the stowed copy of the outgoing slot's
    /// weapon in its bag (0 BagHandle, 1 BagPistol, 2 BagMashinegun), found by child name. Calling
    /// it with the current slot only reassigns typeWeapon.
    /// </summary>
    public void ChangeWeapon(int number) // Метод во вкладке Оружие в инвентаре/Изменение
    { // type = предыдущее/выбранное оружие.
        switch (typeWeapon)
        { // Название оружия в отсеке (BagHandle/Mele)
            case 0:
                if (typeWeapon != number)
                { // Если выбранное оружие отличается от активного в данный момент

                    if (Weapons[0] != null)
                    { // Если какое-то оружие все  таки есть в отсеке
                        for (int i = 0; i < BagHandle.childCount; i++)
                        { // Найти имя этого оружия
                            if (BagHandle.GetChild(i).name == Weapons[0].name)
                            {
                                BagHandle.GetChild(i).gameObject.SetActive(true); // Поместить его визуально в инвентарь
                            }
                        }
                    }
                }
                break;
            case 1:
                if (typeWeapon != number)
                { // Если выбранное оружие отличается от активного в данный момент

                    if (Weapons[1] != null)
                    { // Если какое-то оружие все  таки есть в отсеке
                        for (int i = 0; i < BagPistol.childCount; i++)
                        { // Найти имя этого оружия
                            if (BagPistol.GetChild(i).name == Weapons[1].name)
                            {
                                BagPistol.GetChild(i).gameObject.SetActive(true); // Поместить его визуально в инвентарь
                            }
                        }

                    }
                }
                break;
            case 2:
                if (typeWeapon != number)
                { // Если выбранное оружие отличается от активного в данный момент

                    if (Weapons[2] != null)
                    { // Если какое-то оружие все  таки есть в отсеке
                        for (int i = 0; i < BagMashinegun.childCount; i++)
                        { // Найти имя этого оружия
                            if (BagMashinegun.GetChild(i).name == Weapons[2].name)
                            {
                                BagMashinegun.GetChild(i).gameObject.SetActive(true); // Поместить его визуально в инвентарь
                            }
                        }
                    }
                }
                break;
        }
        // The new slot takes effect only after the old one is stowed.
        typeWeapon = number;

    }
    /// <summary>
    /// Shoot decides at random intervals of 0–1.5 s, and only while grounded. A ranged slot sends
    /// Shoot or StopShoot to the weapon. A held melee weapon plays "Hit weapon" at most once per
    /// 0.5 s. Bare hands play "Hit" within 4 units of the enemy. Between decisions nothing is sent,
    /// so a StopShoot can lag the end of an attack by up to 1.5 s.
    /// </summary>
    void Shoot(bool start)
    {
        // Airborne bots skip both the decision and the timer countdowns.
        if (!isGround) { return; }
        // Если Таймер случайной задержкой в стрельбе меньше либо равен 0
        if (randomShootDelay <= 0)
        {
            // Если текущее оружие не является null..
            if (CurrentWeapon != null)
            {
                // Если оружие не ближнего боя
                if (typeWeapon != 0)
                {
                    // Если у нас есть начальные аргументы переключения
                    if (start)
                    {
                        // И получаем доступ к компонентам WeaponManager, которые назначаются с помощью команды метода Shoot()
                        // Состояние стрельбы
                        CurrentWeapon.GetComponent<WeaponManager>().Shoot();
                    }
                    else
                    {
                        // И получаем доступ к компонентам WeaponManager, которые назначаются с помощью команды метода StopShoot
                        // Остановка стрельбы
                        CurrentWeapon.GetComponent<WeaponManager>().StopShoot();
                    }
                }
                // В противном случае прекращение использования
                else
                {
                    // Если у нас есть начальные аргументы переключения
                    if (start)
                    {
                        // И если Таймер испуга оружия меньше или равен 0
                        if (timeHit <= 0)
                        {
                            // Воспроизведение анимации
                            anim.Play("Hit weapon");
                            // timeHit is the melee cooldown, counted down at the end of every
                            // grounded call.
                            timeHit = 0.5f;
                        }
                    }
                }
            }
            // Else
            else
            {
                // При определенно растоянии воспроизведения анимации
                if (start && Vector2.Distance(transform.position, TargetEnemy.transform.position) < 4 && timeHit <= 0)
                {
                    // Воспроизведение анимации
                    anim.Play("Hit");
                    // Bare-handed hits also hold the "Wait" pose for 2 s through waitAnimShoot.
                    waitAnimShoot = 2;
                    timeHit = 0.45f;
                }
            }
            // Выбор случайной задержки для выстрелов
            randomShootDelay = Random.Range(0, 1.5f);
        }
        else
        {
            // Если последнее выполение пропущено
            randomShootDelay -= Time.deltaTime;
        }

        // Если таймер испуга больше чем 0
        if (timeHit > 0)
        {
            // Уменьшаем таймер
            timeHit -= Time.deltaTime;
        }

    }
    /// <summary>
    /// Spawns the projectile for a ranged slot, or starts a melee hit window for slot 0.
    /// </summary>
    private void ShootEffect()
    {
        if (typeWeapon != 0)
        {
            // Shotgun is chosen by the weapon's object name. The spread is an int from -2 to 1
            // degrees, added to Quaternion.identity.z, which is 0.
            GameObject bullet = Instantiate(CurrentWeapon.name == "Shotgun" ? BulletShotgun : Bullet, CurrentWeapon.GetComponent<WeaponManager>().Firepos.position, Quaternion.Euler(0, 0, Quaternion.identity.z + Random.Range(-2, 2)));

            if (CurrentWeapon.name == "Shotgun")
            {
                // The shotgun bullet is flipped to the bot's facing, and its damage is drawn from
                // the weapon's Damage pair.
                bullet.transform.localScale = new Vector2(transform.localScale.x > 0 ? 1 : -1, bullet.transform.localScale.y);
                bullet.GetComponent<Bullet_Shotgun>().Damage = Random.Range(CurrentWeapon.GetComponent<WeaponManager>().Damage[0], CurrentWeapon.GetComponent<WeaponManager>().Damage[1]);
            }
            else
            {
                // Other bullets travel at 30 units per second against the facing scale. The 0.5 s
                // lifetime below gives a range of 30 × 0.5 = 15 units, the same as the ranged
                // attack distance.
                bullet.GetComponent<Rigidbody2D>().velocity = transform.localScale.x > 0 ? -bullet.transform.right * 30 : bullet.transform.right * 30;
                bullet.GetComponent<BulletManager>().Damage = Random.Range(CurrentWeapon.GetComponent<WeaponManager>().Damage[0], CurrentWeapon.GetComponent<WeaponManager>().Damage[1]);
            }

            // The bullet is destroyed after half a second whether or not it hits anything.
            Destroy(bullet, 0.5f);
            CurrentWeapon.GetComponent<AudioSource>().Play();
            // Setting the flash to opaque white restarts the fade in MuzzleFlashManager.
            CurrentWeapon.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
            // The shooting pose is held for 1.5 s.
            waitAnimShoot = 1.5f;

        }
        else
        {
            StartCoroutine(HitCorountine());
        }
    }
    /// <summary>
    /// Opens the melee hit box for 0.4 s, choosing the fist or weapon collider by whether a weapon
    /// is held.
    /// </summary>
    IEnumerator HitCorountine()
    {
        if (CurrentWeapon == null)
        {
            HitCollider.enabled = true;
            yield return new WaitForSeconds(0.4f);
            HitCollider.enabled = false;
        }
        else
        {
            HitWeaponCollider.enabled = true;
            yield return new WaitForSeconds(0.4f);
            HitWeaponCollider.enabled = false;
        }
    }
    /// <summary>
    /// Fades the first child of the current weapon, the muzzle flash, toward transparent. This
    /// needs a CurrentWeapon whenever typeWeapon is not 0.
    /// </summary>
    void MuzzleFlashManager()
    {
        if (typeWeapon != 0)
        {
            GameObject MuzzleFlash = CurrentWeapon.transform.GetChild(0).gameObject;

            if (MuzzleFlash.GetComponent<SpriteRenderer>().color.a > 0)
            {
                // Lerp clamps its factor to 1. At 60 fps the factor is about 0.67, so alpha goes 1
                // → 0.33 → 0.11; at 40 fps or slower it reaches 0 in one frame.
                MuzzleFlash.GetComponent<SpriteRenderer>().color = Color.Lerp(MuzzleFlash.GetComponent<SpriteRenderer>().color, new Color(1, 1, 1, 0), Time.deltaTime * 40);
            }
        }
    }

    /// <summary>
    /// For each selected active mission, increments its counter and saves it under "MissionValue"
    /// plus the id. Ids without a case are ignored.
    /// </summary>
    private void MissionChecker()
    {
        for (int i = 0; i < GlobalData.SelectedActiveMission.Count; i++)
        {
            // Missions 0–2 count every player kill. Missions 8–11 and 13 count kills only while
            // the player's current weapon has the named object, and 12 counts kills only while the
            // player holds no weapon.
            switch (GlobalData.SelectedActiveMission[i])
            {
                case 0:
                    GlobalData.MissionValue[0]++;
                    // Each increment is written to PlayerPrefs at once, so progress survives a
                    // quit before the session ends.
                    PlayerPrefs.SetInt("MissionValue" + 0, GlobalData.MissionValue[0]);
                    print("Mission 0: " + GlobalData.MissionValue[0]);
                    break;
                case 1:
                    GlobalData.MissionValue[1]++;
                    PlayerPrefs.SetInt("MissionValue" + 1, GlobalData.MissionValue[1]);
                    print("Mission 1: " + GlobalData.MissionValue[1]);
                    break;
                case 2:
                    GlobalData.MissionValue[2]++;
                    PlayerPrefs.SetInt("MissionValue" + 2, GlobalData.MissionValue[2]);
                    print("Mission 2: " + GlobalData.MissionValue[2]);
                    break;
                case 8:
                    // The check uses the player's weapon at the moment of the kill.
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
                    {
                        if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Pistol")
                        {
                            GlobalData.MissionValue[8]++;
                            PlayerPrefs.SetInt("MissionValue" + 8, GlobalData.MissionValue[8]);
                            print("Mission 8: " + GlobalData.MissionValue[8]);
                        }
                    }
                    break;
                case 9:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
                    {
                        if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Shotgun")
                        {
                            GlobalData.MissionValue[9]++;
                            PlayerPrefs.SetInt("MissionValue" + 9, GlobalData.MissionValue[9]);
                            print("Mission 9: " + GlobalData.MissionValue[9]);
                        }
                    }
                    break;
                case 10:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
                    {
                        if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Ak47")
                        {
                            GlobalData.MissionValue[10]++;
                            PlayerPrefs.SetInt("MissionValue" + 10, GlobalData.MissionValue[10]);
                            print("Mission 10: " + GlobalData.MissionValue[10]);
                        }
                    }
                    break;
                case 11:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
                    {
                        if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Sniper")
                        {
                            GlobalData.MissionValue[11]++;
                            PlayerPrefs.SetInt("MissionValue" + 11, GlobalData.MissionValue[11]);
                            print("Mission 11: " + GlobalData.MissionValue[11]);
                        }
                    }
                    break;
                case 12:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon == null)
                    {
                        GlobalData.MissionValue[12]++;
                        PlayerPrefs.SetInt("MissionValue" + 12, GlobalData.MissionValue[12]);
                        print("Mission 12: " + GlobalData.MissionValue[12]);
                    }
                    break;
                case 13:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
                    {
                        if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Bat")
                        {
                            GlobalData.MissionValue[13]++;
                            PlayerPrefs.SetInt("MissionValue" + 13, GlobalData.MissionValue[13]);
                            print("Mission 13: " + GlobalData.MissionValue[13]);
                        }
                    }
                    break;
            }
        }
    }
}
