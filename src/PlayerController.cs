/*
 * Each frame this component reads the touch sticks and moves and turns the fighter. It also keeps
 * the HUD, bag icon, heal timer and reload button in step with the equipped weapons. Physics steps
 * probe small circles around the feet and hands, and whatever they find becomes targetWeapon or
 * targetAmmo. Those targets flow into EquipAmmo or NewEquipWeapon, either automatically or from
 * the pick-up button. WeaponsEqipid, targetWeaponNumber, CurrentWeapon, wManager and
 * numberTypeWeapon describe the selected slot together, so every method that changes one of them
 * also updates the others. Damage is the only route into Death, which switches this component off.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Health and Armor run from 0 to 100 in normal play, since healing and armor pickups set them
    /// to exactly 100; MaxMoveSpeed is rewritten every frame by InputPlayer, so inspector values
    /// are overwritten.
    /// </summary>
    public float Health, Armor, MaxMoveSpeed;



    /// <summary>
    /// Set by the on-screen joysticks: the move vector's x times MaxMoveSpeed becomes horizontal
    /// velocity, and a nonzero attack x turns the fighter to face that way.
    /// </summary>
    [HideInInspector]
    public Vector2 InputMobileVectorMove, InputMobileVectorAttack;
    [HideInInspector]
    public bool isMobileInput, isAttackMobile; //Вход игрока

    [Header("Weapons")]
    public GameObject[] Weapons;
    /// <summary>
    /// The two carried slots, indexes 0 and 1; each entry is one of the hand-held objects from
    /// WeaponsCase, never the object picked up from the floor.
    /// </summary>
    public GameObject[] WeaponsEqipid; //Игровые оружие.
    public GameObject[] Armors; //броня.

    /// <summary>
    /// Maps each slot to the HUD case that currently shows it, so UICasesManager can write ammo
    /// text and highlight the selected one.
    /// </summary>
    private GameObject[] UICasesWeapon = new GameObject[2]; //Ячейки оружия.`
    /// <summary>
    /// WeaponsCase holds the hand-held weapons, looked up by matching the pickup's name;
    /// PrefabWeapons holds the prefabs spawned when a carried weapon is thrown away, also matched
    /// by name.
    /// </summary>
    public List<GameObject> WeaponsCase, PrefabWeapons;
    public Transform[] Bags; //Сумка.
    public GameObject Bullet, BulletShotgun, Body, PhisicsBody, CurrentWeapon, DragButton; //Пуля, тело и т.д.
    /// <summary>
    /// Weapon type of the selected slot; 0 is used both for melee weapons and for an empty hand,
    /// and it switches Shoot between gun fire and a hit animation.
    /// </summary>
    public int numberTypeWeapon;

    public Text PlayerName; //Имя игрока.
    public Image FlagImage; //флаг игрока.
    public GameObject ParticleBlood, ParticleExtraBlood; //Амос.
    public Animator DamagePanel; //Панель урона.

    [Header("Layer mask")]
    public Transform TriggerWeapon;
    public LayerMask WatsIsWeapon; //Проверка на оружие.
    public Transform TriggerGround;
    public LayerMask WatsIsGround, WatsIsAmmo; //Проверка на землю.

    [Header("Handle effect")]
    public Collider2D HitCollider;
    public Collider2D HitWeaponCollider;

    [Header("Bag indicator")]
    public Sprite[] BagSprites;
    public Image BagImage;

    [Header("Armor indicator")]
    public Text ArmorText;

    private Rigidbody2D rBody;
    private GameManager gManager;
    private Animator anim;
    private Camera mainCam;
    private CapsuleCollider2D MainCollider;
    /// <summary>
    /// Filled each physics step by the overlap probes; null when nothing of that layer is in range.
    /// </summary>
    private GameObject targetWeapon, targetAmmo;
    private WeaponManager wManager;
    private bool isWeapon, isGround, isWalkBack, isShooting, isSit, isHealth;
    private bool isDead;
    /// <summary>
    /// Capacity used to turn carried ammo and weapons into the 0–100 bag fill in InventoryManager.
    /// </summary>
    private float InventoryLenghMax = 200f; //Вместимость.
    /// <summary>
    /// timeHit is the melee cooldown in seconds, maqX the absolute horizontal speed and timerHealth
    /// the remaining healing time.
    /// </summary>
    private float timeHit, maqX, timerHealth;
    /// <summary>
    /// While positive it holds the animator's Wait flag; shots set it to 1.5 and unarmed hits to 2,
    /// and InputPlayer counts it down.
    /// </summary>
    public float waitAnimShoot;
    /// <summary>
    /// Bag fill as a rounded percentage of InventoryLenghMax.
    /// </summary>
    private int InvectoryLengh;
    /// <summary>
    /// Index of the selected slot in WeaponsEqipid, 0 or 1.
    /// </summary>
    private int targetWeaponNumber;

    [Header("UI")]
    public GameObject UIEqipAmmoObj;
    public GameObject[] WeaponsCasesUI; //UI Игровые оружие.
    public Text HealthText;
    public Transform CanvasTransform;
    public GameObject ButtonHealth;
    public Text KitCountText;
    public GameObject PanelHealth;
    public Text PanelHealthText;
    public Image FlagMainUI;
    public Text TextMainUI;
    public Sprite[] ammoSprite;
    public GameObject ReloadPanel, ReloadButton;
    public GameObject[] ButtonsChangeWeapon;


    /// <summary>
    /// Number of med kits carried; pickups stop adding once it passes 5, so it tops out at 6.
    /// </summary>
    [HideInInspector]
    public int KitCount;
    [Header("Skin manager")]
    public GameObject[] HeadSkin;
    public GameObject[] BodySkin, RightHandSkin, RightHandmSkin, LeftHandSkin, LeftHandmSkin, RightLegSkin, RightLegmSkin, LeftLegSkin, LeftLegmSkin;
    public GameObject EyesObj;


    /// <summary>
    /// Caches components and fills the name and flag panels. The flag is chosen by matching its
    /// sprite name to GlobalData.nameFlag, and List.Find gives a null sprite when none matches.
    /// Slot 0 starts out pointing at the empty-weapon case.
    /// </summary>
    void Start()
    {
        rBody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        mainCam = Camera.main;
        gManager = FindObjectOfType<GameManager>();
        MainCollider = GetComponent<CapsuleCollider2D>();

        PlayerName.text = GlobalData.Nickname; //Указываем ник на панельку.

        FlagImage.sprite = gManager.AllFlags.Find(x => x.name == GlobalData.nameFlag); //флаг на панельку.
        FlagMainUI.sprite = FlagImage.sprite;
        TextMainUI.text = PlayerName.text;
        UICasesWeapon[0] = WeaponsCasesUI[0];
        SkinManager();
    }

    /// <summary>
    /// Runs the overlap probes first so the pick-up button decision below uses this step's targets.
    /// Near a ranged weapon the button shows. Near a melee weapon it hides only if the current
    /// weapon is also melee. Away from weapons it shows only while an ammo item is under the feet.
    /// </summary>
    void FixedUpdate()
    {
        DetectWeaponManager(); //Проверка подходим ли к оружию.
        DetectGround();
        DetectWeapon();
        if (isWeapon)
        {
            if (targetWeapon.GetComponent<WeaponManager>().WeaponType != 0)
            {
                DragButton.SetActive(true);
            }
            else
            {
                if (CurrentWeapon != null)
                {
                    if (CurrentWeapon.GetComponent<WeaponManager>().WeaponType == 0)
                    {
                        DragButton.SetActive(false);
                    }
                    else
                    {
                        DragButton.SetActive(true);
                    }
                }
                else
                {
                    DragButton.SetActive(true);
                }
            }
        }
        else
        {
            DragButton.SetActive(targetAmmo != null);
        }

    }
    /// <summary>
    /// The order matters: InputPlayer clamps Armor before InventoryManager writes it to the armor
    /// text, so the HUD never shows a negative value.
    /// </summary>
    void Update()
    {
        InputPlayer(); //Инпут джойстика.
        MuzzleFlashManager(); //Вспышка.
        InventoryManager(); //Сумка.
        HeathManager(); //Аптечка.
        UICasesManager();
        ButtonsChangeManager();
        AutomaticlyEqipidWeapon();
        ReloadButtonManager();
    }

    /// <summary>
    /// The reload button appears only when the current weapon is ranged, has reserve ammo and its
    /// magazine is below MaxAmmoCase; activeSelf is checked first so SetActive is called only on a
    /// real change. It reads wManager, which the equip and change methods keep pointing at
    /// CurrentWeapon's WeaponManager.
    /// </summary>
    private void ReloadButtonManager()
    {
        if (CurrentWeapon != null)
        {
            if (wManager.WeaponType != 0)
            {
                if (wManager.AmmoCount != 0)
                {
                    if (wManager.AmmoCaseCount < wManager.MaxAmmoCase)
                    {
                        //APPEAR
                        if (!ReloadButton.activeSelf)
                            ReloadButton.SetActive(true);
                    }
                    else
                    {
                        if (ReloadButton.activeSelf)
                            ReloadButton.SetActive(false);
                    }
                }
                else
                {
                    //DIS
                    if (ReloadButton.activeSelf)
                        ReloadButton.SetActive(false);
                }
            }
            else
            {
                //DISAPPEAR
                if (ReloadButton.activeSelf)
                    ReloadButton.SetActive(false);
            }
        }
        else
        {
            //DISAPPERA
            if (ReloadButton.activeSelf)
                ReloadButton.SetActive(false);
        }
    }

    /// <summary>
    /// Picks up the weapon in reach without a button press. A slot holding a weapon with the same
    /// name merges ammo through NewEquipWeapon, but a matching melee weapon stops the loop. Any
    /// empty slot takes the weapon outright. Because a successful NewEquipWeapon clears
    /// targetWeapon, at most one slot takes it per frame.
    /// </summary>
    private void AutomaticlyEqipidWeapon()
    {
        for (int i = 0; i < WeaponsEqipid.Length; i++)
        {

            if (WeaponsEqipid[i] != null)
            {
                if (targetWeapon != null && WeaponsEqipid[i].name == targetWeapon.name)
                {
                    if (targetWeapon.GetComponent<WeaponManager>().WeaponType == 0)
                    {
                        break;
                    }
                    NewEquipWeapon(targetWeapon);
                }
            }
            else
            {
                if (WeaponsEqipid[i] == null && targetWeapon != null)
                    NewEquipWeapon(targetWeapon);
            }
        }

    }




    /// <summary>
    /// SelectedSkin of -1 keeps the default look; any other value is an index into every skin
    /// array, so all ten arrays must have an entry at that index, and the default eyes are hidden.
    /// </summary>
    private void SkinManager()
    {
        if (GlobalData.SelectedSkin != -1)
        {
            HeadSkin[GlobalData.SelectedSkin].SetActive(true);
            BodySkin[GlobalData.SelectedSkin].SetActive(true);
            RightHandSkin[GlobalData.SelectedSkin].SetActive(true);
            LeftHandSkin[GlobalData.SelectedSkin].SetActive(true);
            RightLegSkin[GlobalData.SelectedSkin].SetActive(true);
            LeftLegSkin[GlobalData.SelectedSkin].SetActive(true);

            RightHandmSkin[GlobalData.SelectedSkin].SetActive(true);
            LeftHandmSkin[GlobalData.SelectedSkin].SetActive(true);
            RightLegmSkin[GlobalData.SelectedSkin].SetActive(true);
            LeftLegmSkin[GlobalData.SelectedSkin].SetActive(true);
            EyesObj.SetActive(false);
        }
    }

    /// <summary>
    /// For a ranged weapon the case text reads magazine/reserve, for example 12/45. The selected
    /// slot's case is tinted white and the other gray; empty slots keep whatever case was last
    /// assigned.
    /// </summary>
    private void UICasesManager()
    {
        for (int i = 0; i < UICasesWeapon.Length; i++)
        {
            if (WeaponsEqipid[i] != null)
            {
                if (WeaponsEqipid[i].GetComponent<WeaponManager>().WeaponType != 0)
                {// Диапазон
                    UICasesWeapon[i].transform.GetChild(1).GetComponent<Text>().text = WeaponsEqipid[i].GetComponent<WeaponManager>().AmmoCaseCount + "/" + WeaponsEqipid[i].GetComponent<WeaponManager>().AmmoCount;
                }
            }

            if (i == targetWeaponNumber)
            {
                if (UICasesWeapon[i] != null)
                {
                    UICasesWeapon[i].GetComponent<Image>().color = Color.white;
                }
            }
            else
            {
                if (UICasesWeapon[i] != null)
                {
                    UICasesWeapon[i].GetComponent<Image>().color = Color.gray;
                }
            }
        }
    }
    /// <summary>
    /// The button for slot 1 is offered only once slot 0 holds a weapon.
    /// </summary>
    private void ButtonsChangeManager()
    {
        ButtonsChangeWeapon[1].SetActive(WeaponsEqipid[0] != null);
    }

    /// <summary>
    /// Spawns a short-lived pickup label at the player's position on the canvas two levels above
    /// FlagMainUI; it is destroyed after 5 seconds.
    /// </summary>
    void SpawnUIAmmo(Sprite _sprite, string _text)
    {
        Transform MainCanvas = FlagMainUI.transform.parent.parent;
        GameObject obj = Instantiate(UIEqipAmmoObj, MainCanvas);
        obj.transform.position = transform.position;
        obj.transform.GetChild(0).GetComponent<Image>().sprite = _sprite;
        obj.transform.GetChild(1).GetComponent<Text>().text = _text;
        Destroy(obj, 5);
    }

    /// <summary>
    /// Uses a 0.5 radius around TriggerWeapon and keeps the first collider's GameObject found on
    /// the weapon layers, so with several weapons in reach only that one can be picked up.
    /// </summary>
    void DetectWeaponManager()
    {
        isWeapon = Physics2D.OverlapCircle(TriggerWeapon.position, 0.5f, WatsIsWeapon); //Проверка на оружие.
        if (isWeapon)
        {
            if (targetWeapon == null || targetWeapon != Physics2D.OverlapCircle(TriggerWeapon.position, 0.5f, WatsIsWeapon).gameObject)
            {
                targetWeapon = Physics2D.OverlapCircle(TriggerWeapon.position, 0.5f, WatsIsWeapon).gameObject;
            }
        }
        else
        {
            if (targetWeapon != null)
            {
                targetWeapon = null;
            }
        }
    }

    /// <summary>
    /// The 0.05 radius under the feet decides whether jumping, shooting and the melee cooldown are
    /// possible this step.
    /// </summary>
    void DetectGround()
    {
        isGround = Physics2D.OverlapCircle(TriggerGround.position, 0.05f, WatsIsGround); //Проверка на ногах.
    }

    /// <summary>
    /// Items under the feet within radius 0.2 are collected at once. A refused item, such as ammo
    /// with a full bag or a kit over the limit, stays on the floor and is retried every physics
    /// step.
    /// </summary>
    void DetectWeapon()
    {
        targetAmmo = Physics2D.OverlapCircle(TriggerGround.position, 0.2f, WatsIsAmmo) ? Physics2D.OverlapCircle(TriggerGround.position, 0.2f, WatsIsAmmo).gameObject : null; //Проверка на патрон.
        if (targetAmmo != null)
        {
            EquipAmmo(targetAmmo);
        }
    }

    /// <summary>
    /// Each of Weapons[0..2] counts 10, and the ammo of Weapons[1] and Weapons[2] is added. For
    /// example, three weapons plus 60 and 30 rounds give 120, and 100 / 200 × 120 = 60, which
    /// selects the middle bag sprite (25–84).
    /// </summary>
    void InventoryManager()
    {
        int ammoCount1 = Weapons[1] != null ? Weapons[1].GetComponent<WeaponManager>().AmmoCount : 0;
        int ammoCount2 = Weapons[2] != null ? Weapons[2].GetComponent<WeaponManager>().AmmoCount : 0;
        int weapon0 = Weapons[0] != null ? 10 : 0;
        int weapon1 = Weapons[1] != null ? 10 : 0;
        int weapon2 = Weapons[2] != null ? 10 : 0;
        InvectoryLengh = Mathf.RoundToInt(100 / InventoryLenghMax * (ammoCount1 + ammoCount2 + weapon0 + weapon1 + weapon2));
        BagImage.sprite = InvectoryLengh < 25 ? BagSprites[0] : InvectoryLengh >= 25 && InvectoryLengh < 85 ? BagSprites[1] : BagSprites[2];

        ArmorText.text = Armor.ToString();
    }

    /// <summary>
    /// Handles per-frame input, the HUD, the collider shape and animator parameters, then facing,
    /// movement and attack, in that order.
    /// </summary>
    void InputPlayer()
    {
        if (GlobalData.TutorialStage >= 3)
        {
            // Before tutorial stage 3 the heal button is left to the tutorial; the kit count text
            // updates only while kits remain, so at 0 it keeps the last number.
            ButtonHealth.SetActive(KitCount > 0);
        }
        if (KitCount > 0)
        {
            KitCountText.text = KitCount.ToString("0");
        }

        HealthText.text = Health.ToString();
        // Armor pieces follow the armor value only with the default skin; chosen skins never show
        // them.
        for (int i = 0; i < Armors.Length; i++)
        {
            if (GlobalData.SelectedSkin == -1)
            {
                Armors[i].SetActive(Armor > 0);
            }
        }
        if (Armor < 0)
        {
            Armor = 0;
        }

        // maqX is the absolute horizontal speed. Moving faster than 0.5 cancels crouching, and the
        // crouched capsule is shorter (1.77 instead of 2.76) with its centre lowered to match.
        maqX = rBody.velocity.x;
        if (maqX < 0)
        {
            maqX = -maqX;
        }
        if (isSit)
        {
            isSit = !(maqX > 0.5f);
        }
        MainCollider.offset = isSit ? new Vector2(0, -0.59f) : new Vector2(0, -0.12f);
        MainCollider.size = isSit ? new Vector2(0.5f, 1.77f) : new Vector2(0.5f, 2.76f);


        // The weapon's Velocity flag is set at 2.1 or more, so full speed (4.5) raises it while
        // walking backwards (2) does not.
        if (CurrentWeapon != null && numberTypeWeapon != 0)
            CurrentWeapon.GetComponent<WeaponManager>().Velocity = maqX >= 2.1;
        MaxMoveSpeed = isWalkBack ? 2f : 4.5f;
        if (waitAnimShoot > 0)
            waitAnimShoot -= Time.deltaTime;

        anim.SetFloat("speed move", maqX);
        anim.SetBool("isBack", isWalkBack);
        anim.SetBool("isFire", isShooting);
        anim.SetInteger("weapon type", numberTypeWeapon);
        anim.SetBool("Wait", waitAnimShoot > 0);
        anim.SetBool("isSit", isSit);
        anim.SetBool("isGround", isGround);

        // A localScale.x of 1 faces left and -1 faces right. While attacking, facing follows the
        // attack stick, and moving against it faster than 0.1 counts as walking back at the slower
        // speed. Otherwise facing follows the velocity and a speed within ±0.1 keeps the last
        // facing.
        if (!gManager.isPlayerDead)
        {
            if (isAttackMobile)
            {
                if (InputMobileVectorAttack.x < 0)
                {
                    transform.localScale = new Vector2(1, 1); //Поворт персонажа.
                    isWalkBack = rBody.velocity.x > 0.1f;
                }
                else if (InputMobileVectorAttack.x > 0)
                {
                    transform.localScale = new Vector2(-1, 1); //Поворт персонажа.
                    isWalkBack = rBody.velocity.x < -0.1f;
                }
                else
                {
                    if (rBody.velocity.x > 0.1f)
                    {
                        transform.localScale = new Vector2(-1, 1); //Поворт персонажа.
                    }
                    else if (rBody.velocity.x < -0.1f)
                    {
                        transform.localScale = new Vector2(1, 1); //Поворт персонажа.
                    }
                    isWalkBack = false;
                }
            }
            else
            {
                if (rBody.velocity.x > 0.1f)
                {
                    transform.localScale = new Vector2(-1, 1); //Поворт персонажа.
                }
                else if (rBody.velocity.x < -0.1f)
                {
                    transform.localScale = new Vector2(1, 1); //Поворт персонажа.
                }
                isWalkBack = false;
            }

            if (isMobileInput)
            {
                rBody.velocity = new Vector2(InputMobileVectorMove.x * MaxMoveSpeed, rBody.velocity.y); //скорость движения.
            }
            // The first Collider2D on the object becomes a trigger while airborne and solid again
            // on landing. Shoot is called every frame so that releasing the attack stick reaches
            // StopShoot.
            GetComponent<Collider2D>().isTrigger = !isGround;
            Shoot(isAttackMobile);
        }
        else
        {
            // Once the game manager reports the player dead, the body is held still instead of
            // reading input.
            rBody.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Only ranged weapons reload; with bare hands or a melee weapon nothing happens.
    /// </summary>
    public void ReloadWeapon()
    {
        if (CurrentWeapon != null && numberTypeWeapon != 0)
        {
            CurrentWeapon.GetComponent<WeaponManager>().ReloadWeapon();
        }
    }
    /// <summary>
    /// At full health the press is ignored. Otherwise the mission counter rises and is saved on
    /// every press, even while healing is already running. A new 5.5 second heal starts only when
    /// no timer is running.
    /// </summary>
    public void HealthButton()
    {
        if (Health != 100)
        {
            GlobalData.MissionValue[3]++;
            PlayerPrefs.SetInt("MissionValue" + 3, GlobalData.MissionValue[3]);
            print("Mission 3: " + GlobalData.MissionValue[3]);
            if (timerHealth <= 0)
            {
                timerHealth = 5.5f;
                isHealth = true;
            }
            if (GlobalData.TutorialStage < 3 && FindObjectOfType<TutorialManager>().step == 5)
            {
                ButtonHealth.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The fill amount is timerHealth / 5.5, so it drains from 1 to 0. Any nonzero velocity,
    /// vertical included, cancels the heal without using a kit. When the timer has passed zero, the
    /// next frame sets Health to 100, uses one kit, and during tutorial step 5 moves the tutorial
    /// to step 6.
    /// </summary>
    void HeathManager()
    {
        PanelHealth.SetActive(timerHealth > 0);
        if (!isHealth)
        {
            return;
        }

        if (timerHealth > 0)
        {
            timerHealth -= Time.deltaTime;
            PanelHealthText.text = timerHealth.ToString("0.0");
            PanelHealthText.transform.parent.parent.GetComponent<Image>().fillAmount = 0.18181819f * timerHealth;
            if (rBody.velocity != Vector2.zero)
            {
                isHealth = false;
                timerHealth = 0f;
            }
        }
        else
        {
            Health = 100;
            timerHealth = 0;
            isHealth = false;
            KitCount--;
            if (GlobalData.TutorialStage < 3 && FindObjectOfType<TutorialManager>().step == 5)
            {
                ButtonHealth.SetActive(false);
                FindObjectOfType<TutorialManager>().ShowMessage("我们的区域刚变红。我们必须离开这里直到它变黑并开始与我们战斗.", 0.2f);
                FindObjectOfType<TutorialManager>().step = 6;
            }
        }
    }

    /// <summary>
    /// Applies a single 800 upward force only while grounded; jumping also cuts short any reload in
    /// progress.
    /// </summary>
    public void Jump()
    {
        if (isGround)
        {
            rBody.AddForce(new Vector2(0, 800)); //Задаем прыжок.
            if (CurrentWeapon != null && CurrentWeapon.GetComponent<WeaponManager>().isReload)
            {
                CurrentWeapon.GetComponent<WeaponManager>().isReload = false;
                CurrentWeapon.GetComponent<WeaponManager>().EndReload();
            }
        }
    }

    /// <summary>
    /// Crouching toggles only while nearly still (speed below 0.5), the same threshold InputPlayer
    /// uses to stand the player back up.
    /// </summary>
    public void SitButton()
    {
        if (maqX < 0.5f)
        {
            isSit = !isSit;
        }
    }

    /// <summary>
    /// The isDead guard makes this run once. It swaps the animated body for the physics body,
    /// pushed with 1500 times the hit direction, freezes the rigidbody, reports game over and
    /// disables this component so Update and FixedUpdate stop.
    /// </summary>
    private void Death(float dir)
    {
        if (!isDead)
        {
            isDead = true;
            gManager.SpawnDeadInfo(FlagImage.sprite, PlayerName.text);
            Body.SetActive(false);
            PhisicsBody.SetActive(true);
            PhisicsBody.GetComponent<DeadScript>().Damage(1500 * dir);
            GetComponent<Collider2D>().enabled = false;
            anim.enabled = false;
            rBody.bodyType = RigidbodyType2D.Static;
            gManager.GameOver();
            CanvasTransform.gameObject.SetActive(false);
            this.enabled = false;
        }
    }

    /// <summary>
    /// Nothing happens in the air, and the melee cooldown only counts down while grounded. Ranged
    /// weapons start or stop firing with the attack flag. A melee weapon or bare hands play a hit
    /// at most once per 0.5 seconds, and a bare-hand hit also holds the wait flag for 2 seconds.
    /// </summary>
    void Shoot(bool start)
    {
        if (isGround) // Если мы на земле (Если мы не на земле то можно стрелять не сможем).
        {
            if (CurrentWeapon != null)
            {
                if (numberTypeWeapon != 0)
                {
                    if (start)
                    {
                        CurrentWeapon.GetComponent<WeaponManager>().Shoot(); //Огонь.
                    }
                    else
                    {
                        CurrentWeapon.GetComponent<WeaponManager>().StopShoot();
                    }
                }
                else
                {
                    if (start)
                    {
                        if (timeHit <= 0)
                        {
                            anim.Play("Hit weapon"); //Удар.
                            timeHit = 0.5f;
                        }
                    }
                }
            }
            else
            {

                if (start)
                {
                    if (timeHit <= 0)
                    {
                        anim.Play("Hit"); //Удар.
                        waitAnimShoot = 2;
                        timeHit = 0.5f;
                    }
                }
            }
            if (timeHit > 0)
                timeHit -= Time.deltaTime;
        }
    }

    /// <summary>
    /// The canvas scale copies the sign of the body's x scale, so the pair always nets a positive
    /// scale: a body of -1 with a canvas of -0.05 gives +0.05 and the name text is not mirrored.
    /// The muzzle flash sprite fades toward zero alpha quickly, at a Lerp rate of 40 per second.
    /// </summary>
    private void MuzzleFlashManager()
    {
        CanvasTransform.localScale = new Vector2(transform.localScale.x > 0 ? 0.05f : -0.05f, 0.05f); //UI коррекция.
        if (CurrentWeapon != null) // ЕСли есть пушка
        {
            if (CurrentWeapon.transform.childCount > 0)
            {
                GameObject Muzzle = CurrentWeapon.transform.GetChild(0).gameObject; //Перенисаем вспышку.
                if (Muzzle.GetComponent<SpriteRenderer>().color.a > 0)
                {
                    Muzzle.GetComponent<SpriteRenderer>().color = Color.Lerp(Muzzle.GetComponent<SpriteRenderer>().color, new Color(1, 1, 1, 0), Time.deltaTime * 40);
                }
            }
        }
    }

    /// <summary>
    /// Guns fire one projectile from Firepos. With the integer Random.Range the tilt is -2 to 1
    /// degrees. The damage is drawn between Damage[0] and Damage[1]. A normal bullet flies at 30
    /// units/s toward the facing side and lives 0.5 s, about 15 units. The shotgun projectile is
    /// flipped by scale instead. The Bat or an empty hand falls through to the melee hitbox.
    /// </summary>
    private void ShootEffect()
    {
        if (CurrentWeapon != null && CurrentWeapon.name != "Bat") //Если есть пушка то будет эфект выстрова.
        {
            GameObject bullet = Instantiate(CurrentWeapon.name == "Shotgun" ? BulletShotgun : Bullet, CurrentWeapon.GetComponent<WeaponManager>().Firepos.position, Quaternion.Euler(0, 0, Quaternion.identity.z + Random.Range(-2, 2))); //Переменные пули.
            if (CurrentWeapon.name == "Shotgun")
            {
                bullet.transform.localScale = new Vector2(transform.localScale.x > 0 ? 1 : -1, bullet.transform.localScale.y);
                bullet.GetComponent<Bullet_Shotgun>().Damage = Random.Range(CurrentWeapon.GetComponent<WeaponManager>().Damage[0], CurrentWeapon.GetComponent<WeaponManager>().Damage[1]);
                bullet.GetComponent<Bullet_Shotgun>().isPlayer = true;
            }
            else
            {
                bullet.GetComponent<Rigidbody2D>().velocity = transform.localScale.x > 0 ? -bullet.transform.right * 30 : bullet.transform.right * 30; //Скорость пули.
                bullet.GetComponent<BulletManager>().Damage = Random.Range(CurrentWeapon.GetComponent<WeaponManager>().Damage[0], CurrentWeapon.GetComponent<WeaponManager>().Damage[1]); //Урон пули.
                bullet.GetComponent<BulletManager>().isPlayer = true;
            }
            Destroy(bullet, 0.5f); //Унечтожение пули.
            CurrentWeapon.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white; //Дым.
            CurrentWeapon.GetComponent<AudioSource>().Play(); //Музыка.
            waitAnimShoot = 1.5f;
            mainCam.GetComponent<Animator>().Play("Shake"); //Тряска камеры.
        }
        else
        {
            StartCoroutine(HitCorountine());
        }
    }

    /// <summary>
    /// Turns on the bare-hand or weapon hitbox for 0.02 seconds, long enough to register overlaps
    /// for a brief moment, then turns it off again.
    /// </summary>
    IEnumerator HitCorountine()
    {
        if (CurrentWeapon == null)
        {
            HitCollider.enabled = true;
            yield return new WaitForSeconds(0.02f);
            HitCollider.enabled = false;
        }
        else
        {
            HitWeaponCollider.enabled = true;
            yield return new WaitForSeconds(0.02f);
            HitWeaponCollider.enabled = false;
        }
    }

    /// <summary>
    /// Button path for pickups; it tries the weapon first and then any ammo under the feet.
    /// </summary>
    public void EquipObjButton() //Экипируем оружие.
    {
        if (targetWeapon != null)
        {
            NewEquipWeapon(targetWeapon); //Оружие.
        }
        if (targetAmmo != null)
        {
            EquipAmmo(targetAmmo); //патроны.
        }
    }

    /// <summary>
    /// Ammo types add to the matching WeaponsCase entry, index 1 to 4, and are refused once the
    /// bag fill reaches 100. Armor always resets to 100 and saves mission 7. A kit is taken
    /// while KitCount is 5 or less. A refused pickup returns before Destroy, and unknown names are
    /// simply destroyed.
    /// </summary>
    void EquipAmmo(GameObject obj) //Экепируем патроны.
    {
        switch (obj.name)
        {
            case "pistol ammo":
                if (InvectoryLengh < 100)
                {
                    WeaponsCase[1].GetComponent<WeaponManager>().AmmoCount += 30;
                    SpawnUIAmmo(ammoSprite[0], "+30");
                }
                else
                {
                    return;
                }
                break;
            case "shotgun ammo":
                if (InvectoryLengh < 100)
                {
                    WeaponsCase[2].GetComponent<WeaponManager>().AmmoCount += 15;
                    SpawnUIAmmo(ammoSprite[1], "+15");
                }
                else
                {
                    return;
                }
                break;
            case "AK47 ammo":
                if (InvectoryLengh < 100)
                {
                    WeaponsCase[3].GetComponent<WeaponManager>().AmmoCount += 15;
                    SpawnUIAmmo(ammoSprite[2], "+15");
                }
                else
                {
                    return;
                }
                break;
            case "sniper ammo":
                if (InvectoryLengh < 100)
                {
                    WeaponsCase[4].GetComponent<WeaponManager>().AmmoCount += 15;
                    SpawnUIAmmo(ammoSprite[3], "+15");
                }
                else
                {
                    return;
                }
                break;
            case "Armor":
                {
                    Armor = 100f;
                    SpawnUIAmmo(ammoSprite[4], "");

                    GlobalData.MissionValue[7] = 1;
                    PlayerPrefs.SetInt("MissionValue" + 7, GlobalData.MissionValue[7]);
                    print("Mission 7: " + GlobalData.MissionValue[7]);
                }
                break;
            case "Kit":
                if (KitCount <= 5)
                {
                    KitCount++;
                    SpawnUIAmmo(ammoSprite[5], "");
                }
                else
                {
                    return;
                }
                break;
            default:
                break;
        }
        Destroy(obj);
    }

    /// <summary>
    /// НОВЫЕ ОРУЖИЯ.
    /// </summary>
    void NewEquipWeapon(GameObject obj)
    {
        // Only objects on layer 8 go through equipping. A weapon with the same name as one already
        // carried adds half its ammo, rounded by Mathf.Round, so 25 rounds give 12, and the pickup
        // is removed. A matching melee weapon returns and stays on the floor. An empty slot 0
        // takes the weapon and selects it. An empty slot 1 takes it inactive, into the bag, or into
        // the hands when slot 1 is selected. With both slots full, the selected weapon is thrown
        // out as a prefab copy that takes its ammo along, and the new one replaces it.
        if (obj.layer == 8)
        {
            if (WeaponsEqipid[0] != null && WeaponsEqipid[0].name == obj.name) //Если ты уже имел это оружие - продай новую найденную.
            {
                if (WeaponsEqipid[0].GetComponent<WeaponManager>().WeaponType != 0)
                {
                    WeaponsEqipid[0].GetComponent<WeaponManager>().AmmoCount += (int)Mathf.Round(obj.GetComponent<WeaponManager>().AmmoCount * 0.5f);
                    SpawnUIAmmo(WeaponsEqipid[0].name == "Pistol" ? ammoSprite[0] : WeaponsEqipid[0].name == "Shotgun" ? ammoSprite[1] : WeaponsEqipid[0].name == "Ak47" ? ammoSprite[2] : ammoSprite[3], "+" + (int)Mathf.Round(obj.GetComponent<WeaponManager>().AmmoCount * 0.5f));
                    gManager.AllWeapons.Remove(obj);
                    Destroy(obj);
                    targetWeapon = null;
                }
                return;
            }
            else
            {
                if (WeaponsEqipid[1] != null && WeaponsEqipid[1].name == obj.name) //Если ты уже имел это оружие - продай новую найденную.
                {
                    if (WeaponsEqipid[1].GetComponent<WeaponManager>().WeaponType != 0)
                    {
                        WeaponsEqipid[1].GetComponent<WeaponManager>().AmmoCount += (int)Mathf.Round(obj.GetComponent<WeaponManager>().AmmoCount * 0.5f);
                        SpawnUIAmmo(WeaponsEqipid[1].name == "Pistol" ? ammoSprite[0] : WeaponsEqipid[1].name == "Shotgun" ? ammoSprite[1] : WeaponsEqipid[1].name == "Ak47" ? ammoSprite[2] : ammoSprite[3], "+" + (int)Mathf.Round(obj.GetComponent<WeaponManager>().AmmoCount * 0.5f));
                        gManager.AllWeapons.Remove(obj);
                        Destroy(obj);
                        targetWeapon = null;
                    }
                    return;
                }
                else
                {
                    int Type_Weapon = obj.GetComponent<WeaponManager>().WeaponType;
                    if (WeaponsEqipid[0] == null) //Если первый слот пуст - берем первый слот.
                    {
                        numberTypeWeapon = Type_Weapon;

                        GameObject newWeapon = WeaponsCase.Find(_obj => _obj.name == obj.name); //Получаем нужное оружие с WeaponsCase (по имени).
                        newWeapon.SetActive(true);
                        newWeapon.GetComponent<WeaponManager>().AmmoCount += obj.GetComponent<WeaponManager>().AmmoCount; // Добавляем патроны охраненной пушки.
                        WeaponsEqipid[0] = newWeapon;
                        CurrentWeapon = WeaponsEqipid[0];
                        wManager = CurrentWeapon.GetComponent<WeaponManager>();
                        targetWeaponNumber = 0;
                    }
                    else
                    {
                        if (WeaponsEqipid[1] == null) //Если второй слот - пуст - берем второй слот.
                        {
                            GameObject newWeapon = WeaponsCase.Find(_obj => _obj.name == obj.name); //Получам пушку из WeaponsCase (по имени).
                            newWeapon.GetComponent<WeaponManager>().AmmoCount += obj.GetComponent<WeaponManager>().AmmoCount;
                            WeaponsEqipid[1] = newWeapon;
                            if (targetWeaponNumber == 1) //Если второй слот выбран - берем пушку в руки.
                            {
                                numberTypeWeapon = Type_Weapon;
                                newWeapon.SetActive(true);
                                CurrentWeapon = WeaponsEqipid[1];
                                wManager = CurrentWeapon.GetComponent<WeaponManager>();
                            }
                        }
                        else
                        {
                            numberTypeWeapon = Type_Weapon;
                            GameObject droppedPrefab = PrefabWeapons.Find(gObj => gObj.name == WeaponsEqipid[targetWeaponNumber].name); //Получаем пушку которую надо выбросить (с PrefabWeapon по имени).
                            GameObject droppedWeapon = Instantiate(droppedPrefab, transform.position,
                                                                      PrefabWeapons.Find(gObj => gObj.name == WeaponsEqipid[targetWeaponNumber].name).
                                                                      transform.rotation);
                            droppedWeapon.name = CurrentWeapon.name;
                            droppedWeapon.GetComponent<WeaponManager>().AmmoCount = WeaponsEqipid[targetWeaponNumber].GetComponent<WeaponManager>().AmmoCount;
                            WeaponsEqipid[targetWeaponNumber].GetComponent<WeaponManager>().AmmoCount = 0; //Патроны уходят вместе с выброшенной пушкой.
                            droppedWeapon.GetComponent<Rigidbody2D>().AddForce(new Vector2(-transform.localScale.x * 200, transform.up.y * 200)); //Выкидуем как гранату.
                            CurrentWeapon.SetActive(false); //Выключем пушку которую надо выбросить. 
                            GameObject newWeapon = WeaponsCase.Find(_obj => _obj.name == obj.name); // Получаем нужное оружие с WeaponsCase (по имени).
                            newWeapon.SetActive(true);
                            newWeapon.GetComponent<WeaponManager>().AmmoCount += obj.GetComponent<WeaponManager>().AmmoCount;
                            WeaponsEqipid[targetWeaponNumber] = newWeapon;
                            CurrentWeapon = WeaponsEqipid[targetWeaponNumber];
                            wManager = CurrentWeapon.GetComponent<WeaponManager>();
                        }

                    }
                    // The HUD cases are rebuilt from scratch. A weapon's position in this name
                    // list is its index in WeaponsCasesUI: null gives 0, the empty case, Bat gives
                    // 1 and Sniper gives 5. When slot 1 is selected its case is moved last among
                    // its siblings.
                    foreach (GameObject UIWeapon in WeaponsCasesUI)
                    {
                        UIWeapon.SetActive(false);
                    }
                    List<string> UIWeapons = new List<string>(); //Листик UI пушек.
                    UIWeapons.Add(null);
                    UIWeapons.Add("Bat");
                    UIWeapons.Add("Pistol");
                    UIWeapons.Add("Shotgun");
                    UIWeapons.Add("Ak47");
                    UIWeapons.Add("Sniper");
                    for (int i = 0; i < WeaponsEqipid.Length; i++)
                    {
                        if (WeaponsEqipid[i] == null)
                        {
                            if (!WeaponsCasesUI[0].activeSelf)
                            {
                                WeaponsCasesUI[0].SetActive(true);
                                UICasesWeapon[i] = WeaponsCasesUI[0];
                            }
                        }
                        else
                        {
                            WeaponsCasesUI[UIWeapons.IndexOf(WeaponsEqipid[i].name)].SetActive(true); //Включ UIWeapon
                            UICasesWeapon[i] = WeaponsCasesUI[UIWeapons.IndexOf(WeaponsEqipid[i].name)];
                            if (targetWeaponNumber == 1)
                            {
                                WeaponsCasesUI[UIWeapons.IndexOf(WeaponsEqipid[i].name)].transform.SetAsLastSibling();
                            }
                        }
                    } //Включ оружие в UIWeapons

                    // Each bag shows the weapons that are carried but not held, matched by child
                    // name, and hides the copy of the one in hand.
                    foreach (Transform bag in Bags)
                    {
                        foreach (GameObject WeaponIter in WeaponsEqipid) //Проверяем все оружия.
                        {
                            if (WeaponIter != null)
                            {
                                if (!WeaponIter.activeSelf)
                                {
                                    for (int k = 0; k < bag.childCount; k++)
                                    {
                                        if (bag.GetChild(k).name == WeaponIter.name)
                                            bag.GetChild(k).gameObject.SetActive(true);
                                    }
                                }
                                else
                                {
                                    for (int k = 0; k < bag.childCount; k++) //Выключ оружие
                                    {
                                        if (bag.GetChild(k).name == WeaponIter.name)
                                            bag.GetChild(k).gameObject.SetActive(false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Any path that did not return ends here: the current reload stops, the reload panel hides
        // and the floor object is unregistered and destroyed. During tutorial stage 0, step 3
        // shows the melee hint. Step 4 shows the next message and advances to step 5.
        if (wManager.isReload)
        {
            CurrentWeapon.GetComponent<WeaponManager>().EndReload();
        }
        ReloadPanel.SetActive(false);
        gManager.AllWeapons.Remove(obj);
        Destroy(obj); //Унечтожаем оружие с арены - для экономии производительности устройства.
        targetWeapon = null;
        if (GlobalData.TutorialStage == 0)
        {
            switch (FindObjectOfType<TutorialManager>().step)
            {
                case 3:
                    FindObjectOfType<TutorialManager>().ShowMessage("一种优秀的近战武器。它将帮助你与敌人作战。", 0.1f);
                    FindObjectOfType<TutorialManager>().OtherObj[4].SetActive(true);
                    return;
                case 4:
                    break;
                default:
                    return;
            }
            FindObjectOfType<TutorialManager>().ShowMessage("现在你有了真正的武器和弹药。让我们治愈并继续前进.", 0.1f);
            FindObjectOfType<TutorialManager>().step = 5;
        }

    }

    /// <summary>
    /// ПЕРЕКЛЮЧЕНИЕ ОРУЖИЯ.
    /// </summary>
    public void ChangeWeapon(int numberChange) //Скрипт для смены оружия по какой-то одной кнопке.
    {
        // Every carried weapon's reload is ended before switching. Selecting an empty slot leaves
        // the player bare-handed with type 0. The bag copies are then refreshed so only the weapon
        // not in hand is visible.
        if (numberChange == targetWeaponNumber)
        {
            return; //Если оружие является тем же самым что и номер по номеру выход.
        }

        foreach (GameObject weapon in WeaponsEqipid)
        { //Если джойстик останавливается а игрок продолжает перезарязку это всё останавливаем.
            if (weapon != null)
            {
                weapon.GetComponent<WeaponManager>().EndReload();
            }
        }
        if (CurrentWeapon != null)
        {
            CurrentWeapon.SetActive(false);
        } //Выбираем оружие по циферке и так делаем активным.

        if (WeaponsEqipid[numberChange] == null) //Если мы переключились на слот где ничего нет - игрок оголяется.
        {
            numberTypeWeapon = 0;
            targetWeaponNumber = numberChange;
            CurrentWeapon = null;
        }
        else                         //Меняем переменные.
        {
            CurrentWeapon = WeaponsEqipid[numberChange];
            wManager = CurrentWeapon.GetComponent<WeaponManager>();
            CurrentWeapon.SetActive(true);
            numberTypeWeapon = WeaponsEqipid[numberChange].GetComponent<WeaponManager>().WeaponType;
            targetWeaponNumber = numberChange;
        }
        foreach (Transform bag in Bags)
        {
            for (int i = 0; i < bag.childCount; i++)
            {
                if (WeaponsEqipid[0] != null && bag.GetChild(i).name == WeaponsEqipid[0].name)
                    bag.GetChild(i).gameObject.SetActive(!WeaponsEqipid[0].activeSelf);
                if (WeaponsEqipid[1] != null && bag.GetChild(i).name == WeaponsEqipid[1].name)
                    bag.GetChild(i).gameObject.SetActive(!WeaponsEqipid[1].activeSelf);
            }
        }
    }


    //Получение урона

    /// <summary>
    /// ПОЛУЧЕНИЕ УРОНА.
    /// </summary>
    public void Damage(int _damage, float dir, Vector2 pos)
    {
        // In tutorial stage 0 hits are ignored once health is below 30; at any other stage they
        // always land. Below player level 5 damage is cut to 20%, and only half of it, by integer
        // division, is taken from armor or, without armor, from health. For example, a 50 hit
        // becomes 10, and 5 is subtracted. Armor can go negative here until InputPlayer clamps it.
        if (GlobalData.TutorialStage >= 3 || GlobalData.TutorialStage != 0 || Health >= 30f)
        {
            if (GlobalData.LevelPlayer < 5)
                _damage = (int)Mathf.Round(_damage * 0.2f);

            if (Armor <= 0)
            {
                Health -= _damage / 2; //Берем из жизней.
                DamagePanel.Play("damage");
            }
            else
                Armor -= _damage / 2; //Берем из брони.

            anim.Play("Damage"); //Анимация урона.
            if (Health <= 0)
            {
                HealthText.text = 0.ToString();
                Death(dir); //Умер.
                Destroy(Instantiate(ParticleExtraBlood, pos, Quaternion.identity), 1);
            }
            else
            {
                if (Armor <= 0)
                {
                    Destroy(Instantiate(ParticleBlood, pos, Quaternion.identity), 1);
                }
            }
        }
    }
}
