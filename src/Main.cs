/*
 * Drives the main menu scene: Awake copies saved PlayerPrefs values into the static GlobalData
 * store and the daily-reward manager, and Start then fills the menu widgets from GlobalData. The
 * public Open and Close window methods each start a coroutine that plays the BlackPanel "Close"
 * animation, waits 0.5 seconds, swaps which window GameObjects are active, then plays "Open".
 * Choices and purchases are written to PlayerPrefs as soon as they are made, so the next Awake
 * restores them. Starting a match fills a loading bar in Update over about two seconds, then loads
 * the "Game" or "Tutorial" scene depending on the tutorial stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
    /// <summary>
    /// When set, Start skips the logo coroutine, so the logo and internet-check windows are left as
    /// they are in the scene.
    /// </summary>
    public bool isTest;
    [Header("Windows")]
    public GameObject StartLogoWindow;
    public GameObject CheckInternetWindow;
    public GameObject StartMainWindow;
    public GameObject MainWindow;
    public GameObject SettingWindow;
    public GameObject SelectFlagWindow;
    public GameObject SelectAvatarWindow;
    public GameObject ShopWindow;
    public GameObject LeaderboardWindow;
    public GameObject MissionWindow;
    public GameObject RewardWindow;

    [Header("The first start window")]
    public InputField NameInput;
    public Image FlagSelected;
    public List<Sprite> AllFalgSprite;

    [Header("Main window")]
    public Image FlagImageMain;
    public Text NicknameMain;
    public Text CoinMain;
    public Text CoinSelectAvatars;
    public Text GemsMain;
    public Text LevelMain;
    public Image ExpBar;

    [Header("Loading game")]
    public Image LoadingBar;
    public Animator MainAnim;
    public Animator LoadingAnim;

    [Header("Avatars")]
    public Sprite[] AllAvatars;
    public Image[] AvatarsImage;
    [Space(5)]
    public Image[] AvatarGridImage;

    [Header("No ADS Buttons")]
    public GameObject[] NoADSButtons;

    [Space(10)]
    public DayliReward dayManager;

    public Animator BlackPanel;

    private bool isLoading;
    /// <summary>
    /// Flag sprite name held locally while the player picks on the first-start window; it reaches
    /// GlobalData and PlayerPrefs only in StartMainCorountine, and "us" is what gets saved if no
    /// flag was picked.
    /// </summary>
    private string nameFlag = "us";
    private int _stepsLoading;
    private float timeProgress = 2f;
    private int countLoadedPlayer;
    /// <summary>
    /// Coin price per avatar index, parallel to levelAvatars; indices 0 to 2 cost nothing, so only
    /// 3 and up are ever bought.
    /// </summary>
    private int[] priceAvatars = { 0, 0, 0, 250, 350, 650, 1000 };
    /// <summary>
    /// Minimum player level per avatar index; SelectAvatar and InitAvatars both index this with
    /// avatar numbers, so AvatarGridImage must not have more than seven entries.
    /// </summary>
    private int[] levelAvatars = { 1, 5, 10, 15, 20, 25, 30 };
    /// <summary>
    /// Index into AllAvatars and AvatarGridImage for the avatar currently shown; restored from
    /// PlayerPrefs in LoadData and 0 if never saved.
    /// </summary>
    private int avatarSelectedNumber;


    void Awake()
    {
        Application.targetFrameRate = 60;
        // Runs in Awake so GlobalData already holds the saved values when Start reads them to
        // build the menu.
        LoadData();
        // Builds a suffix from the current round count, for example RoundCount 3 gives "_round_3".
        GlobalData.RoundNumber = "_round_" + GlobalData.RoundCount;
       
    }

    void Start()
    {
        Android_Unity_Ads.ChaPing_Id = 1002;
        Android_Unity_Ads.ChaPingShow();

        // The session counter grows only on a first game, but it is written back on every Start,
        // so the stored value always matches GlobalData.
        if (GlobalData.isFirstGame)
        {
            GlobalData.SessionCount++;
        }
        PlayerPrefs.SetInt("SessionCount", GlobalData.SessionCount);


       

        InitAvatars();

        if (!isTest)
        {
            // Unity runs a coroutine synchronously up to its first yield, so the logo coroutine
            // reads GlobalData.isLoading here, before the block below clears it.
            StartCoroutine(StartLogoCorountine());
        }

        FlagImageMain.sprite = AllFalgSprite.Find(x => x.name == GlobalData.nameFlag);
        NicknameMain.text = GlobalData.Nickname;
        LevelMain.text = GlobalData.LevelPlayer.ToString();
        ExpBar.fillAmount = GlobalData.ExpPlayer;

        // A one-shot request from another scene to go straight to loading: the main window is
        // hidden, the bar starts filling in LoadingManager, and the flag is reset so it is used
        // only once.
        if (GlobalData.isLoading)
        {
            MainWindow.SetActive(false);
            LoadingAnim.gameObject.SetActive(true);
            isLoading = true;
            GlobalData.isLoading = false;
        }

        // From stage 3 on, a nickname and flag already exist, so the first-start inputs are
        // prefilled and nameFlag is kept in sync in case the player confirms again without
        // picking.
        if(GlobalData.TutorialStage >= 3)
        {
            NameInput.text = GlobalData.Nickname;
            FlagSelected.sprite = AllFalgSprite.Find(x => x.name == GlobalData.nameFlag); 
            nameFlag = GlobalData.nameFlag;
        }

        // Every "no ads" button is shown only while GlobalData.NoADSPurchaser is 0, which
        // NoADSPurchase sets to 1.
        for (int i = 0; i < NoADSButtons.Length; i++)
        {
            if(GlobalData.NoADSPurchaser == 0)
            {
                NoADSButtons[i].SetActive(true);
            }
            else
            {
                NoADSButtons[i].SetActive(false);
            }
        }

    }

    /// <summary>
    /// Called every frame from Update, so coin and gem labels follow any change to GlobalData made
    /// elsewhere, such as the coin spent in SelectAvatar.
    /// </summary>
    void TextManager() {

        CoinMain.text = GlobalData.Coin.ToString();
        CoinSelectAvatars.text = GlobalData.Coin.ToString();
        GemsMain.text = GlobalData.Diamond.ToString();

    }

    void Update()
    {
        LoadingManager();
        TextManager();
        if (Input.GetKeyDown(KeyCode.D))
        {
            PlayerPrefs.DeleteAll();
            print("Delete all data");
            
        }
        

      
    }

    /// <summary>
    /// Each key is read only if it exists, so on a fresh install every GlobalData field keeps its
    /// default value. Array entries are stored under the key name plus index, for example
    /// "isOpenedAvatars3", and the length of the in-memory array decides how many keys are tried.
    /// </summary>
    void LoadData(){

       

        if (PlayerPrefs.HasKey("SessionCount"))
        {
            GlobalData.SessionCount = PlayerPrefs.GetInt("SessionCount");
        }

        if (PlayerPrefs.HasKey("isReadyShowLevelUp"))
        {
            GlobalData.isReadyShowLevelUp = PlayerPrefs.GetInt("isReadyShowLevelUp");
        }

        if (PlayerPrefs.HasKey("isFirstStart"))
        {
            GlobalData.isFirstStart = PlayerPrefs.GetInt("isFirstStart");
        }

        // Date 
        if (PlayerPrefs.HasKey("Day"))
        {
            // savedDate holds day, month and year at indices 0, 1 and 2.
            dayManager.savedDate[0] = PlayerPrefs.GetInt("Day");
        }
        if (PlayerPrefs.HasKey("Month"))
        {
            dayManager.savedDate[1] = PlayerPrefs.GetInt("Month");
        }
        if (PlayerPrefs.HasKey("Year"))
        {
            dayManager.savedDate[2] = PlayerPrefs.GetInt("Year");
        }

        if (PlayerPrefs.HasKey("Nickname"))
        {
            GlobalData.Nickname = PlayerPrefs.GetString("Nickname");
        }
        // The key says number but it holds the flag sprite name string that Start and SelectFlag
        // match against AllFalgSprite.
        if (PlayerPrefs.HasKey("NumberFlag"))
        {
            GlobalData.nameFlag = PlayerPrefs.GetString("NumberFlag");
        }

        if (PlayerPrefs.HasKey("Coin"))
        {
            GlobalData.Coin = PlayerPrefs.GetInt("Coin");
        }
        if (PlayerPrefs.HasKey("Diamond"))
        {
            GlobalData.Diamond = PlayerPrefs.GetInt("Diamond");
        }

        if (PlayerPrefs.HasKey("AvatarNumber"))
        {
            GlobalData.AvatarNumber = PlayerPrefs.GetInt("AvatarNumber");
        }

        if (PlayerPrefs.HasKey("LevelPlayer"))
        {
            GlobalData.LevelPlayer = PlayerPrefs.GetInt("LevelPlayer");
        }
        if (PlayerPrefs.HasKey("ExpPlayer"))
        {
            GlobalData.ExpPlayer = PlayerPrefs.GetFloat("ExpPlayer");
        }

        if (PlayerPrefs.HasKey("avatarSelectedNumber"))
        {
            avatarSelectedNumber = PlayerPrefs.GetInt("avatarSelectedNumber");
        }

        if (PlayerPrefs.HasKey("SelectedSkin"))
        {
            GlobalData.SelectedSkin = PlayerPrefs.GetInt("SelectedSkin");
        }

        if (PlayerPrefs.HasKey("NoADSPurchaser"))
        {
            GlobalData.NoADSPurchaser = PlayerPrefs.GetInt("NoADSPurchaser");
        }

        if (PlayerPrefs.HasKey("LeadboardKills"))
        {
            GlobalData.LeadboardKills = PlayerPrefs.GetInt("LeadboardKills");
        }

        if (PlayerPrefs.HasKey("TutorialStage"))
        {
            GlobalData.TutorialStage = PlayerPrefs.GetInt("TutorialStage");
        }

        if (PlayerPrefs.HasKey("Tutorial_step"))
        {
            GlobalData.Tutorial_step = PlayerPrefs.GetInt("Tutorial_step");
        }

        for (int i = 0; i < GlobalData.isOpenedAvatars.Length; i++)
        {
            if (PlayerPrefs.HasKey("isOpenedAvatars" + i))
            {
                GlobalData.isOpenedAvatars[i] = PlayerPrefs.GetInt("isOpenedAvatars" + i);
            }
        }

        for (int i = 0; i < GlobalData.isOpenedSkins.Length; i++)
        {
            if (PlayerPrefs.HasKey("isOpenedSkins" + i))
            {
                GlobalData.isOpenedSkins[i] = PlayerPrefs.GetInt("isOpenedSkins" + i);
            }
        }

        for (int i = 0; i < dayManager.OpenedDays.Length; i++)
        {
            if (PlayerPrefs.HasKey("OpenedDays" + i))
            {
                dayManager.OpenedDays[i] = PlayerPrefs.GetInt("OpenedDays" + i);
            }
        }

        for (int i = 0; i < GlobalData.ChestCount.Length; i++)
        {
            if (PlayerPrefs.HasKey("ChestCount" + i))
            {
                GlobalData.ChestCount[i] = PlayerPrefs.GetInt("ChestCount" + i);
            }
        }
        for (int i = 0; i < GlobalData.isOpenedChest.Length; i++)
        {
            if (PlayerPrefs.HasKey("isOpenedChest" + i))
            {
                GlobalData.isOpenedChest[i] = PlayerPrefs.GetInt("isOpenedChest" + i);
            }
        }

        // Missions 

        if (PlayerPrefs.HasKey("CountDayliStars"))
        {
            GlobalData.CountDayliStars = PlayerPrefs.GetInt("CountDayliStars");
        }
        if(PlayerPrefs.HasKey("CountWeekStars"))
        {
            GlobalData.CountWeekStars = PlayerPrefs.GetInt("CountWeekStars");
        }
        if(PlayerPrefs.HasKey("isGetMission"))
        {
            GlobalData.isGetMission = PlayerPrefs.GetInt("isGetMission");
        }

        // The same index reads both mission arrays, so isCompliteMission must be at least as long
        // as MissionValue.
        for (int i = 0; i < GlobalData.MissionValue.Length; i++)
        {
            if (PlayerPrefs.HasKey("MissionValue" + i))
            {
                GlobalData.MissionValue[i] = PlayerPrefs.GetInt("MissionValue" + i);
            }
            if (PlayerPrefs.HasKey("isCompliteMission" + i))
            {
                GlobalData.isCompliteMission[i] = PlayerPrefs.GetInt("isCompliteMission" + i);
            }
        }

    }

    /// <summary>
    /// Hides the buttons at once and saves 1, so Start hides them on every later launch as well.
    /// </summary>
    public void NoADSPurchase()
    {
        for (int i = 0; i < NoADSButtons.Length; i++)
        {
            NoADSButtons[i].SetActive(false);
        }

        GlobalData.NoADSPurchaser = 1;
        PlayerPrefs.SetInt("NoADSPurchaser", GlobalData.NoADSPurchaser);
    }

    IEnumerator StartLogoCorountine()
    {
        
        // On a first game with no pending load, the logo stays up for 2.75 seconds before the
        // internet-check window opens over it; in every other case the logo is hidden right away,
        // and the check window opens only when no load is pending.
        if(GlobalData.isFirstGame)
        {
            if (!GlobalData.isLoading)
            {
                yield return new WaitForSeconds(2.75f);
                CheckInternetWindow.SetActive(true);

            }
            else
            {
                StartLogoWindow.SetActive(false);
            }
        }
        else
        {
            if (!GlobalData.isLoading)
            {
                StartLogoWindow.SetActive(false);
                CheckInternetWindow.SetActive(true);

            }
            else
            {
                StartLogoWindow.SetActive(false);
            }
        }
        
    }

    void LoadingManager() {

        if (isLoading)
        {
            // Adds half of the frame time, so the bar goes from 0 to 1 in about two seconds; at 60
            // frames per second each frame adds roughly 0.0083.
            LoadingBar.fillAmount += Time.deltaTime * 0.5f;
            if(LoadingBar.fillAmount >= 1f)
            {
                // Cleared before the coroutine starts so the next frame does not start it a second
                // time.
                isLoading = false;
                StartCoroutine(StartGameCorountine());
            }
        }
    }

    IEnumerator StartGameCorountine() {

        BlackPanel.Play("Close");
        yield return new WaitForSeconds(0.5f);

        // Stage 3 or higher loads "Game" and stage 0 loads "Tutorial"; for stages 1 and 2 neither
        // branch runs and no scene is loaded here.
        if (GlobalData.TutorialStage >= 3)
        {
            SceneManager.LoadScene("Game");
        }
        else if(GlobalData.TutorialStage == 0)
        {
            SceneManager.LoadScene("Tutorial");

        }

    }

    public void StartLoading() {
        StartCoroutine(StartLoadingCorountine());
    }

    /// <summary>
    /// Unlike the other transitions this one plays MainAnim rather than BlackPanel, and the bar
    /// starts filling from the next Update once isLoading is true.
    /// </summary>
    IEnumerator StartLoadingCorountine() {

        MainAnim.Play("Close");
        yield return new WaitForSeconds(0.5f);
        LoadingAnim.gameObject.SetActive(true);

        isLoading = true;
    }

    public void StartMain()
    {
        // An empty nickname makes the confirm button do nothing.
        if (NameInput.text != "")
        {
            StartCoroutine(StartMainCorountine());

            // In the tutorial at step 8, confirming the name also shows the closing tutorial
            // message after one second.
            if (FindObjectOfType<TutorialManager>().step == 8)
            {
                FindObjectOfType<TutorialManager>().ShowMessage("很好！现在你已经得到了充分的指导，准备好了一场真正的战斗。别忘了多来提高你的战斗力，战场上见！", 1f);
            }
        }
    }

    public void OpenSelectedFlagWindow(bool open) {
        StartCoroutine(SelectFlagCorountine(open));
    }

    public void OpenSelectedAvatarWindow(bool open)
    {
        StartCoroutine(SelectAvatarCorountine(open));
    }

    public void SelectFlag(Image image) {
        // The clicked image's sprite name is looked up in AllFalgSprite, so every selectable image
        // must use a sprite from that list.
        FlagSelected.sprite = AllFalgSprite.Find(x => x.name == image.sprite.name);
        FlagImageMain.sprite = FlagSelected.sprite;
        nameFlag = AllFalgSprite.Find(x => x.name == image.sprite.name).name;
        StartCoroutine(SelectFlagCorountine(false));
    }

    /// <summary>
    /// A locked or unaffordable avatar changes nothing, though InitAvatars still refreshes the
    /// grid. Example: avatar 3 needs level 15 and 250 coins; with level 15 and 300 coins it is
    /// unlocked, selected, saved, and 50 coins remain.
    /// </summary>
    public void SelectAvatar(int number) {

        if(GlobalData.LevelPlayer >= levelAvatars[number])
        {
            if (GlobalData.isOpenedAvatars[number] == 1)
            {
                avatarSelectedNumber = number;
                PlayerPrefs.SetInt("avatarSelectedNumber", avatarSelectedNumber);

                foreach(Image Avatar in AvatarsImage)
                {
                    Avatar.sprite = AllAvatars[number];
                }

                foreach (Image AvatarGird in AvatarGridImage)
                {
                    AvatarGird.enabled = false;
                }
                AvatarGridImage[number].enabled = true;

            }
            else
            {
                if(GlobalData.Coin >= priceAvatars[number])
                {

                    GlobalData.isOpenedAvatars[number] = 1;
                    PlayerPrefs.SetInt("isOpenedAvatars" + number, GlobalData.isOpenedAvatars[number]);


                    avatarSelectedNumber = number;
                    PlayerPrefs.SetInt("avatarSelectedNumber", avatarSelectedNumber);

                    foreach (Image Avatar in AvatarsImage)
                    {
                        Avatar.sprite = AllAvatars[number];
                    }

                    foreach (Image AvatarGird in AvatarGridImage)
                    {
                        AvatarGird.enabled = false;
                    }
                    AvatarGridImage[number].enabled = true;

                    // Hides the grid cell's second child for the avatar just bought, which
                    // InitAvatars also does for every owned avatar above index 2.
                    AvatarGridImage[number].transform.GetChild(1).gameObject.SetActive(false);

                    GlobalData.Coin -= priceAvatars[number];
                    PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                }
            }
        }
        // Runs on every path, so the grid colours match the current level and ownership after each
        // click.
        InitAvatars();
    }

    /// <summary>
    /// Shows the selected avatar in every avatar image and highlights its grid cell. Each cell's
    /// first child turns white only when the level requirement is met and the avatar is owned, and
    /// gray otherwise.
    /// </summary>
    void InitAvatars() {

        foreach (Image Avatar in AvatarsImage)
        {
            Avatar.sprite = AllAvatars[avatarSelectedNumber];
        }

        foreach (Image AvatarGird in AvatarGridImage)
        {
            AvatarGird.enabled = false;
        }
        AvatarGridImage[avatarSelectedNumber].enabled = true;

        for (int i = 0; i < AvatarGridImage.Length; i++)
        {

            if(GlobalData.LevelPlayer >= levelAvatars[i])
            {
                if (GlobalData.isOpenedAvatars[i] == 1)
                {
                    AvatarGridImage[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
                    // Only indices 3 and up have a price, so only their cells have a second child
                    // to hide once owned.
                    if(i > 2)
                    {
                        AvatarGridImage[i].transform.GetChild(1).gameObject.SetActive(false);
                    }
                        
                }
                else
                {
                    AvatarGridImage[i].transform.GetChild(0).GetComponent<Image>().color = Color.gray;
                }
            }
            else
            {
                AvatarGridImage[i].transform.GetChild(0).GetComponent<Image>().color = Color.gray;
            }
           


        }



       


    }

    IEnumerator StartMainCorountine() {

        // The name and flag are saved before the fade starts, so they persist even if the
        // transition is interrupted.
        GlobalData.Nickname = NameInput.text;
        PlayerPrefs.SetString("Nickname", NameInput.text);
        NicknameMain.text = GlobalData.Nickname;
        GlobalData.nameFlag = nameFlag;
        PlayerPrefs.SetString("NumberFlag", nameFlag);

        BlackPanel.Play("Close");
        yield return new WaitForSeconds(0.5f);


        StartMainWindow.SetActive(false);
        MainWindow.SetActive(true);

        BlackPanel.Play("Open");

        InitAvatars();

        // Waits for the "Open" animation before showing the daily reward, so the reward does not
        // appear over a fading screen.
        yield return new WaitForSeconds(0.5f);

        dayManager.ShowReward();
    }

    /// <summary>
    /// Same fade-and-swap pattern as the other window coroutines; the 0.5 second wait gives the
    /// "Close" animation time to cover the screen before windows are swapped.
    /// </summary>
    IEnumerator SelectFlagCorountine(bool open) {

        if(open)
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            SelectFlagWindow.SetActive(true);
            StartMainWindow.SetActive(false);

            BlackPanel.Play("Open");

        }
        else
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            SelectFlagWindow.SetActive(false);
            StartMainWindow.SetActive(true);

            BlackPanel.Play("Open");
        }

    }

    IEnumerator SelectAvatarCorountine(bool open)
    {
        if (open)
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            SelectAvatarWindow.SetActive(true);
            StartMainWindow.SetActive(false);

            BlackPanel.Play("Open");

        }
        else
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            SelectAvatarWindow.SetActive(false);
            StartMainWindow.SetActive(true);

            BlackPanel.Play("Open");
        }
    }

    /// <summary>
    /// Toggles between the settings window and the main window with the fade transition.
    /// </summary>
    public void OpenSetting(bool isOpen)
    {
        StartCoroutine(OpenSettingCorountine(isOpen));
    }

    IEnumerator OpenSettingCorountine(bool isOpen)
    {
        if (isOpen)
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            SettingWindow.SetActive(true);
            MainWindow.SetActive(false);

            BlackPanel.Play("Open");

        }
        else
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            SettingWindow.SetActive(false);
            MainWindow.SetActive(true);

            BlackPanel.Play("Open");
        }
    }

    public void OpenEditorCharaters(string name_screen)
    {
        StartCoroutine(OpenEditorCorountine());
    }

    /// <summary>
    /// Closes both settings and main windows and returns to the first-start window, where name,
    /// flag and avatar can be changed; confirming goes through StartMain again.
    /// </summary>
    IEnumerator OpenEditorCorountine()
    {
        BlackPanel.Play("Close");
        yield return new WaitForSeconds(0.5f);


        SettingWindow.SetActive(false);
        MainWindow.SetActive(false);
        StartMainWindow.SetActive(true);

        BlackPanel.Play("Open");
    }

    public void OpenShop()
    {
        StartCoroutine(OpenShopCorountine());
    }

    IEnumerator OpenShopCorountine()
    {
        BlackPanel.Play("Close");
        yield return new WaitForSeconds(0.5f);

        MainWindow.SetActive(false);
        ShopWindow.SetActive(true);

        // Opens the shared shop window on entry 0; the gem and coin methods below reuse it with
        // entries 2 and 1.
        ShopWindow.GetComponent<Shop_Manager>().SelectWindow(0);

        BlackPanel.Play("Open");
    }

    public void CloseShop()
    {
        StartCoroutine(CloseShopCorountine());
    }

    IEnumerator CloseShopCorountine()
    {
        BlackPanel.Play("Close");
        yield return new WaitForSeconds(0.5f);

        MainWindow.SetActive(true);
        ShopWindow.SetActive(false);

        BlackPanel.Play("Open");
    }

  

    public void OpenPurchaserGem()
    {
        StartCoroutine(OpenPurchaserGemCorountine());
    }

    IEnumerator OpenPurchaserGemCorountine()
    {
        BlackPanel.Play("Close");
        yield return new WaitForSeconds(0.5f);

        MainWindow.SetActive(false);
        ShopWindow.SetActive(true);

        ShopWindow.GetComponent<Shop_Manager>().SelectWindow(2);



        BlackPanel.Play("Open");
    }

    public void OpenPurchaserCoin()
    {
        StartCoroutine(OpenPurchaserCoinCorountine());
    }

    IEnumerator OpenPurchaserCoinCorountine()
    {
        BlackPanel.Play("Close");
        yield return new WaitForSeconds(0.5f);

        MainWindow.SetActive(false);
        ShopWindow.SetActive(true);

        ShopWindow.GetComponent<Shop_Manager>().SelectWindow(1);
        

        BlackPanel.Play("Open");
    }

    public void OpenLeaderboard(bool isOpen)
    {
        StartCoroutine(OpenLeaderboardCorountine(isOpen));
    }

    IEnumerator OpenLeaderboardCorountine(bool isOpen)
    {
        if (isOpen)
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            MainWindow.SetActive(false);
            LeaderboardWindow.SetActive(true);

            BlackPanel.Play("Open");

        }
        else
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            MainWindow.SetActive(true);
            LeaderboardWindow.SetActive(false);

            BlackPanel.Play("Open");
        }
    }

    /// <summary>
    /// Public and started from outside this class; it shows the main window without the fade, then
    /// opens the daily reward after 0.5 seconds.
    /// </summary>
    public IEnumerator StartDaysCorountine()
    {
        MainWindow.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        dayManager.ShowReward();
    }

    public void OpenMission(bool isOpen)
    {
        StartCoroutine(OpenMissionCorountine(isOpen));

        // The coroutine is only started here, so this tutorial check runs in the same frame,
        // before the windows swap. Closing missions at tutorial step 4 shows the shop hint, hides
        // the first extra tutorial object and advances to step 5.
        if(!isOpen && GlobalData.TutorialStage == 0 && FindObjectOfType<TutorialManager>().step == 4)
        {
            FindObjectOfType<TutorialManager>().ShowMessage("顺便说一下，别忘了去“商店”，在那里你可以买到很酷的皮肤，用水晶换硬币", 1f);
            FindObjectOfType<TutorialManager>().OtherObj[0].SetActive(false);
            FindObjectOfType<TutorialManager>().step = 5;
        }
    }

    IEnumerator OpenMissionCorountine(bool isOpen)
    {
        if (isOpen)
        {
            // Opening missions, like opening the reward chest, sets the ad id to 1001 and shows an
            // ad before the transition, while Start uses 1002.
            Android_Unity_Ads.ChaPing_Id = 1001;
            Android_Unity_Ads.ChaPingShow();
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            MainWindow.SetActive(false);
            MissionWindow.SetActive(true);




            BlackPanel.Play("Open");

        }
        else
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            MainWindow.SetActive(true);
            MissionWindow.SetActive(false);

            BlackPanel.Play("Open");
        }
    }

    public void OpenRewardChest(bool isOpen)
    {
        StartCoroutine(OpenRewardChestCorountine(isOpen));

        // Closing the chest window at tutorial step 2 points the player to missions and advances
        // to step 3, which OpenMission then moves on from at step 4.
        if (!isOpen && GlobalData.TutorialStage == 0 && FindObjectOfType<TutorialManager>().step == 2)
        {
            FindObjectOfType<TutorialManager>().ShowMessage("现在打开“任务”窗口，看看你今天有什么战斗任务", 1f);
            FindObjectOfType<TutorialManager>().OtherObj[0].SetActive(false);
            FindObjectOfType<TutorialManager>().step = 3;
        }
    }

    IEnumerator OpenRewardChestCorountine(bool isOpen)
    {
        if (isOpen)
        {
            Android_Unity_Ads.ChaPing_Id = 1001;
            Android_Unity_Ads.ChaPingShow();
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            MainWindow.SetActive(false);
            RewardWindow.SetActive(true);




            BlackPanel.Play("Open");

        }
        else
        {
            BlackPanel.Play("Close");
            yield return new WaitForSeconds(0.5f);


            MainWindow.SetActive(true);
            RewardWindow.SetActive(false);

            BlackPanel.Play("Open");
        }
    }

}
