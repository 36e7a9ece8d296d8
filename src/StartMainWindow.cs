/*
 * Shows the level-up reward window at start when GlobalData flags it, and on the tutorial's second
 * stage shows a message with the panel's third child hidden. Claiming the reward adds 150 coins,
 * then clears and saves the flag so the window won't reappear. After that it closes the window
 * with a short animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartMainWindow : MonoBehaviour
{
    public GameObject LevelRewardWindow;
    public ParticleSystem ParticleCoin;
    void Start()
    {
        if (GlobalData.isReadyShowLevelUp == 1)
        {
            LevelRewardWindow.SetActive(true);
            LevelRewardWindow.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = GlobalData.LevelPlayer.ToString();

        }
        

        if (GlobalData.TutorialStage == 0 && GlobalData.Tutorial_step == 1)
        {
            FindObjectOfType<TutorialManager>().ShowMessage("你已经到了第二级。你不再是新人了，士兵。", 0.2f);
            FindObjectOfType<TutorialManager>().TutorialObj.transform.GetChild(2).gameObject.SetActive(false);
        }
    }

    public void GetRewardWindow()
    {
        if (GlobalData.isReadyShowLevelUp == 0)
            return;
        ParticleCoin.transform.position = LevelRewardWindow.transform.GetChild(0).GetChild(0).position;
        ParticleCoin.Play();
        GlobalData.Coin += 150;
        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
        GlobalData.isReadyShowLevelUp = 0;
        PlayerPrefs.SetInt("isReadyShowLevelUp", 0);

        StartCoroutine(CloseRewardWindow());
    }

    /// <summary>
    /// Waits 0.5 s, plays the Close animation state, and deactivates the window 0.3 s later, which
    /// gives the animation that long to run.
    /// </summary>
    IEnumerator CloseRewardWindow()
    {
        yield return new WaitForSeconds(0.5f);
        LevelRewardWindow.GetComponent<Animator>().Play("Close");
        yield return new WaitForSeconds(0.3f);
        LevelRewardWindow.SetActive(false);
    }
}
