/*
 * Drives the chest inventory screen. On enable and after each chest use, it rebuilds the list from
 * GlobalData.ChestCount: one row per chest type with its count, scroll content sized to the
 * visible rows, and the empty-state text toggled. Choosing a chest spends one, tells PlaceManager
 * which one was taken, and flies a copy of its sprite to the screen center before opening the
 * chest panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class Case_Manager : MonoBehaviour
{
    public GameObject[] AllChest;
    public GameObject ChestObj;
    public GameObject OpenedChestPanel;
    public Text[] CountsChestText;
    public PlaceOfChestManager PlaceManager;
    public RectTransform _content;
    public GameObject TextNoChest;
    public Text Coin;
    public Text Gems;

    void OnEnable()
    {
        CountManager();
    }

    void Update()
    {
        if (ChestObj.activeSelf)
        {
            // MoveTowards lands exactly on the target, so the exact zero-distance test below is
            // reached. The Lerp on scale only approaches 1.
            ChestObj.transform.position = Vector2.MoveTowards(ChestObj.transform.position, new Vector2(0, 0), Time.deltaTime * 10f);
            ChestObj.transform.localScale = Vector2.Lerp(ChestObj.transform.localScale, new Vector2(1, 1), Time.deltaTime * 2.5f);
            if(Vector2.Distance(ChestObj.transform.position, new Vector2(0, 0)) == 0f)
            {
                OpenedChestPanel.SetActive(true);
                ChestObj.SetActive(false);
            }               
        }
        // The coin and gem labels are rewritten every frame, so changes made elsewhere show up
        // without a refresh call.
        Coin.text = GlobalData.Coin.ToString();
        Gems.text = GlobalData.Diamond.ToString();
    }

    public void InitCountChest()
    {
        bool isEmptyChest = true;
        for (int i = 0; i < GlobalData.ChestCount.Length; i++)
        {
            if (GlobalData.ChestCount[i] > 0)
            {
                isEmptyChest = false;
            }
        }
        // The no-chest text shows only when every count is zero and no chest is currently being
        // opened.
        TextNoChest.SetActive(isEmptyChest && !PlaceManager.isOpenedChestMode);
    }

    void CountManager()
    {
        // AllChest and CountsChestText are indexed by chest type and need at least as many entries
        // as ChestCount. The row that gets toggled is the icon's parent.
        for(int i = 0; i < GlobalData.ChestCount.Length; i++)
        {
            if(GlobalData.ChestCount[i] > 0)
            {
                if(!AllChest[i].transform.parent.gameObject.activeSelf)
                {
                    AllChest[i].transform.parent.gameObject.SetActive(true);
                }
                CountsChestText[i].text = GlobalData.ChestCount[i].ToString();
                print(1);
            }
            else
            {
                if (AllChest[i].transform.parent.gameObject.activeSelf)
                {
                    AllChest[i].transform.parent.gameObject.SetActive(false);
                }
            }
        }
        ContentScaleManager();
        InitCountChest();
    }

    void ContentScaleManager()
    {
        int count = 0;
        for(int i = 0; i < _content.childCount; i++)
        {
            if(_content.GetChild(i).gameObject.activeSelf)
            {
                count++;
            }
        }
        // Each visible row takes 130 units, so three active children give a height of 390.
        _content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 130f * count);
    }

    public void SelectedChest(int number)
    {
        if (GlobalData.ChestCount[number] > 0)
        {
            PlaceManager.numberChest = number;
            ChestObj.GetComponent<Image>().sprite = PlaceManager.ChestSprite[number];
            ChestObj.transform.localScale = new Vector2(0.5f, 0.5f);
            ChestObj.transform.position = AllChest[number].transform.position;
            ChestObj.SetActive(true);

            // The count drops before CountManager runs, so the list already reflects the spent
            // chest. isOpenedChestMode is set first so the empty text stays hidden during the
            // opening.
            GlobalData.ChestCount[number]--;
            PlaceManager.isOpenedChestMode = true;
            CountManager();
            // Only this chest's count is persisted, under the key ChestCount plus its index.
            PlayerPrefs.SetInt("ChestCount" + number, GlobalData.ChestCount[number]);
            FindObjectOfType<MissionManager>().CheckNewReward();
        }
    }
}
