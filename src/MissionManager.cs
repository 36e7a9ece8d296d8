/*
 * Runs a daily and weekly mission board: it picks missions, shows their progress, pays rewards
 * when they are claimed, and triggers reward chests once enough stars are collected. Start
 * restores the saved mission dates from PlayerPrefs and decides whether to keep the current
 * missions or roll new ones; either way it builds one row per mission slot by cloning a template.
 * Progress, stars, claimed flags and opened-chest flags live in GlobalData and are written to
 * PlayerPrefs as soon as they change. GetGift is the claim button's entry point and raises a flag
 * that Update consumes the next time the window is open, which may launch a chest. The chest flies
 * from its icon to the world origin and then opens the chest panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionManager : MonoBehaviour
{

    //Префабы
    public GameObject MissionWindow;

    /// <summary>
    /// Row template for one mission. It is cloned once per slot and then moved back to the last
    /// sibling. If the parent holds only the template and its clones, clone i therefore sits at
    /// sibling index i, which CheckComplitedMission relies on when it calls GetChild(i).
    /// </summary>
    public GameObject CaseMission;

    //Данные
    public Sprite[] IconMission;
    /// <summary>
    /// Indexed in step with GlobalData.isOpenedChest and ChestSprite. Slots 0-2 are the daily
    /// chests and 3-4 the weekly chests, so ChestOpenedMissionManager needs at least five entries
    /// here.
    /// </summary>
    public Image[] IconChest;
    public Sprite[] ChestSprite;

    /// <summary>
    /// Its fill is daily stars times 0.01, so 100 stars fill it completely and 60 stars fill it to
    /// 0.6.
    /// </summary>
    public Image DayliSliderImage;
    public Text DayliStarText;
    public Text WeekStarText;

    /// <summary>
    /// Turned on by CheckComplitedMission when some unclaimed mission has reached its target.
    /// Nothing shown here turns it off again.
    /// </summary>
    public GameObject WarningMission;
    /// <summary>
    /// Turned on or off by CheckNewReward according to whether any GlobalData.ChestCount entry is
    /// positive.
    /// </summary>
    public GameObject WarningChest;

    /// <summary>
    /// These five tables run in parallel, indexed by mission id 0-13. The same id chooses the
    /// switch case in CheckComplitedMission, the GlobalData.MissionValue counter it reads and the
    /// missionIcon entry, so an entry must be inserted or reordered in all of these places at once.
    /// </summary>
    string[] titleMission = { "年轻人", "中士", "杀手", "治疗者", "小鸡胜利者", "买方", "开始游戏", "探索者盔甲", "手枪爱好者", "猎枪爱好者", "ak47情人", "狙击手情人", "赤手空拳", "保镖" };
    string[] descriptionMission = { "消灭5个敌人", "消灭15个敌人", "消灭45个敌人", "伤口愈合5次", "赢得这轮比赛", "累积100 BP", "玩一个游戏", "找到并使用护甲", "用你的手枪消灭5个敌人", "用猎枪消灭5个敌人", "用ak47消灭5个敌人", "用狙击消灭死5个敌人", "用手消灭3个敌人", "用蝙蝠消灭5个敌人" };
    /// <summary>
    /// Reward paid by GetGift. Experience is shown in the row as the value times 100, so 0.3 shows
    /// as 30.
    /// </summary>
    int[] coinMission = { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 };
    float[] expMission = { 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f };
    /// <summary>
    /// Each claim adds this many stars to both the daily and the weekly counter, so every mission
    /// is worth 20 toward the 30/60/100 daily and 400/700 weekly chest thresholds.
    /// </summary>
    int[] starMission = { 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20 };

    [Header("Chest manager")]
    public GameObject ChestObj;
    public GameObject ChestOpenPanel;
    public PlaceOfChestManager PlaceManager;
    /// <summary>
    /// Raised by GetGift and InsertStars, then read and cleared by ChestOpenedMissionManager. The
    /// chest check therefore runs once after a star change rather than every frame. If the window
    /// is hidden, the flag waits until it is shown.
    /// </summary>
    bool isActiveChest = false;

    /// <summary>
    /// Icon per mission id, built in Start from the first three IconMission sprites. It has to be
    /// filled before either row builder runs.
    /// </summary>
    Sprite[] missionIcon;

    /// <summary>
    /// Calendar date, at midnight, of the day the current missions were rolled. It is restored by
    /// LoadData and compared with now in Start.
    /// </summary>
    DateTime newDay;
    /// <summary>
    /// Midnight date that the weekly star counter is measured from. When at least seven whole days
    /// have passed since it, Start resets the weekly state.
    /// </summary>
    DateTime newWeek;

    /// <summary>
    /// Runs in a fixed order: icons first, then the rows are built or rebuilt, then progress is
    /// drawn onto rows that must already exist.
    /// </summary>
    void Start()
    {
        // Fourteen entries, one per mission id, using IconMission[0], [1] or [2]. IconMission must
        // hold at least three sprites.
        missionIcon = new Sprite[]{ IconMission[0], IconMission[0], IconMission[0], IconMission[1], IconMission[1],
            IconMission[2], IconMission[1], IconMission[1], IconMission[0], IconMission[0], IconMission[0], IconMission[0], IconMission[1], IconMission[0]};

        // isGetMission is 0 until the first mission roll, so a first run starts both the day and
        // the week from today.
        if(GlobalData.isGetMission == 0)
        {
            StartMission();
            AddNewWeek();
        }
        else
        {
            LoadData();

            // TimeSpan.Days counts whole days and drops the remainder, so any time on the saved
            // day gives 0. For example, saved midnight plus 30 hours gives Days 1 and day -1,
            // which means new missions. If no date was saved, newDay is DateTime's default year-1
            // value and a new roll follows as well.
            int day = -DateTime.Now.Subtract(newDay).Days;
            int week = -DateTime.Now.Subtract(newWeek).Days;

            // Same calendar day: rebuild the rows from the saved mission ids and claim flags
            // without touching progress.
            if (day == 0)
            {
                BuildOldMission();
            }
            else
            {
                // New day: roll missions, then zero the daily stars, all progress counters and the
                // three daily chest flags, saving each one right away.
                StartMission();

                GlobalData.CountDayliStars = 0;
                PlayerPrefs.SetInt("CountDayliStars", GlobalData.CountDayliStars);

                // The counters are indexed by mission id, not by slot, so every id is zeroed and
                // not only the active ones.
                for(int i = 0;i < GlobalData.MissionValue.Length;i++)
                {
                    GlobalData.MissionValue[i] = 0;
                    PlayerPrefs.SetInt("MissionValue" + i, GlobalData.MissionValue[i]);
                }

                // Only chests 0-2 are daily. Chests 3 and 4 are left to the weekly check below.
                for(int i = 0;i < 3;i++)
                {
                    GlobalData.isOpenedChest[i] = 0;
                    PlayerPrefs.SetInt("isOpenedChest" + i, GlobalData.isOpenedChest[i]);
                }
            }

            // -6 or less is reached after seven whole days. For example, if the week started on
            // the 1st, at noon on the 8th Days is 7 and week is -7.
            if(week < -6)
            {
                AddNewWeek();

                GlobalData.CountWeekStars = 0;
                PlayerPrefs.SetInt("CountWeekStars", GlobalData.CountWeekStars);

                for(int i = 3;i < 5;i++)
                {
                    GlobalData.isOpenedChest[i] = 0;
                    PlayerPrefs.SetInt("isOpenedChest" + i, GlobalData.isOpenedChest[i]);
                }
            }
        }

        // CheckComplitedMission addresses rows by sibling index, so it has to run after one of the
        // row builders above.
        CheckComplitedMission();
        CheckNewReward();
    }

    void Update()
    {
        // The fly-in animation advances each frame while the chest object is active.
        CaseObjManager();
        IconChestManager();
        ChestOpenedMissionManager();

        // The G key adds 20 stars through the same path as a claim, which also reruns the chest
        // check.
        if (Input.GetKeyDown(KeyCode.G))
        {
            InsertStars();
        }
    }
    /// <summary>
    /// Works out the chest warning from the ChestCount totals. An empty array leaves the warning
    /// hidden.
    /// </summary>
    public void CheckNewReward()
    {
        bool isNewChest = false;
        for (int i = 0; i < GlobalData.ChestCount.Length; i++)
        {

            if (GlobalData.ChestCount[i] > 0)
            {
                isNewChest = true;
            }
        }

        WarningChest.SetActive(isNewChest);
    }

    /// <summary>
    /// Saves today's date, rolls and builds new missions, then marks missions as issued so later
    /// launches take the LoadData path in Start.
    /// </summary>
    void StartMission()
    {
        AddNewDay();

        CreateNewMissions();

        GlobalData.isGetMission = 1;
        PlayerPrefs.SetInt("isGetMission", GlobalData.isGetMission);
    }

    /// <summary>
    /// When the window is shown, each opened chest's icon is swapped to its ChestSprite image. The
    /// sprite comparison means the assignment is made only once.
    /// </summary>
    void IconChestManager()
    {
        if (!MissionWindow.activeSelf) return;

        for(int i = 0;i < IconChest.Length;i++)
        {
            if(GlobalData.isOpenedChest[i] == 1 && IconChest[i].sprite != ChestSprite[i])
            {
                IconChest[i].sprite = ChestSprite[i];
            }
        }
    }

    /// <summary>
    /// Fills every slot of SelectedActiveMission with a mission id not already in the list and
    /// builds a row for each. The slot count comes from the list's existing length.
    /// </summary>
    void CreateNewMissions()
    {
        for (int i = 0; i < GlobalData.SelectedActiveMission.Count; i++)
        {
            //создаем новую заготовку К
            GameObject caseObj = Instantiate(CaseMission, CaseMission.transform.parent);

            // Random.Range with int arguments excludes the upper bound, so the range is ids 0-13.
            int number = UnityEngine.Random.Range(0, titleMission.Length);

            // Rejection sampling against the whole list. The list still holds earlier ids in slots
            // not yet overwritten, so a new pick also avoids those.
            while (GlobalData.SelectedActiveMission.Contains(number))
            {
                number = UnityEngine.Random.Range(0, titleMission.Length);
            }

            // The id is stored per slot and the claim flag is cleared, and both are saved so that
            // a restart on the same day rebuilds the same board.
            GlobalData.SelectedActiveMission[i] = number;
            PlayerPrefs.SetInt("SelectedActiveMission" + i, GlobalData.SelectedActiveMission[i]);

            GlobalData.isCompliteMission[i] = 0;
            PlayerPrefs.SetInt("isCompliteMission" + i, GlobalData.isCompliteMission[i]);

            //назначает заготовке Название
            caseObj.SetActive(true);
            // The row name is the slot index. GetGift parses it back with int.Parse to find which
            // slot was claimed.
            caseObj.name = i.ToString();
            // Fixed row layout: child 0/0 is the icon, 1 the title, 2 the description, 3 the
            // stars, 4/0 the coins, 4/2 the experience, 5 the claim button (with 5/0 the fill and
            // 5/1 the label) and 6 the completed marker.
            caseObj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = missionIcon[GlobalData.SelectedActiveMission[i]];
            caseObj.transform.GetChild(1).GetComponent<Text>().text = titleMission[GlobalData.SelectedActiveMission[i]];
            caseObj.transform.GetChild(2).GetComponent<Text>().text = descriptionMission[GlobalData.SelectedActiveMission[i]];
            caseObj.transform.GetChild(3).GetComponent<Text>().text = starMission[GlobalData.SelectedActiveMission[i]].ToString();
            caseObj.transform.GetChild(4).GetChild(0).GetComponent<Text>().text = coinMission[GlobalData.SelectedActiveMission[i]].ToString();
            caseObj.transform.GetChild(4).GetChild(2).GetComponent<Text>().text = (expMission[GlobalData.SelectedActiveMission[i]] * 100).ToString();
            // Puts the template back at the end so the next clone takes the next index.
            CaseMission.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Moves the chest toward the world origin at 10 units per second while its scale eases from
    /// 0.5 toward 1. On arrival it hides the chest and shows the open panel.
    /// </summary>
    void CaseObjManager()
    {
        if (ChestObj.activeSelf)
        {
            ChestObj.transform.position = Vector2.MoveTowards(ChestObj.transform.position, Vector2.zero,
                Time.deltaTime * 10);

            ChestObj.transform.localScale = Vector2.Lerp(ChestObj.transform.localScale, Vector2.one, Time.deltaTime * 2.5f);

            // MoveTowards returns the target exactly once the remaining distance is within the
            // step, so an exact zero comparison does end the animation.
            if (Vector2.Distance(ChestObj.transform.position, Vector2.zero) == 0)
            {
                ChestOpenPanel.SetActive(true);
                ChestObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets up the fly-in for chest number (0-4). The number is passed on to PlaceManager and also
    /// chooses the sprite from PlaceManager's ChestSprite.
    /// </summary>
    void GetChest(int number, Vector2 startPos)
    {
        PlaceManager.numberChest = number;
        ChestObj.GetComponent<Image>().sprite = PlaceManager.ChestSprite[number];
        ChestObj.transform.localScale = new Vector2(0.5f, 0.5f);
        // Starts from the chest icon's world position, which ChestOpenedMissionManager passes in.
        ChestObj.transform.position = startPos;
        ChestObj.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the same day's rows from the saved ids. Claimed slots get the completion label and
    /// marker, the others only the base fields. Progress and button state are left for
    /// CheckComplitedMission.
    /// </summary>
    void BuildOldMission()
    {
        for (int i = 0; i < GlobalData.SelectedActiveMission.Count; i++)
        {
            //создаем новую заготовку К
            GameObject caseObj = Instantiate(CaseMission, CaseMission.transform.parent);

            // The claim flag comes from GlobalData. Only the slot ids are read back in LoadData.
            if(GlobalData.isCompliteMission[i] == 1)
            {
                //назначает заготовке Название
                caseObj.SetActive(true);
                caseObj.name = i.ToString();
                caseObj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = missionIcon[GlobalData.SelectedActiveMission[i]];
                caseObj.transform.GetChild(1).GetComponent<Text>().text = titleMission[GlobalData.SelectedActiveMission[i]];
                caseObj.transform.GetChild(2).GetComponent<Text>().text = descriptionMission[GlobalData.SelectedActiveMission[i]];
                caseObj.transform.GetChild(3).GetComponent<Text>().text = starMission[GlobalData.SelectedActiveMission[i]].ToString();
                caseObj.transform.GetChild(4).GetChild(0).GetComponent<Text>().text = coinMission[GlobalData.SelectedActiveMission[i]].ToString();
                caseObj.transform.GetChild(4).GetChild(2).GetComponent<Text>().text = (expMission[GlobalData.SelectedActiveMission[i]] * 100).ToString();
                caseObj.transform.GetChild(5).GetChild(1).GetComponent<Text>().text = "完成";
                caseObj.transform.GetChild(6).gameObject.SetActive(true);
                CaseMission.transform.SetAsLastSibling();
            }
            else
            {
                //назначает заготовке Название
                caseObj.SetActive(true);
                caseObj.name = i.ToString();
                caseObj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = missionIcon[GlobalData.SelectedActiveMission[i]];
                caseObj.transform.GetChild(1).GetComponent<Text>().text = titleMission[GlobalData.SelectedActiveMission[i]];
                caseObj.transform.GetChild(2).GetComponent<Text>().text = descriptionMission[GlobalData.SelectedActiveMission[i]];
                caseObj.transform.GetChild(3).GetComponent<Text>().text = starMission[GlobalData.SelectedActiveMission[i]].ToString();
                caseObj.transform.GetChild(4).GetChild(0).GetComponent<Text>().text = coinMission[GlobalData.SelectedActiveMission[i]].ToString();
                caseObj.transform.GetChild(4).GetChild(2).GetComponent<Text>().text = (expMission[GlobalData.SelectedActiveMission[i]] * 100).ToString();
                CaseMission.transform.SetAsLastSibling();
                // Hides the completed marker in case the template has it switched on.
                caseObj.transform.GetChild(6).gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Stores today's date at midnight under three separate integer keys, which LoadData puts back
    /// together.
    /// </summary>
    void AddNewDay()
    {
        // Built from year, month and day only, so the time of day is dropped and the day
        // comparison in Start works on whole calendar days.
        newDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        newDay.AddDays(1);

        PlayerPrefs.SetInt("YearMission", newDay.Year);
        PlayerPrefs.SetInt("MouthMission", newDay.Month);
        PlayerPrefs.SetInt("DayMission", newDay.Day);
    }

    /// <summary>
    /// Same storage as AddNewDay under the week keys. It runs on first launch and whenever Start
    /// finds that seven days have passed.
    /// </summary>
    void AddNewWeek()
    {
        newWeek = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        newWeek.AddDays(7);

        PlayerPrefs.SetInt("YearMissionWeek", newWeek.Year);
        PlayerPrefs.SetInt("MouthMissionWeek", newWeek.Month);
        PlayerPrefs.SetInt("DayMissionWeek", newWeek.Day);
    }

    /// <summary>
    /// Each value is read only if its key exists, so a missing key leaves the in-memory default in
    /// place.
    /// </summary>
    void LoadData()
    {
        if (PlayerPrefs.HasKey("YearMission"))
        {
            newDay = new DateTime(
            PlayerPrefs.GetInt("YearMission"),
            PlayerPrefs.GetInt("MouthMission"),
            PlayerPrefs.GetInt("DayMission"));
        }

        if (PlayerPrefs.HasKey("YearMissionWeek"))
        {
            newWeek = new DateTime(
            PlayerPrefs.GetInt("YearMissionWeek"),
            PlayerPrefs.GetInt("MouthMissionWeek"),
            PlayerPrefs.GetInt("DayMissionWeek"));
        }

        // Restores mission ids slot by slot. The list length itself comes from GlobalData, not
        // from the saved data.
        for(int i = 0;i < GlobalData.SelectedActiveMission.Count;i++)
        {
            if(PlayerPrefs.HasKey("SelectedActiveMission" + i))
            {
                GlobalData.SelectedActiveMission[i] = PlayerPrefs.GetInt("SelectedActiveMission" + i);
            }
        }
    }

    /// <summary>
    /// Draws the star totals, then for each slot compares the counter of that slot's mission id
    /// with its target. It fills the progress bar and shows either the count or the claim state.
    /// </summary>
    void CheckComplitedMission()
    {
        DayliStarText.text = GlobalData.CountDayliStars.ToString();
        WeekStarText.text = GlobalData.CountWeekStars.ToString();
        // Example: 40 daily stars give a fill of 0.4.
        DayliSliderImage.fillAmount = (GlobalData.CountDayliStars * 0.01f);

        // Rows are found by sibling index i under the template's parent, so they must be built in
        // slot order.
        for(int i = 0;i < GlobalData.SelectedActiveMission.Count;i++)
        {
            switch(GlobalData.SelectedActiveMission[i])
            {
                case 0:
                    // Target reached: an unclaimed slot gets an active claim button and the
                    // mission warning, and the bar is full either way.
                    if(GlobalData.MissionValue[0] >= 5)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        // A claimed slot keeps the completion label from the row builder. Only the
                        // fill is set here.
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            // 0.2 per step toward 5. For example, 3 kills give a fill of 0.6 and
                            // the label "3/5".
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.2f * GlobalData.MissionValue[0];
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[0] + "/5";
                    }
                break;

                case 1:
					if(GlobalData.MissionValue[1] >= 15)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        // Factor of one fifteenth: 9 of 15 gives about 0.6.
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.06666666666666665f * GlobalData.MissionValue[1];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[1] + "/15";
                    }
                break;

                case 2:
                    if (GlobalData.MissionValue[2] >= 45)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        // Factor of one forty-fifth: 18 of 45 gives 0.4.
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.02222222222222222f * GlobalData.MissionValue[2];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[2] + "/45";
                    }
                break;

                case 3:
					if(GlobalData.MissionValue[3] >= 5)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.2f * GlobalData.MissionValue[3];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[3] + "/5";
                    }
                break;

                case 4:
                    // Missions with a target of 1 use the raw counter as the fill, so 0 gives an
                    // empty bar.
                    if(GlobalData.MissionValue[4] >= 1)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = GlobalData.MissionValue[4];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[4] + "/1";
                    }
                break;

                case 5:
					if(GlobalData.MissionValue[5] >= 100)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        // 0.01 per point toward 100. For example, 45 gives 0.45 and the label
                        // "45/100".
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.01f * GlobalData.MissionValue[5];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[5] + "/100";
                    }
                break;
				case 6:
                    if(GlobalData.MissionValue[6] >= 1)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = GlobalData.MissionValue[6];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[6] + "/1";
                    }
                break;

                case 7:
                    if(GlobalData.MissionValue[7] >= 1)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = GlobalData.MissionValue[7];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[7] + "/1";
                    }
                break;

                case 8:
                    if(GlobalData.MissionValue[8] >= 5)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.2f * GlobalData.MissionValue[8];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[8] + "/5";
                    }
                break;

                case 9:
                    if (GlobalData.MissionValue[9] >= 5)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.2f * GlobalData.MissionValue[9];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[9] + "/5";
                    }
                break;

                case 10:
                    if (GlobalData.MissionValue[10] >= 5)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.2f * GlobalData.MissionValue[10];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[10] + "/5";
                    }
                break;

                case 11:
                    if (GlobalData.MissionValue[11] >= 5)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.2f * GlobalData.MissionValue[11];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[11] + "/5";
                    }
                break;

                case 12:
                    if (GlobalData.MissionValue[12] >= 3)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        // One third per step toward 3: 2 gives about 0.67.
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.33333333333333333333f * GlobalData.MissionValue[12];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[12] + "/3";
                    }
                break;

                case 13:
                    if (GlobalData.MissionValue[13] >= 5)
                    {
                        if (GlobalData.isCompliteMission[i] == 0)
                        {
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = "获取";
                            CaseMission.transform.parent.GetChild(i).GetChild(5).GetComponent<Button>().interactable = true;
                            WarningMission.SetActive(true);
                        }

                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else
                    {
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 0.2f * GlobalData.MissionValue[13];
                        CaseMission.transform.parent.GetChild(i).GetChild(5).GetChild(1).GetComponent<Text>().text = GlobalData.MissionValue[13] + "/5";
                    }
                break;
            }
        }
    }


    /// <summary>
    /// Claim handler for a mission row's button. obj must be a row whose name is its slot index. It
    /// pays coins, experience and stars, saves all of them, and marks the slot as claimed.
    /// </summary>
    public void GetGift(GameObject obj)
    {
        // Reverses the naming in the row builders, where slot i is named "i". A name that is not a
        // number makes int.Parse throw.
        int number = int.Parse(obj.name);

        //дает награду
        GlobalData.Coin += coinMission[GlobalData.SelectedActiveMission[number]];
        PlayerPrefs.SetInt("Coin", GlobalData.Coin);

        // 0.3 of experience per mission, saved with SetFloat because ExpPlayer is fractional.
        GlobalData.ExpPlayer += expMission[GlobalData.SelectedActiveMission[number]];
        PlayerPrefs.SetFloat("ExpPlayer", GlobalData.ExpPlayer);

        // Both star counters grow by the same amount. Only the daily counter is reset each day.
        GlobalData.CountDayliStars += starMission[GlobalData.SelectedActiveMission[number]];
        GlobalData.CountWeekStars += starMission[GlobalData.SelectedActiveMission[number]];

        PlayerPrefs.SetInt("CountDayliStars", GlobalData.CountDayliStars);
        PlayerPrefs.SetInt("CountWeekStars", GlobalData.CountWeekStars);

        DayliStarText.text = GlobalData.CountDayliStars.ToString();
        WeekStarText.text = GlobalData.CountWeekStars.ToString();

        DayliSliderImage.fillAmount = (GlobalData.CountDayliStars * 0.01f);

        // The flag is saved so that BuildOldMission shows this slot as claimed after a restart on
        // the same day.
        GlobalData.isCompliteMission[number] = 1;
        PlayerPrefs.SetInt("isCompliteMission" + number, GlobalData.isCompliteMission[number]);
        //дает отметку что задание ВЫПОЛНЕНО
        obj.transform.GetChild(6).gameObject.SetActive(true);
        //убирает текст получить
        obj.transform.GetChild(5).GetChild(1).GetComponent<Text>().text = "完成";

        // Refreshes the chest warning from ChestCount after the claim.
        CheckNewReward();

        // Lets the next Update with the window open check whether the new star total reaches a
        // chest threshold.
        isActiveChest = true;
    }

    /// <summary>
    /// Adds 20 stars to both counters and saves them, going through the same display and
    /// chest-check steps as GetGift, but without claiming any mission.
    /// </summary>
    void InsertStars()
    {
        GlobalData.CountDayliStars += 20;
        GlobalData.CountWeekStars += 20;

        PlayerPrefs.SetInt("CountDayliStars", GlobalData.CountDayliStars);
        PlayerPrefs.SetInt("CountWeekStars", GlobalData.CountWeekStars);

        DayliStarText.text = GlobalData.CountDayliStars.ToString();
        WeekStarText.text = GlobalData.CountWeekStars.ToString();

        DayliSliderImage.fillAmount = (GlobalData.CountDayliStars * 0.01f);
        isActiveChest = true;
    }

    /// <summary>
    /// Daily and weekly chests unlock in order. Each chest is checked only after the previous one
    /// is marked opened in isOpenedChest, so one check offers at most one daily and one weekly
    /// chest.
    /// </summary>
    void ChestOpenedMissionManager()
    {
        // Runs only while the window is visible, and only after a star change has raised the flag.
        if (!MissionWindow.activeSelf || !isActiveChest) return;

        //дневные
        if(GlobalData.isOpenedChest[0] == 0)
        {
            // First daily chest at 30 stars, which is two claimed missions at 20 each.
            if(GlobalData.CountDayliStars >= 30)
            {
                GetChest(0,IconChest[0].transform.position);
            }
        }
        else if(GlobalData.isOpenedChest[0] == 1 && GlobalData.isOpenedChest[1] == 0)
        {
            // Second daily chest at 60 stars, checked only once chest 0 is opened.
            if (GlobalData.CountDayliStars >= 60)
            {
                GetChest(1, IconChest[1].transform.position);
            }
        }
        else if(GlobalData.isOpenedChest[1] == 1 && GlobalData.isOpenedChest[2] == 0)
        {
            // Third daily chest when the daily total equals exactly 100.
            if (GlobalData.CountDayliStars == 100)
            {
                GetChest(2, IconChest[2].transform.position);
            }
        }


        //недельные
        if (GlobalData.isOpenedChest[3] == 0)
        {
            // First weekly chest at 400 stars, which is twenty claims at 20 each.
            if (GlobalData.CountWeekStars >= 400)
            {
                GetChest(3, IconChest[3].transform.position);
            }
        }
        else if (GlobalData.isOpenedChest[3] == 1 && GlobalData.isOpenedChest[4] == 0)
        {
            // Second weekly chest when the weekly total equals exactly 700, checked once chest 3
            // is opened.
            if (GlobalData.CountWeekStars == 700)
            {
                GetChest(4, IconChest[4].transform.position);
            }
        }

        // The flag is cleared whether or not a chest was launched, so the next check waits for
        // another star change.
        isActiveChest = false;
    }
}
