/*
 * Runs the shop screen over state held in GlobalData (coins, gems, the selected skin index and an
 * owned flag per skin), and writes every change to PlayerPrefs right away. On start the skin cards
 * are drawn from that state. Tapping a locked card opens a confirm panel, and buying with coins or
 * gems takes the price, marks the skin owned and selects it. Tapping an owned card toggles its
 * selection. Gems can also be swapped for coins at 100 coins per gem.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shop_Manager : MonoBehaviour
{
    public GameObject[] ShopWindow;
    public Image[] ButtonSelectedImage;

    [Space(10)]
    public GameObject ConfimSkin;
    public GameObject[] SkinsCases;

    [Header("UI Manager")]
    public Text Coin;
    public Text Gems;

    /// <summary>
    /// Index of the skin whose confirm panel is open, or -1. SelectedSkin sets it, and ClosePriew
    /// uses it to hide the same child.
    /// </summary>
    int numberSelectedSkin = -1;

    void Start()
    {
        InitSkinStart();
    }

    /// <summary>
    /// Balances are redrawn every frame, so the methods here that change them need no refresh call.
    /// </summary>
    void Update()
    {
        Coin.text = GlobalData.Coin.ToString();
        Gems.text = GlobalData.Diamond.ToString();
    }

    private void OnEnable()
    {
        Android_Unity_Ads.ChaPing_Id = 1002;
        Android_Unity_Ads.ChaPingShow();
    }

    /// <summary>
    /// Child 1 of a card is the selection marker. For owned cards, children 0/3 and 0/2/0 are
    /// hidden and the label 0/2/1 is shown; the selected card's label gets a different text from
    /// the rest.
    /// </summary>
    void InitSkinStart()
    {
        if (GlobalData.SelectedSkin != -1)
        {
            SkinsCases[GlobalData.SelectedSkin].transform.GetChild(1).gameObject.SetActive(true);
            SkinsCases[GlobalData.SelectedSkin].transform.GetChild(0).GetChild(2).GetChild(1)
                .GetComponent<Text>().text = "马匹";
        }

        for (int i = 0; i < GlobalData.isOpenedSkins.Length; i++)
        {
            if (GlobalData.isOpenedSkins[i] == 1)
            {
                SkinsCases[i].transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
                SkinsCases[i].transform.GetChild(0).GetChild(2).GetChild(0).gameObject.SetActive(false);
                SkinsCases[i].transform.GetChild(0).GetChild(2).GetChild(1).gameObject.SetActive(true);
                if (i != GlobalData.SelectedSkin)
                    SkinsCases[i].transform.GetChild(0).GetChild(2).GetChild(1)
                        .GetComponent<Text>().text = "购买";
            }
        }
    }

    /// <summary>
    /// Expects ShopWindow and ButtonSelectedImage to share indices. All windows are hidden and all
    /// tab highlights made fully transparent before the chosen pair is shown and set to white.
    /// </summary>
    public void SelectWindow(int number) // 选择窗口
    {
        foreach (var obj in ShopWindow)
        {
            obj.SetActive(false);
        }

        foreach (var btn in ButtonSelectedImage)
        {
            btn.color = new Color(0, 0, 0, 0);
        }


        ShopWindow[number].SetActive(true);
        ButtonSelectedImage[number].color = Color.white;
    }

    // ------- Skin Buttons //
    public void SelectedSkin(int number)
    {
        // 0 means not owned. The confirm panel holds one child per skin, indexed like SkinsCases.
        if (GlobalData.isOpenedSkins[number] == 0) // 皮肤还没打开
        {
            ConfimSkin.SetActive(true);
            ConfimSkin.transform.GetChild(number).gameObject.SetActive(true);
            numberSelectedSkin = number;
        }
        else
        {
            ChoosingAPurchasedSkin(number);
        }
    }

    /// <summary>
    /// Acts as a toggle. Choosing a skin other than the current one moves the marker and label to
    /// it and stores its index. Choosing the selected skin again clears every marker and label and
    /// stores -1, meaning no skin.
    /// </summary>
    void ChoosingAPurchasedSkin(int number)
    {
        if (GlobalData.SelectedSkin != number)
        {
            foreach (var obj in SkinsCases)
            {
                obj.transform.GetChild(1).gameObject.SetActive(false);
            }
            SkinsCases[number].transform.GetChild(1).gameObject.SetActive(true);
            SkinsCases[number].transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
            SkinsCases[number].transform.GetChild(0).GetChild(2).GetChild(0).gameObject.SetActive(false);
            SkinsCases[number].transform.GetChild(0).GetChild(2).GetChild(1).gameObject.SetActive(true);
            SkinsCases[number].transform.GetChild(0).GetChild(2).GetChild(1)
                .GetComponent<Text>().text = "马匹";
            if (GlobalData.SelectedSkin != -1)
                SkinsCases[GlobalData.SelectedSkin].transform.GetChild(0).GetChild(2).GetChild(1)
                    .GetComponent<Text>().text = "购买";
            GlobalData.SelectedSkin = number;
            PlayerPrefs.SetInt("SelectedSkin", GlobalData.SelectedSkin);
        }
        else
        {
            foreach (var obj in SkinsCases)
            {
                obj.transform.GetChild(1).gameObject.SetActive(false);
            }
            foreach (var obj in SkinsCases)
            {
                obj.transform.GetChild(0).GetChild(2).GetChild(1)
                          .GetComponent<Text>().text = "购买";
            }
            GlobalData.SelectedSkin = -1;
            PlayerPrefs.SetInt("SelectedSkin", GlobalData.SelectedSkin);
        }
    }


    public void BuySkinCoin(int number)
    {
        int[] moneyForSkins = new int[] { 800, 1600, 3000, 3800, 4200 };
        // Prices are indexed by skin number, so only skins 0 to 4 have coin prices; for example,
        // number 2 costs 3000. Without enough coins nothing changes and the confirm panel stays
        // open.
        if (GlobalData.Coin >= moneyForSkins[number])
        {
            ChoosingAPurchasedSkin(number);

            GlobalData.Coin -= moneyForSkins[number];
            PlayerPrefs.SetInt("Coin", GlobalData.Coin);


            GlobalData.isOpenedSkins[number] = 1;
            // The owned flag is saved per skin under a key with the skin number appended, for
            // example isOpenedSkins3.
            PlayerPrefs.SetInt("isOpenedSkins" + number, GlobalData.isOpenedSkins[number]);
            ClosePriew();
        }
    }


    public void ASGetAdd(int num)
    {
        GlobalData.Diamond += num;
        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
    }
    public void BuySkinGems(int number)
    {
        // 5 6 7 8 9 35
        int[] moneyForSkins = new int[] { 5, 6, 7, 8, 9, 35, 35, 35 , 35 , 35 };
        if (GlobalData.Diamond >= moneyForSkins[number])
        {
            ChoosingAPurchasedSkin(number);

            GlobalData.Diamond -= moneyForSkins[number];
            PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);


            GlobalData.isOpenedSkins[number] = 1;
            PlayerPrefs.SetInt("isOpenedSkins" + number, GlobalData.isOpenedSkins[number]);
            ClosePriew();
        }
    }

    /// <summary>
    /// Uses numberSelectedSkin to find the child to hide, so it must run after SelectedSkin opened
    /// a confirm panel.
    /// </summary>
    public void ClosePriew()
    {
        ConfimSkin.transform.GetChild(numberSelectedSkin).gameObject.SetActive(false);
        ConfimSkin.SetActive(false);
        numberSelectedSkin = -1;
    }


    public void BuyCoinInGems(int number) // 宝石换金币
    {
        // X 500 , 1500 , 2500 , 5000
        int[] gemsForCoins = new int[] { 5, 15, 25, 50 };
        if (GlobalData.Diamond >= gemsForCoins[number])
        {
            // Coins gained are the gem cost times 100: number 1 spends 15 gems for 1500 coins.
            GlobalData.Coin += gemsForCoins[number] * 100;
            PlayerPrefs.SetInt("Coin", GlobalData.Coin);

            GlobalData.Diamond -= gemsForCoins[number];
            PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
        }
    }

}
