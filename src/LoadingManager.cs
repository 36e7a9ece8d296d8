/*
 * Runs the startup loading screen. On the first pass in a process, Update fills the bar at 0.5 per
 * second, so it takes about two seconds. It then starts a coroutine that fades the black panel,
 * hides the loading window and logo, and starts Main's day coroutine. On a first launch with the
 * tutorial counters at zero, it also shows the opening tutorial message. On later scene loads the
 * loading window is hidden at once, so none of this runs. RestartButton reloads the active scene
 * after a fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
    public GameObject StartLogo;
    public GameObject LoadingWindow;

    [Space(10)]
    public GameObject NoNetwork;

    public Image LoadBarImage;

    public Animator BlackPanel;

    private Main mManager;

    private float progressLoad = 0;
    void Start()
    {
        mManager = FindObjectOfType<Main>();
        if (!GlobalData.isFirstGame)
        {
            // With the window inactive, Update never advances progress, so ContinueGameCorountine
            // is not started.
            LoadingWindow.SetActive(false);
            mManager.MainWindow.SetActive(true);
        }
        else
            GlobalData.isFirstGame = false;

        mManager.MainWindow.SetActive(true);
    }
    void Update()
    {
        // The progressLoad < 1 check makes the coroutine start only once, on the frame the bar
        // reaches full.
        if (LoadingWindow.activeSelf && progressLoad < 1f)
        {
            progressLoad += Time.deltaTime * 0.5f;
            LoadBarImage.fillAmount = progressLoad;
            if (progressLoad >= 1f)
                StartCoroutine(ContinueGameCorountine());
        }
    }
    IEnumerator ContinueGameCorountine()
    {
        BlackPanel.Play("Close");
        // Gives the Close animation time to cover the screen before the windows are switched and
        // the panel opens.
        yield return new WaitForSeconds(0.5f);
        BlackPanel.Play("Open");
        LoadingWindow.SetActive(false);
        StartLogo.SetActive(false);
        mManager.StartCoroutine(mManager.StartDaysCorountine());
        if (GlobalData.isFirstStart == 1 && GlobalData.TutorialStage == 0 && GlobalData.Tutorial_step == 0)
        {
            mManager.MainWindow.SetActive(true);
            FindObjectOfType<TutorialManager>().ShowMessage("欢迎来到皇家之战，乞丐！我们开始掌握游戏吧!\n \n按“播放”按钮", 0.5f);
        }
        GlobalData.isFirstStart = 0;
        // Saved under the key isFirstStart so the value lasts beyond this process.
        PlayerPrefs.SetInt("isFirstStart", GlobalData.isFirstStart);
    }
    public void RestartButton()
    {
        StartCoroutine(RestartLoad());
    }
    IEnumerator RestartLoad()
    {
        BlackPanel.Play("Close");
        // Waits for the Close fade before reloading. This resets scene objects but not
        // GlobalData's static fields.
        yield return new WaitForSeconds(0.4f);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
