/*
 * Drives the scripted tutorial as a step counter. ShowMessage opens the message panel after a
 * delay and pauses time outside build index 0. CloseTutorial runs when a message is dismissed: it
 * resumes time, decides whether the panel stays open, and advances step for the current scene. In
 * the Tutorial scene, Update also advances step when the player comes near marked objects. All of
 * this is active only while GlobalData.TutorialStage is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    public Text TutorialText;
    public GameObject TutorialObj;
    public GameObject[] OtherObj;
    /// <summary>
    /// Current position in the script; its meaning differs between the Main and Tutorial scenes.
    /// </summary>
    public int step;

    private void Update()
    {
        if (GlobalData.TutorialStage != 0 || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Tutorial") return;

        // Within 4 units of OtherObj[0], the house hint is shown once and step moves to 3, which
        // TravelTrigger waits for before enabling the exit.
        if (step == 2)
        {
            // 距离必会房子
            if (Vector2.Distance(FindObjectOfType<PlayerController>().transform.position, OtherObj[0].transform.position) < 4f)
            {
                ShowMessage("附近有一所房子。我觉得你应该去那里.", 0.25f);
                step = 3;
            }
        }else if(step == 7)
        {
            // OtherObj[9] must be active and within 3 units. Moving step to 8 stops this check
            // from repeating.
            if(OtherObj[9].activeInHierarchy && Vector2.Distance(FindObjectOfType<PlayerController>().transform.position, OtherObj[9].transform.position) < 3f)
            {
                ShowMessage("小心，他有把猎枪。它很强大，但射程很短。保持距离.", 0.25f);
                FindObjectOfType<MapManager>().ClearDotPath();
                OtherObj[8].SetActive(true);
                step = 8;
            }
        }

    }

    public void ShowMessage(string _text, float _delay)
    {
        StartCoroutine(ShowMessageCorountine(_text, _delay));
    }

    IEnumerator ShowMessageCorountine(string _text, float _delay)
    {
        // WaitForSeconds counts scaled time, so a message queued while timeScale is 0 would never
        // appear. This is why CloseTutorial resets timeScale before queuing the next message.
        yield return new WaitForSeconds(_delay);
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != 0)
        {
            Time.timeScale = 0;
        }
        TutorialObj.SetActive(true);
        TutorialText.text = _text;
    }

    public void CloseTutorial()
    {
        Time.timeScale = 1;

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial")
        {
            // At steps 0, 1 and 6 the switch below queues a follow-up message, so the panel is
            // left open for it.
            if (step != 0 && step != 1 && step != 6) TutorialObj.SetActive(false);
        }else
        if (GlobalData.Tutorial_step == 1)
        {
            // The same applies on the main menu: steps 0, 1 and 5 queue another message, so only
            // they keep the panel open.
            if (step >= 2 && step != 5) TutorialObj.SetActive(false);
        }
        else
        {
            TutorialObj.SetActive(false);
        }

        #region TUTORIAL

        if (GlobalData.TutorialStage == 0)
        {

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main")
            {
                switch (GlobalData.Tutorial_step)
                {
                    case 0:
                        OtherObj[0].SetActive(true);
                        break;
                    case 1:
                        switch (step)
                        {
                            case 0:
                                ShowMessage("提升你的地位，创造新的机会和奖品", 0.05f);
                                step = 1;
                                break;
                            case 1:
                                ShowMessage("转到“奖励”菜单并打开可用的框", 0.05f);
                                step = 2;
                                break;
                            case 2:
                                OtherObj[0].SetActive(true);

                                OtherObj[0].transform.SetAsLastSibling(); // нажми на меня 
                                OtherObj[1].transform.SetAsLastSibling(); // после как закроешь позади отображается эта кнопка
                                break;
                            case 3:
                                OtherObj[0].SetActive(true);
                                OtherObj[0].transform.SetAsLastSibling();
                                OtherObj[2].transform.SetAsLastSibling();
                                step = 4;
                                break;
                            case 4:
                                break;
                            case 5:
                                ShowMessage("每天都来找我们，拿些很酷的奖品！", 0.05f);
                                step = 6;
                                break;
                            case 6:
                                FindObjectOfType<DayliReward>().RewardWindow.SetActive(true);
                                step = 7;
                                break;
                            case 7:
                                FindObjectOfType<Main>().OpenEditorCharaters("setting_screen");
                                step = 8;
                                break;
                            case 8:
                                // Setting the stage to 3 ends the tutorial, because Update and
                                // this region run only at stage 0 and TravelTrigger enables level
                                // exits from stage 3.
                                GlobalData.TutorialStage = 3;
                                PlayerPrefs.SetInt("TutorialStage", GlobalData.TutorialStage);

                                step = 9;
                                break;

                        }

                        break;
                }

            }
            else
            {
                switch (step)
                {
                    case 0:
                        ShowMessage("你需要尽快找到武器。我们四处看看.", 0.1f);
                        step = 1;
                        break;
                    case 1:
                        // Points the path guide at fixed map coordinates before sending the player
                        // toward the house.
                        FindObjectOfType<PathManager>().TargetVectorPos(new Vector2(-31.6f, -2.9f));
                        ShowMessage("附近有一所房子。我觉得你应该去那里.", 0.25f);
                        OtherObj[1].SetActive(true);
                        step = 2;
                        break;
                    // Step is not advanced here, so each dismissal at step 5 repeats this. A
                    // player at full health of 100 is set to 90.
                    case 5:
                        OtherObj[5].transform.parent.gameObject.SetActive(true);

                        if (FindObjectOfType<PlayerController>().Health == 100) FindObjectOfType<PlayerController>().Health = 90;
                        break;
                    case 6:
                        step = 7;
                        ShowMessage("我在你的导航仪上标出了地图上的下一个点。我们走吧!", 0.25f);
                        FindObjectOfType<PathManager>().TargetVectorPos(OtherObj[7].transform.position);
                        Destroy(OtherObj[6].gameObject);
                        break;
                    case 7:
                        break;
                    case 8:
                        step = 9;
                        break;
                    case 9:
                        // Ends the tutorial level and saves Tutorial_step 1. StartMainWindow and
                        // the Main branch above check that value to continue the tutorial on the
                        // main menu.
                        FindObjectOfType<GameManager>().GameOver();

                        GlobalData.Tutorial_step = 1;
                        PlayerPrefs.SetInt("Tutorial_step", GlobalData.Tutorial_step);
                        break;

                }
            }
        }

        #endregion
    }
}
