// The start: plays the host for scene Main on the engine stand-in for about five seconds of game
// time, then prints the log and what the menu shows. PlayerPrefs.txt keeps what it saved, so a
// second run starts from there.
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

SceneManager.sceneLoaded += (scene, mode) => MainScene.Build();
SceneManager.LoadScene("Main");
World.RunSeconds(5);

var main = Object.FindObjectOfType<Main>();
var windows = new[] { main.StartLogoWindow, main.CheckInternetWindow, main.StartMainWindow, main.MainWindow, main.SettingWindow,
    main.ShopWindow, main.LeaderboardWindow, main.MissionWindow, main.RewardWindow, main.dayManager.RewardWindow,
    Object.FindObjectOfType<LoadingManager>().LoadingWindow, Object.FindObjectOfType<TutorialManager>().TutorialObj };
Console.WriteLine();
Console.WriteLine("Nickname: " + main.NicknameMain.text);
Console.WriteLine("Coins: " + main.CoinMain.text + "  Gems: " + main.GemsMain.text + "  Level: " + main.LevelMain.text);
Console.WriteLine("Windows shown: " + string.Join(", ", windows.Where(w => w.activeSelf).Select(w => w.name)));
var tutorial = Object.FindObjectOfType<TutorialManager>();
if (tutorial.TutorialObj.activeSelf) Console.WriteLine("Message: " + tutorial.TutorialText.text);
Console.WriteLine("Sessions: " + GlobalData.SessionCount);
return Debug.Logged.Any(l => l.StartsWith("Exception")) ? 1 : 0;
