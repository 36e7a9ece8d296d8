/*
 * Runs the chest window: an opened chest reveals cards, and each card drawn pays a random coin or
 * diamond reward scaled by numberChest, shown on the card and saved to PlayerPrefs. Cards 0 to 2
 * open on tap; card 3 first asks for a rewarded video and pays out only through OpenVideoCard.
 * Once cards 0, 1 and 2 are open, the Back and OK buttons appear. BackButton then resets the
 * cards, counters and flags and hides the window for the next chest. The static ins points at the
 * last instance to run Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlaceOfChestManager : MonoBehaviour
{
    public static PlaceOfChestManager ins;

    public Image ChestImage;
    public GameObject ChestPanel;
    public GameObject CardPanel;

    public Sprite[] ChestSprite;
    public Sprite[] OpenedChestSprite;

    public GameObject[] Cards;
    /// <summary>
    /// Per-card open flags (1 means opened), indexed by the number passed to OpenCard; the length
    /// of 4 limits card numbers to 0 through 3.
    /// </summary>
    public int[] OpenedCard = new int[4];

    public GameObject BackButtonObj;
    public GameObject OkButtonObj;

    public Sprite[] BigSpriteReward;
    public Sprite[] SmallSpriteReward;

    public int numberChest;
    public bool isMissionWindow; //где вызвали окно места сундука true - он из миссий false - из случайных сундуков
    public bool isOpenedChestMode;

    Animator anim; //Аниматор для анимаций откр/закр сундука
    /// <summary>
    /// Counts cards opened by a tap; card 3 never adds to it, so it reaches 3 only after cards 0, 1
    /// and 2 are all open.
    /// </summary>
    int numberOpenedCard;
    bool isVideoWatched; //Видео за четвертую карту просмотрено

    void Awake()
    {
        ins = this;
    }
    void Start()
    {
        anim = GetComponent<Animator>();
    }
    /// <summary>
    /// Shows the closed sprite on every activation, so numberChest must be a valid ChestSprite
    /// index before the window is enabled.
    /// </summary>
    private void OnEnable()
    {
        ChestImage.sprite = ChestSprite[numberChest];
    }

    public void OpenChest()
    {
        StartCoroutine(OpenChestCorountine());
    }

    /// <summary>
    /// Swaps to the opened sprite, waits 1 s, plays Close, waits 0.75 s more, then shows the cards.
    /// Only mission windows record the chest as opened, in GlobalData and under the PlayerPrefs key
    /// "isOpenedChest" plus the chest number.
    /// </summary>
    IEnumerator OpenChestCorountine() //Coroutine для открытия сундука с их лута
    {
        ChestImage.sprite = OpenedChestSprite[numberChest];
        yield return new WaitForSeconds(1f);
        anim.Play("Close");
        yield return new WaitForSeconds(0.75f);
        CardPanel.SetActive(true);
        if (isMissionWindow)
        {
            GlobalData.isOpenedChest[numberChest] = 1;
            PlayerPrefs.SetInt("isOpenedChest" + numberChest, GlobalData.isOpenedChest[numberChest]);
        }
    }

    public void BackButton()
    {
        StartCoroutine(BackButtonCorountine());
    }

    /// <summary>
    /// Cards stay hidden while Back plays and are re-enabled after 1 s; with default Animator
    /// settings, re-enabling returns each card's Animator to its default state, undoing Open.
    /// </summary>
    IEnumerator BackButtonCorountine() //Coroutine для кнопки Back (вернуться назад)
    {
        CardPanel.SetActive(false);
        anim.Play("Back");
        foreach (var card in Cards) //Скидываются все карты
        {
            card.SetActive(false);
        }
        yield return new WaitForSeconds(1f);
        foreach (var card in Cards) //Устанавливается карты заново
        {
            card.SetActive(true);
        }
        //Скидываем параметры для дальнейшего использования
        for (int i = 0; i < OpenedCard.Length; i++)
        {
            OpenedCard[i] = 0;
        }
        numberOpenedCard = 0;
        BackButtonObj.SetActive(false);
        OkButtonObj.SetActive(false);
        gameObject.SetActive(false);
        isOpenedChestMode = false;
        FindObjectOfType<Case_Manager>().InitCountChest();
    }

    /// <summary>
    /// Grants and shows one card's reward, at most once per card until BackButton resets the flags.
    /// RandomValue runs from 0 to 99, so 0–79 (80 %) pays coins and 80–99 (20 %) pays diamonds.
    /// Integer Random.Range excludes its upper bound. The card's first grandchild shows the big
    /// image, and the second holds the amount text and small icon; sprite index 0 goes with coins
    /// and index 1 with diamonds.
    /// </summary>
    public void OpenCard(int number)
    {
        int RandomValue = Random.Range(0,100); //Рандом, если выпало меньше чем 80 - даем монеты, если больше - даем аллмазы
        if (OpenedCard[number] == 0) //Проверяем эту карту открыли ли мы
        {
            // Without the flag, card 3 only requests the video and returns, granting nothing and
            // staying unopened; OpenVideoCard sets the flag and calls this again to pay out.
            if (number == 3 && !isVideoWatched) //Карта за рекламу дает награду только после видео (OpenVideoCard)
            {
                FindObjectOfType<Admob_Runner>().ShowRewardedVideo(Cards[number]);
                return;
            }
            switch (numberChest) //Перечисление каждого сундука
            {
                // Chest 0: 5–24 coins or 1–2 diamonds.
                case 0:
                    if (RandomValue < 80)
                    {
                        int CoinValue = Random.Range(5, 25);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = CoinValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += CoinValue;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int DiamondValue = Random.Range(1,3);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = DiamondValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += DiamondValue;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;
                // Chest 1: 15–44 coins or 1–4 diamonds.
                case 1:
                    if (RandomValue < 80)
                    {
                        int CoinValue = Random.Range(15, 45);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = CoinValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += CoinValue;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int DiamondValue = Random.Range(1, 5);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = DiamondValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += DiamondValue;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;
                // Chest 2: 25–79 coins or 3–7 diamonds.
                case 2:
                    if (RandomValue < 80)
                    {
                        int CoinValue = Random.Range(25, 80);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = CoinValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += CoinValue;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int DiamondValue = Random.Range(3, 8);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = DiamondValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += DiamondValue;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;
                // Chest 3: 50–99 coins or 5–9 diamonds.
                case 3:
                    if (RandomValue < 80)
                    {
                        int CoinValue = Random.Range(50, 100);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = CoinValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += CoinValue;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int DiamondValue = Random.Range(5, 10);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = DiamondValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += DiamondValue;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;
                // Chest 4: 80–149 coins or 8–14 diamonds. Any other numberChest matches no case
                // and pays nothing, yet the card below still opens.
                case 4:
                    if (RandomValue < 80)
                    {
                        int CoinValue = Random.Range(80, 150);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = CoinValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += CoinValue;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int DiamondValue = Random.Range(8, 15);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = DiamondValue.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += DiamondValue;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;
            }
            // Card 3's animation and open flag are set by OpenVideoCard instead, and it never adds
            // to numberOpenedCard.
            if (number != 3) //Если карта не та которая за реклажму то мы ее открываем
            {
                numberOpenedCard++;
                Cards[number].GetComponent<Animator>().Play("Open");
                OpenedCard[number] = 1;
            }
            // Reached once cards 0, 1 and 2 are open; card 3 is not needed for the buttons to
            // appear.
            if (numberOpenedCard == 3)
            {
                BackButtonObj.SetActive(true);
                OkButtonObj.SetActive(true);
            }
        }
    }

    public void ShiPing()
    {
        Android_Unity_Ads.ShiPin_Id = 0;
        Android_Unity_Ads.m_Android_Unity_Ads.ShiPinShow();
    }

    /// <summary>
    /// Pays out card 3 once. The flag is raised only around the OpenCard(3) call, so the video
    /// branch is skipped and the chest's reward is granted; clearing it afterwards makes card 3 ask
    /// for the video again in the next round. The guard on OpenedCard[3] makes repeated calls do
    /// nothing until BackButton resets it.
    /// </summary>
    public void OpenVideoCard()
    {
        if (OpenedCard[3] == 0)
        {
            isVideoWatched = true;
            OpenCard(3);
            isVideoWatched = false;
            Cards[3].GetComponent<Animator>().Play("Open");
            OpenedCard[3] = 1;
        }
    }
}
