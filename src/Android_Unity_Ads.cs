/*
 * Bridges to Java-side ad methods on the current Android activity through the UnityPlayer class. A
 * single instance is kept in m_Android_Unity_Ads, and static IDs set by callers choose which
 * reward VideoHandleAds grants.
 */
using UnityEngine;
using UnityEngine.UI;

public class Android_Unity_Ads : MonoBehaviour
{
    public static Android_Unity_Ads m_Android_Unity_Ads;


    public static int ChaPing_Id;
    public static int ShiPin_Id;


    private int HuiTuiID;


    /// <summary>
    /// Keeps the first instance as the singleton and destroys the whole GameObject of any later
    /// one.
    /// </summary>
    private void Awake()
    {
        if (m_Android_Unity_Ads == null)
        {
            m_Android_Unity_Ads = this;
        }
        else if (m_Android_Unity_Ads != null)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        SetHuTui();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
        }
    }

    /// <summary>
    /// ChaPing_Id is only logged here. The Java method showChap is always called with the int 0,
    /// and the string it returns is discarded.
    /// </summary>
    public static void ChaPingShow()
    {
        Debug.Log("ChaPingId..........." + ChaPing_Id);
        AndroidJavaClass jc;
        AndroidJavaObject jo;
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call<string>("showChap", 0); //调用方法   
    }

    public void ShiPinShow()
    {
        Debug.Log("2020-----Android_Unity_Ads-----" + ShiPin_Id);
        // The reward is granted here, before the Java video call is made, so granting it does not
        // depend on how the video ends.
        VideoHandleAds(ShiPin_Id + "");
        AndroidJavaClass jc;
        AndroidJavaObject jo;
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call<string>("fullVideofall", 0); //调用方法   
    }

    public void HuTui()
    {

    }

    public void SetHuTui()
    {

    }

    /// <summary>
    /// The id argument is unused; showBanner always receives 0.
    /// </summary>
    public static void HengFuShow(int id)
    {

        Debug.Log("HengFuShow...........");
        AndroidJavaClass jc;
        AndroidJavaObject jo;
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call<string>("showBanner", 0); //调用方法   
    }

    public static void HengFuClose()
    {
        Debug.Log("HengFuClose...........");
    }

    public void Quit()
    {
    }

    /// <summary>
    /// Only "0" and "1" change HuiTuiID; any other string leaves it as it was.
    /// </summary>
    public void VideoHandleAds1(string _id)
    {
        switch (_id)
        {
            case "0":
                HuiTuiID = 0;
                break;
            case "1":
                HuiTuiID = 1;
                break;
        }
    }

    public void VideoHandleAds(string _id)
    {
        // int.Parse throws on text that is not an integer. 0 opens the video card on the chest
        // place, 1 grants and closes the daily rewarded chest, and any other number does nothing.
        // Example: ShiPing sets ShiPin_Id to 1, so ShiPinShow passes "1" and lands in case 1.
        switch (int.Parse(_id))
        {
            case 0:
                PlaceOfChestManager.ins.OpenVideoCard();
                print("ship0");
                break;
            case 1:
                DayliReward.ins.GetRewarded();
                DayliReward.ins.CloseVideoReward();
                print("ship1");
                break;
        }
    }

}
