/*
 * Runs two reward systems. A seven-day calendar counts whole days since a saved start date and
 * lets the player claim that day's prize once; it resets the start date when the previous day went
 * unclaimed. A timed chest counts down to a stored moment whose delay grows with each chest
 * earned. When the countdown expires, the chest waits to be claimed through a rewarded video, and
 * after the claim a new countdown starts. Progress is kept in PlayerPrefs and GlobalData, and
 * DayliReward.ins lets the ad bridge reach this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DayliReward : MonoBehaviour
{
    
    /// <summary>
    /// Holds the day, month and year of the calendar start, in that order; Start builds currentDate
    /// from them.
    /// </summary>
    public int[] savedDate = new int[3];
    /// <summary>
    /// One flag per calendar day, set to 1 once claimed and persisted as OpenedDays plus the index.
    /// </summary>
    public int[] OpenedDays = new int[7];
    public GameObject obj;
    public ParticleSystem[] Particles;
    public GameObject RewardWindow;
    public GameObject ButtonEffect;

    System.DateTime currentDate;
    int countDay;


    [Header("RewardedChest")]
    public GameObject MainWindow;
    public GameObject RewardedVideoWindow;
    public GameObject RewardedWindow;
    public Animator RewardAnim;
    public Text TimeText;

    System.DateTime newRewardedTime;
    int countHour;
    int countMinute;
    int countSecond;

    /// <summary>
    /// The countdown's end moment, split as hour, minute, second, day, month and year to match the
    /// PlayerPrefs keys written in RewardedManager.
    /// </summary>
    int[] savedTime = new int[6];

    int rewardCount = 1;
    /// <summary>
    /// The number of timed chests already earned; RewardedManager uses it to pick the next delay.
    /// </summary>
    int countReward;
    /// <summary>
    /// Is 1 while an end moment is stored; 0 makes RewardedManager create a new one.
    /// </summary>
    int isAddTime;
    /// <summary>
    /// Is 1 once the countdown has expired and the chest is waiting to be claimed.
    /// </summary>
    int isWaitRewarded;
    bool isReadyOpenChest;

    public static DayliReward ins;
    private void Awake()
    {
        // Data loads in Awake so that savedTime and the flags are ready before Start rebuilds the
        // countdown.
        ins = this;
        LoadData();
    }

    void Start()
    {
        if(GlobalData.isFirstStart == 1)
            SaveDate();

        // countDay is the number of whole days since the start date; a start three days ago gives
        // 3. It is computed only here, so a SaveDate later in the session takes effect at the next
        // Start.
        currentDate = new System.DateTime(savedDate[2], savedDate[1], savedDate[0]);
        countDay = System.DateTime.Now.Subtract(currentDate).Days;

        // Without a stored countdown, newRewardedTime keeps its default until RewardedManager sets
        // one.
        if (isAddTime == 1)
            newRewardedTime = new System.DateTime(savedTime[5], savedTime[4], savedTime[3], savedTime[0], savedTime[1], savedTime[2]);
    }

    void SaveDate()
    {
        savedDate[0] = System.DateTime.Now.Day;
        PlayerPrefs.SetInt("Day", savedDate[0]);

        savedDate[1] = System.DateTime.Now.Month;
        PlayerPrefs.SetInt("Month", savedDate[1]);

        savedDate[2] = System.DateTime.Now.Year;
        PlayerPrefs.SetInt("Year", savedDate[2]);
    }

    void Update()
    {
        if (RewardWindow.activeSelf)
        {
            DaysManager();
            if (ButtonEffect.activeSelf)
                ButtonEffect.SetActive(false);

        }

        RewardedManager();
        if (RewardAnim.gameObject.activeInHierarchy)
        {
            RewardAnim.SetBool("isComplite", isWaitRewarded == 1);
        }
    }

    /// <summary>
    /// The first child of RewardWindow holds one child per day. A day's children 3 and 4 are shown
    /// only for today when it is unclaimed. Days that are neither today nor claimed are left
    /// untouched.
    /// </summary>
    void DaysManager()
    {
        for(int i = 0; i < RewardWindow.transform.GetChild(0).childCount; i++)
        {
            if(i == countDay && OpenedDays[countDay] == 0)
            {
                RewardWindow.transform.GetChild(0).GetChild(i).GetComponent<Image>().color = Color.white;
                RewardWindow.transform.GetChild(0).GetChild(i).GetChild(3).gameObject.SetActive(true);
                RewardWindow.transform.GetChild(0).GetChild(i).GetChild(4).gameObject.SetActive(true);
            }
            else if(OpenedDays[i] == 1)
            {
                RewardWindow.transform.GetChild(0).GetChild(i).GetComponent<Image>().color = Color.gray;
                RewardWindow.transform.GetChild(0).GetChild(i).GetChild(3).gameObject.SetActive(false);
                RewardWindow.transform.GetChild(0).GetChild(i).GetChild(4).gameObject.SetActive(false);
            }
        }
    }

    public void ShowReward()
    {
        // After day 6 the calendar shows nothing. If yesterday was not claimed, the start date
        // moves to today instead of a window opening. Otherwise the window also needs
        // TutorialStage 3 or higher.
        if (countDay <= 6)
        {
            if (countDay != 0 && OpenedDays[countDay - 1] == 0)
            {
                SaveDate();
            }
            else if (OpenedDays[countDay] == 0 && GlobalData.TutorialStage >= 3)
            {
                RewardWindow.SetActive(true);
            }
        }
    }

    public void GetReward()
    {
        // countDay must be 0 to 6 here, which ShowReward checks before opening the window. Each
        // day gives a fixed prize: for example, day 2 adds 350 coins, day 4 adds ten diamonds and
        // day 6 unlocks skin 8.
        OpenedDays[countDay] = 1;
        PlayerPrefs.SetInt("OpenedDays" + countDay, 1);
        switch (countDay)
        {
            case 0:
                GlobalData.ChestCount[0]++;
                PlayerPrefs.SetInt("ChestCount" + 0, GlobalData.ChestCount[0]);
                if (GlobalData.TutorialStage == 0 && GlobalData.Tutorial_step == 1)
                    FindObjectOfType<TutorialManager>().ShowMessage("该自我介绍了。写下你的昵称并选择你的国旗。在未来，你可以通过点击主菜单中的头像来更改你的数据。", 0.5f);
                break;
            case 1:
                GlobalData.ChestCount[0] += 2;
                PlayerPrefs.SetInt("ChestCount" + 0, GlobalData.ChestCount[0]);
                break;
            case 2:
                GlobalData.Coin += 350;
                PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                break;
            case 3:
                GlobalData.ChestCount[2]++;
                PlayerPrefs.SetInt("ChestCount" + 2, GlobalData.ChestCount[2]);
                break;
            case 4:
                GlobalData.Diamond += 10;
                PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                break;
            case 5:
                GlobalData.ChestCount[4]++;
                PlayerPrefs.SetInt("ChestCount" + 4, GlobalData.ChestCount[4]);
                break;
            case 6:
                GlobalData.isOpenedSkins[8] = 1;
                PlayerPrefs.SetInt("isOpenedSkins8", 1);
                break;
            default:
                break;
        }

        StartCoroutine(CloseRewardWindow());
    }

    IEnumerator CloseRewardWindow()
    {
        yield return new WaitForSeconds(0.5f);
        RewardWindow.GetComponent<Animator>().Play("Close");
        yield return new WaitForSeconds(0.3f);
        RewardWindow.SetActive(false);
        ButtonEffect.SetActive(true);
    }

    void RewardedManager()
    {
        if (!MainWindow.activeSelf)
            return;

        // Subtracting the target from now gives a negative span while time remains, so negating
        // each component yields the time left. For example, 1 h 5 min left shows as 1:05:00.
        countHour = -System.DateTime.Now.Subtract(newRewardedTime).Hours;
        countMinute = -System.DateTime.Now.Subtract(newRewardedTime).Minutes;
        countSecond = -System.DateTime.Now.Subtract(newRewardedTime).Seconds;

        #region --------------TIMER CHEST
        isReadyOpenChest = isWaitRewarded == 1;
        // Once the chest is waiting, the label switches to a fixed claim text instead of the
        // countdown.
        TimeText.text = isWaitRewarded == 1 ? "得到奖励" :
            countHour.ToString() + ":" + countMinute.ToString("00") + ":" + countSecond.ToString("00");
        #endregion


        if (isWaitRewarded == 0)
        {
            if (isAddTime == 0)
            {
                // The delay grows with countReward: 0 gives 5 seconds, 1 gives five minutes, 2
                // gives thirty minutes, 3 gives two hours, and any higher count gives twenty
                // hours.
                newRewardedTime = countReward == 0 ? System.DateTime.Now.AddSeconds(5) :
                    countReward == 1 ? System.DateTime.Now.AddMinutes(5) :
                    countReward == 2 ? System.DateTime.Now.AddMinutes(30) :
                    countReward == 3 ? System.DateTime.Now.AddHours(2) :
                    System.DateTime.Now.AddHours(20);

                // Each part is saved under its own key so that LoadData and Start can rebuild the
                // exact moment after a restart.
                savedTime[0] = newRewardedTime.Hour;
                PlayerPrefs.SetInt("Hour", savedTime[0]);

                savedTime[1] = newRewardedTime.Minute;
                PlayerPrefs.SetInt("Minute", savedTime[1]);

                savedTime[2] = newRewardedTime.Second;
                PlayerPrefs.SetInt("Second", savedTime[2]);

                savedTime[3] = newRewardedTime.Day;
                PlayerPrefs.SetInt("DayReward", savedTime[3]);

                savedTime[4] = newRewardedTime.Month;
                PlayerPrefs.SetInt("MonthReward", savedTime[4]);

                savedTime[5] = newRewardedTime.Year;
                PlayerPrefs.SetInt("YearReward", savedTime[5]);

                isAddTime = 1;
                PlayerPrefs.SetInt("isAddTime", 1);
            }
            else
            {
                // Expiry is checked only while MainWindow is active, because RewardedManager
                // returns early otherwise.
                if (System.DateTime.Now.Subtract(newRewardedTime) >= System.TimeSpan.Zero)
                {
                    countReward++;
                    PlayerPrefs.SetInt("countReward", countReward);
                    isWaitRewarded = 1;
                    PlayerPrefs.SetInt("isWaitRewarded", 1);
                }
            }
        }
    }

    public void OpenVideoReward()
    {
        // The video window opens only after the countdown has expired and RewardedManager has set
        // isReadyOpenChest.
        if (isReadyOpenChest)
        {
            RewardedVideoWindow.SetActive(true);
        }
    }

    public void VideoEndReward()
    {
        RewardedVideoWindow.SetActive(false);
        RewardedWindow.SetActive(true);
    }

    public void GetRewarded()
    {
        StartCoroutine(GetRewardCorountine());
    }

    IEnumerator GetRewardCorountine()
    {
        Particles[1].transform.position = new Vector2(0, 0);
        RewardedWindow.GetComponent<Animator>().Play("Click");
        // Claiming always adds one chest of type 0, then clears both flags so the next
        // RewardedManager call schedules the following delay.
        GlobalData.ChestCount[0]++;
        PlayerPrefs.SetInt("ChestCount" + 0, GlobalData.ChestCount[0]);
        FindObjectOfType<MissionManager>().CheckNewReward();
        isWaitRewarded = 0;
        PlayerPrefs.SetInt("isWaitRewarded", 0);
        isAddTime = 0;
        PlayerPrefs.SetInt("isAddTime", 0);


        yield return new WaitForSeconds(0.5f);
        RewardedWindow.GetComponent<Animator>().Play("Close");
        yield return new WaitForSeconds(0.5f);
        RewardedWindow.SetActive(false);
    }

    public void ShiPing()
    {
        // Setting ShiPin_Id to 1 routes the bridge's reward to GetRewarded and CloseVideoReward.
        // obj is shown for one second meanwhile.
        Android_Unity_Ads.ShiPin_Id = 1;
        Android_Unity_Ads.m_Android_Unity_Ads.ShiPinShow();
        obj.SetActive(true);
        StartCoroutine(Wait());
    }
    public IEnumerator Wait()
    {
        yield return new WaitForSeconds(1f);
        obj.SetActive(false);
    }

    public void CloseVideoReward()
    {
        StartCoroutine(CloseVideoRewardCorountine());
    }

    IEnumerator CloseVideoRewardCorountine()
    {
        RewardedVideoWindow.GetComponent<Animator>().Play("Close");
        yield return new WaitForSeconds(0.5f);
        RewardedVideoWindow.SetActive(false);
    }

    void LoadData()
    {
        if(PlayerPrefs.HasKey("isAddTime"))
            isAddTime = PlayerPrefs.GetInt("isAddTime");
        if(PlayerPrefs.HasKey("isWaitRewarded"))
            isWaitRewarded = PlayerPrefs.GetInt("isWaitRewarded");
        if(PlayerPrefs.HasKey("Hour"))
            savedTime[0] = PlayerPrefs.GetInt("Hour");
        if (PlayerPrefs.HasKey("Minute"))
            savedTime[1] = PlayerPrefs.GetInt("Minute");
        if (PlayerPrefs.HasKey("Second"))
            savedTime[2] = PlayerPrefs.GetInt("Second");
        if (PlayerPrefs.HasKey("DayReward"))
            savedTime[3] = PlayerPrefs.GetInt("DayReward");
        // Month and year default to the current ones when absent; the other parts stay 0.
        savedTime[4] = PlayerPrefs.GetInt("MonthReward", System.DateTime.Now.Month);
        savedTime[5] = PlayerPrefs.GetInt("YearReward", System.DateTime.Now.Year);
        if (PlayerPrefs.HasKey("countReward"))
            countReward = PlayerPrefs.GetInt("countReward");
    }
}
