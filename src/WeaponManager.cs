/*
 * Runs one weapon's firing and reloading frame by frame. Shoot plays a fire animation and takes
 * one round from the magazine (AmmoCaseCount), but only when no reload is running and the shot
 * timer has run out; an empty magazine starts a reload instead. Each Update first counts both
 * timers down, then lets ReloadUpdate move spare rounds from AmmoCount into the magazine once the
 * reload timer reaches zero, showing a fill bar for the player's weapon. EndReload hides that bar
 * and returns the animator to the idle state for the weapon type.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponManager : MonoBehaviour
{
    [Header("Weapon Property")]
    public int WeaponType;
    public int [] Damage;
    public float ShootDelay;
    public int MaxAmmoCase;
    /// <summary>
    /// Rounds loaded in the magazine, refilled to MaxAmmoCase in Start.
    /// </summary>
    public int AmmoCaseCount;
    public bool isAvtomatic;
    public int CritChance;
    public float ReloadDelay;
    public Transform Firepos;
    public PlayerController pController;
    [HideInInspector]
    public bool Velocity;
    public bool isEqipid = false;
    [Header("Other")]
    public Animator anim;
    /// <summary>
    /// Spare rounds outside the magazine; Update clamps this at zero.
    /// </summary>
    public int AmmoCount;
    /// <summary>
    /// Latched after a non-automatic shot, so a second shot needs StopShoot first.
    /// </summary>
    public bool isShoot;
    public bool isReload;
    public bool isPlayerWeapon = false;
    private GameObject panelReload;
    /// <summary>
    /// Both timers count seconds down and may end slightly below zero, so checks use &lt;= 0.
    /// </summary>
    private float _shootTimer;
    private float _reloadTimer;

    private void Awake()
    {
        // Only weapons not already equipped are added to GameManager's AllWeapons list.
        if (!isEqipid)
        {
            FindObjectOfType<GameManager>().AllWeapons.Add(gameObject);
        }
    }

    private void Start ()
    {
        AmmoCaseCount = MaxAmmoCase;
    }

    private void Update ()
    {
        UpdateManager();
        // Timers are lowered before ReloadUpdate runs, so a reload finishes in the same frame its
        // timer reaches zero.
        ReloadUpdate();

        if (AmmoCount < 0)
        {
            AmmoCount = 0;
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // On landing, the body is made static and the collider a trigger, so the weapon stays
        // where it fell.
        if (collider.tag == "Floor")
        {
            GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            GetComponent<Collider2D>().isTrigger = true;
        }
    }

    private void UpdateManager()
    {
        if (_shootTimer > 0)
        {
            _shootTimer -= Time.deltaTime;
        }

        if (_reloadTimer > 0)
        {
            _reloadTimer -= Time.deltaTime;
        }
    }

    public void Shoot()
    {
        // A reload in progress or WeaponType 0 blocks firing completely.
        if (isReload || WeaponType == 0)
        {
            return;
        }

        if (AmmoCaseCount > 0)
        {
            //If rifle
            if (isAvtomatic)
            {
                // This branch never sets isShoot, so any call made after the delay fires again,
                // giving at most one shot per ShootDelay.
                if (!isShoot)
                {
                    if (_shootTimer <= 0)
                    {
                        switch (WeaponType)
                        {
                            //Pistol
                            case 1:
                                {
                                    if (!Velocity)
                                    {
                                        anim.Play("pistol Shoot");
                                    }
                                    else
                                    {
                                        anim.Play("pistol Shoot run");
                                    }
                                    AmmoCaseCount--;
                                    _shootTimer = ShootDelay;
                                    break;
                                }
                            //Avtomat
                            case 2:
                                {
                                    if (!Velocity)
                                    {
                                        anim.Play("avtomat Shoot");
                                    }
                                    else
                                    {
                                        anim.Play("avtomat Shoot run");
                                    }
                                    AmmoCaseCount--;
                                    _shootTimer = ShootDelay;
                                    break;
                                }
                        }
                    }
                }
                
            }
            else
            {
                if (!isShoot)
                {
                    if (_shootTimer <= 0)
                    {
                        switch (WeaponType)
                        {
                            //Pistol
                            case 1:
                                {
                                    if (!Velocity)
                                    {
                                        anim.Play("pistol Shoot");
                                    }
                                    else
                                    {
                                        anim.Play("pistol Shoot run");
                                    }
                                    AmmoCaseCount--;
                                    _shootTimer = ShootDelay;
                                    // The latch makes this weapon fire once per trigger press.
                                    isShoot = true;
                                    break;
                                }
                            //Avtomat
                            case 2:
                                {
                                    if (!Velocity)
                                    {
                                        anim.Play("avtomat Shoot");
                                    }
                                    else
                                    {
                                        anim.Play("avtomat Shoot run");
                                    }
                                    AmmoCaseCount--;
                                    _shootTimer = ShootDelay;
                                    isShoot = true;
                                    break;
                                }
                        }
                    }
                }
            }
        }
        else
        {
            // An empty magazine starts a reload instead of firing.
            ReloadWeapon();
        }
    }

    public void StopShoot()
    {
        if (isShoot) { isShoot = false; }
    }

    public void ReloadWeapon()
    {
        // No reload starts while the shot delay is still running or when there are no spare
        // rounds.
        if (_shootTimer <= 0 && AmmoCount > 0)
        {
            StartReload(ReloadDelay);
        }
    }

    private void StartReload(float timeReload)
    {
        // The guard keeps a running reload from restarting its animation and timer.
        if (!isReload)
        {
            anim.Play("Reload");
            isReload = true;
           
            _reloadTimer = timeReload;
        }   
    }

    private void ReloadUpdate ()
    {
        if (isReload)
        {
            // A full magazine ends the reload at once, without spending any time.
            if (AmmoCaseCount == MaxAmmoCase)
            {
                EndReload();
                isReload = false;
                return;
            }

            if (isPlayerWeapon)
            {
                // The panel is found by position under the player's Canvas; its first child holds
                // the fill Image.
                panelReload = pController.transform.Find("Canvas").GetChild(0).GetChild(1).gameObject;
                panelReload.SetActive(true);
                // The fill is remaining time divided by ReloadDelay, so the bar drains from 1 to
                // 0; for example, ReloadDelay 2 with 0.5 s left gives 0.25.
                panelReload.transform.GetChild(0).GetComponent<Image>().fillAmount = 1 / ReloadDelay * _reloadTimer;
            }

            if (_reloadTimer <= 0)
            {
                //Make Reload
                if (AmmoCount >= MaxAmmoCase)
                {
                    AmmoCount -= (MaxAmmoCase - AmmoCaseCount);
                    AmmoCaseCount = MaxAmmoCase;
                }
                else
                {
                    // Here the spares number fewer than the capacity, so an empty magazine takes
                    // them all: 0 loaded and 12 spare gives 12 loaded and 0 spare.
                    if (AmmoCaseCount == 0)
                    {
                        AmmoCaseCount += AmmoCount;
                        AmmoCount = 0;
                    }
                    else
                    {
                        // With Max 30 and 25 loaded, 5 are needed: 20 spare gives 30 loaded and 15
                        // spare, while 3 spare gives 28 loaded and 0 spare.
                        int needed = MaxAmmoCase - AmmoCaseCount;
                        if (AmmoCount >= needed)
                        {
                            AmmoCount -= needed;
                            AmmoCaseCount = MaxAmmoCase;
                        }
                        else
                        {
                            AmmoCaseCount += AmmoCount;
                            AmmoCount = 0;
                        }
                    }           
                }

                EndReload();
                isReload = false;
            }
        }
    }

    public void EndReload()
    {
        // The panel is only set after a player weapon's reload has shown it.
        if (panelReload != null)
        {
            panelReload.SetActive(false);
            panelReload = null;
        }

        isReload = false;
        _reloadTimer = 0;
        // Weapon types other than 1 and 2 leave the animator as it is.
        switch (WeaponType)
        {
            //Pistol
            case 1:
                {
                    anim.Play("pistol");
                    break;
                }
            //Avtomat
            case 2:
                {
                    anim.Play("avtomat");
                    break;
                }
        }
    }
}
