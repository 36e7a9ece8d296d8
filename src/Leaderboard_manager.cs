/*
 * Refreshes a leaderboard UI every time its object is enabled. The player row gets a rank,
 * nickname, flag and kill count from GlobalData. The other rows are then ordered by the kill
 * counts shown in their text, and the player's data is written into the highest row whose count
 * the player meets or beats. Every row is read by fixed child indices, so changing the prefab
 * hierarchy breaks the lookups.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Leaderboard_manager : MonoBehaviour
{
    public GameObject Player;
    public List<GameObject> AllOtherPlayers;
    void OnEnable()
    {
        Init();
    }
    void Init()
    {
        // Provisional rank used when the player beats no row. For example, 10 kills shows 800.
        Player.transform.GetChild(1).GetComponent<Text>().text = (810 - GlobalData.LeadboardKills).ToString();
        Player.transform.GetChild(3).GetComponent<Text>().text = GlobalData.Nickname;
        Player.transform.GetChild(4).GetComponent<Image>().sprite = FindObjectOfType<Main>().AllFalgSprite.Find(x => x.name == GlobalData.nameFlag);
        Player.transform.GetChild(5).GetComponent<Text>().text = GlobalData.LeadboardKills.ToString();
        SortOtherPlayer();
    }
    void SortOtherPlayer()
    {
        // Sorts ascending by the parsed kill text. int.Parse throws if any row's child 4 text is
        // not an integer.
        AllOtherPlayers = AllOtherPlayers.OrderBy(row => int.Parse(row.transform.GetChild(4).GetComponent<Text>().text)).ToList();
        var count = AllOtherPlayers.Count;
        for (int i = 0; i < AllOtherPlayers.Count; i++)
        {
            // Each row moves to the top in ascending order, so the highest count ends up first on
            // screen.
            AllOtherPlayers[i].transform.SetAsFirstSibling();
        }
        // Scans from the highest count downward, so the first match is the best row the player
        // reaches.
        for (int i = count - 1; i >= 0; i--)
        {
            if (GlobalData.LeadboardKills >= int.Parse(AllOtherPlayers[i].transform.GetChild(4).GetComponent<Text>().text))
            {
                AllOtherPlayers[i].transform.GetChild(1).GetComponent<Image>().sprite = Player.transform.GetChild(2).GetComponent<Image>().sprite;
                AllOtherPlayers[i].transform.GetChild(2).GetComponent<Text>().text = GlobalData.Nickname;
                AllOtherPlayers[i].transform.GetChild(3).GetComponent<Image>().sprite = FindObjectOfType<Main>().AllFalgSprite.Find(x => x.name == GlobalData.nameFlag);
                AllOtherPlayers[i].transform.GetChild(4).GetComponent<Text>().text = GlobalData.LeadboardKills.ToString();

                // Rank counts from the top. With 10 rows, a match at i = 9 gives rank 1 and at i =
                // 0 gives rank 10.
                Player.transform.GetChild(1).GetComponent<Text>().text = (AllOtherPlayers.Count - i).ToString();
                return;
            }
        }
    }
}
