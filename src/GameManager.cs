/*
 * Runs one round: Awake picks the active level area and camera borders, Start spawns loot and
 * starts a two-minute wave timer, and Update advances zone closures, simulated deaths of other
 * players, closed-zone damage and path arrows each frame. WaveManager picks zones into
 * objNextClosedZone, CloseZone counts them down and then adds them to nameClosedZone, and Update
 * checks that list to decide whether the current area hurts the player. TravelCorountine moves the
 * player between areas and houses by swapping active level objects, rebuilding borders and
 * spawning bots. GameOverCorountine ends the round and saves experience and coins to GlobalData
 * and PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Bots in the round. Update removes and destroys entries whose object went inactive, and
	/// GameOverCorountine destroys every entry still listed.
	/// </summary>
	public List<GameObject> AllBots = new List<GameObject>();
	public List<GameObject> AllWeapons = new List<GameObject>();
	/// <summary>
	/// Flag sprites picked at random for the death banner that FalseDead shows.
	/// </summary>
	public List<Sprite> AllFlags = new List<Sprite>();
	/// <summary>
	/// Players still in the round, shown on screen every frame. FalseDead lowers it, SpawnBot reads
	/// it to decide how many bots to create, and reaching 1 starts the win path in Update.
	/// </summary>
	public int GeneralCountPlayers;

	[Header("Houses")]
	public List<GameObject> AllHouses = new List<GameObject>();
	/// <summary>
	/// Level areas. Awake treats the last active one as current, and Travel looks them up by exact
	/// object name.
	/// </summary>
	public List<GameObject> AllLevels;
	/// <summary>
	/// Loot prefabs in three tiers used by SpawnLoot: indices 0–5, indices 6–7, and index 8 onward,
	/// so the array needs at least nine entries.
	/// </summary>
	public GameObject[] Loots;

	public GameObject BotObj;
	public Animator BlackPanel;
	public Image BluePanel;
	public Text CountKillsText;

	/// <summary>
	/// Name of the active area. It is compared with "house" and with the names in nameClosedZone,
	/// and it is passed to the map to reposition it.
	/// </summary>
	public string currentNameLevel;
	/// <summary>
	/// Wave index read by WaveManager's switch. CloseZone adds one after each finished closure, and
	/// a value with no case triggers no further closures.
	/// </summary>
	public int CountWave;
	public int CountKill;
	/// <summary>
	/// Set when game-over processing runs. While it is true, Update stops waves and simulated
	/// deaths, and FaticManager deals no damage.
	/// </summary>
	public bool isPlayerDead;
	/// <summary>
	/// Accumulates Time.deltaTime, which is scaled time, so it grows more slowly during slow
	/// motion.
	/// </summary>
	public float SessionTime;
	public GameObject gameObject24;

	[HideInInspector]
	public string NameLevelTrigger;
	[HideInInspector]
	public GameObject targetHouse, LevelIsCurrent;

	private GameObject currentLevels, player;
	private CameraManager cManager;
	/// <summary>
	/// Player position saved on entering a house. TravelCorountine falls back to it when the
	/// destination has no child named after the area just left.
	/// </summary>
	private Vector2 savePos;
	private MapManager mManager;
	private PathManager pManager;
	private TutorialManager tManager;
	/// <summary>
	/// isTravel blocks a second trip while the fade coroutine runs. isHouse enables the camera-edge
	/// clamp in Update. isClosed marks a closure countdown in progress and pauses WaveManager.
	/// isFatic is true while the current area is sealed.
	/// </summary>
	private bool isTravel, isHouse, isClosed, isSlowMotion, isFatic, isWinner, isRewarded, isDeadFatic;
	/// <summary>
	/// falseDeadTimer counts down to the next simulated death, the first one after 15 s. minutes
	/// and seconds form the wave timer. timerFatic spaces closed-zone damage one second apart.
	/// </summary>
	private float falseDeadTimer = 15f, minutes, seconds, timerFatic = 1f;
	/// <summary>
	/// Seconds left before the selected zones seal. It is set to 59 whenever a closure starts.
	/// </summary>
	public float secontToClosed;
	private int[] numberNextClosedZone;
	/// <summary>
	/// Zones picked for the current closure. CloseZone animates them and then seals them.
	/// </summary>
	private GameObject[] objNextClosedZone;

	private int countCloseZone;

	// Analitics
	private int countTransferAnalitics, countWayAnalitics, countHouseAnalitics;
	private string statusFromAnalitics;

	/// <summary>
	/// Names of sealed zones. Update checks the current area name against this list to switch
	/// damage on.
	/// </summary>
	public List<string> nameClosedZone = new List<string>();

	[Header("UI Manager")]
	public GameObject InputPlayer;
	/// <summary>
	/// TravelButton and TravelButtonHouse share a parent, and Update shows that parent only while
	/// either button is active.
	/// </summary>
	public GameObject AllButtonsUi, TravelButton, TravelButtonHouse;
	/// <summary>
	/// Index 0 points left, index 1 points right, and index 2 marks the exit when it is on screen.
	/// </summary>
	public GameObject[] ArrowsPath;
	public Text UiTimer;
	public Text GeneralCountPlayersText;
	public GameObject DeadInfoObj;

	[Header("UI Window")]
	public GameObject GameOverWindow;
	public GameObject SettingWindows;

	[Header("Game over UI")]
	public Text Nickname;
	public Text Title;
	public Text CountKillsGameOver, NumberTop, RewardCoin;
	public GameObject VideoRewardedButton;
	/// <summary>
	/// Bonus paid by isRewardedVideoADS, set to twice the coins earned at game over.
	/// </summary>
	private int rewardedCoin;

	// Fake name
	private string[] allNames = new string[]
	{
		"Mendi", "Skeni", "Hanan", "Arnda", "Beoni", "Iarin", "Zamoi", "Manni", "Winny", "Yreva", "Uilov", "Ainge", "Nelis", "Ekoti", "Ofela",
		"Usite", "Eyorr", "Gesem", "Zilen", "Gahar", "Qakar", "Kache", "Dannd", "Obrin", "Xinen", "Onema", "Lbara", "Holav", "Benan", "Izahe",
		"Holek", "Erril", "Benta", "Quroa", "Pelvo", "Xiema", "Reval", "Rarel", "Cithe", "Kalel", "Jando", "Waris", "Geyko", "Iaven", "Yikaa",
		"Celol", "Dissi", "Frwea", "Laito", "Felyu"
	};

	// Close boxs
	private List<GameObject> closedBoxObj = new List<GameObject>();

	/// <summary>
	/// Below tutorial stage 3 no level is activated here, so one must already be active in the
	/// scene. The loop keeps the last active level it meets, so exactly one active level is
	/// expected.
	/// </summary>
	private void Awake()
	{
		// Активация рандомного уровня если проходится туториал
		if (GlobalData.TutorialStage >= 3)
		{
			AllLevels[Random.Range(0, AllLevels.Count)].SetActive(true);
		}
		for (int i = 0; i < AllLevels.Count; i++)
		{
			if (AllLevels[i].activeSelf)
			{
				currentLevels = AllLevels[i];
				currentNameLevel = currentLevels.name;
				LevelIsCurrent = currentLevels;
			}
		}
		// The lookups and NewBorders come after currentLevels is set, because NewBorders returns
		// early while it is null.
		player = GameObject.FindGameObjectWithTag("Player");
		cManager = FindObjectOfType<CameraManager>();
		mManager = FindObjectOfType<MapManager>();
		pManager = FindObjectOfType<PathManager>();
		tManager = FindObjectOfType<TutorialManager>();
		NewBorders();
	}

	private void Start()
	{
		// Реклама на старте игры
		Android_Unity_Ads.ChaPing_Id = 1002;
		Android_Unity_Ads.ChaPingShow();
		Android_Unity_Ads.HengFuShow(1);

		// Start runs after every Awake, so the map is repositioned for the level chosen there.
		mManager.RePosMap(currentNameLevel);
		if (GlobalData.TutorialStage >= 3)
		{
			// Only normal rounds get loot and a wave timer. With minutes at 2 and seconds at 0,
			// the first WaveManager frame rolls over to 1:59, so the first closure starts after
			// about two minutes.
			SpawnLoot();
			minutes = 2;
		}
		
		if (GlobalData.TutorialStage == 0)
			tManager.ShowMessage("恭喜你成功着陆。但是没有时间休息。岛上有敌人.", 1);
		Nickname.text = GlobalData.Nickname;
		// Counts rounds played. The next lines mark mission 6 as done in both GlobalData and
		// PlayerPrefs.
		GlobalData.RoundCount++;


		// Mission 6
		GlobalData.MissionValue[6] = 1;
		PlayerPrefs.SetInt("MissionValue" + 6, GlobalData.MissionValue[6]);
		print("Mission 6: " + GlobalData.MissionValue[6]);
	}

	/// <summary>
	/// Order inside Update matters. FaticManager runs before isFatic is recomputed, so it uses last
	/// frame's value. Waves run before CloseZone, so a closure picked this frame starts counting
	/// down in the same frame.
	/// </summary>
	private void Update()
	{
		SessionTime += Time.deltaTime;
		TravelButton.transform.parent.gameObject.SetActive(TravelButton.activeSelf || TravelButtonHouse.activeSelf);

		GetArrowCurrentPath();
		FaticManager();
		GeneralCountPlayersText.text = GeneralCountPlayers.ToString();

		// List.Find returns null when the name is absent, so this is true only when the current
		// area's name is among the sealed zones.
		if (currentNameLevel == nameClosedZone.Find(x => x == currentNameLevel))
			isFatic = true;
		else
			isFatic = false;
		CountKillsText.text = CountKill.ToString();

		// Waves and simulated deaths run only in normal rounds, before a win, and while the player
		// is alive. The tutorial instead closes its fixed zones at step 7.
		if (GlobalData.TutorialStage >= 3)
		{
			if (!isWinner)
			{
				if (!isPlayerDead)
				{
					FalseDead();
					WaveManager();
				}
			}
		}
		else
		{
			if (GlobalData.TutorialStage == 0 && FindObjectOfType<TutorialManager>().step == 7)
			{
				TutorialCloseZone();
			}
		}
		// Called every frame, but it returns at once unless a closure is in progress.
		CloseZone(numberNextClosedZone, objNextClosedZone);

		if (isHouse)
		{
			// In a house the camera is disabled, so the player is clamped to the visible width.
			// The half-width is aspect × orthographicSize; for example, 16:9 with size 5 gives
			// about 8.9 units on either side of the camera x.
			if (player.transform.position.x > Camera.main.transform.position.x + Camera.main.aspect * Camera.main.orthographicSize)
			{
				player.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.aspect * Camera.main.orthographicSize, player.transform.position.y);
			}
			if (player.transform.position.x < Camera.main.transform.position.x - Camera.main.aspect * Camera.main.orthographicSize)
			{
				player.transform.position = new Vector2(Camera.main.transform.position.x - Camera.main.aspect * Camera.main.orthographicSize, player.transform.position.y);
			}
		}

		// Bots deactivated elsewhere are removed from the list and destroyed here.
		for (int i = 0; i < AllBots.Count; i++)
		{
			if (AllBots[i] == null)
				continue;
			if (!AllBots[i].activeInHierarchy)
			{
				GameObject saveObj = AllBots[i];
				AllBots.Remove(saveObj);
				Destroy(saveObj);
			}
		}

		// Показ окна окончания игры
		if (GeneralCountPlayers == 1 && !isWinner)
		{
			// isWinner is set first so this block, and the wave branch above, run only once. The
			// coroutine still checks isPlayerDead, so a player already marked dead gets no win
			// processing.
			isWinner = true;
			StartCoroutine(GameOverCorountine());

			// Mission 4
			GlobalData.MissionValue[4] = 1;
			PlayerPrefs.SetInt("MissionValue" + 4, GlobalData.MissionValue[4]);
			print("Mission 4: " + GlobalData.MissionValue[4]);

		}

		// Подсказка на видимость кнопки здоровья в туториале
		if (GlobalData.TutorialStage == 0 && FindObjectOfType<TutorialManager>().step == 3
			&& isHouse && player.GetComponent<PlayerController>().CurrentWeapon != null && player.GetComponent<PlayerController>().ButtonHealth.activeSelf)
		{
			// Tutorial step 3, in a house, with a weapon and the health button visible: this
			// reveals tutorial hint object 3.
			FindObjectOfType<TutorialManager>().OtherObj[3].SetActive(true);
		}
	}

	/// <summary>
	/// UI entry point. The string selects the action in ButtonsCorountine, and an unknown name does
	/// nothing.
	/// </summary>
	public void Buttons(string name)
	{
		StartCoroutine(ButtonsCorountine(name));
	}

	private IEnumerator ButtonsCorountine(string name)
	{
		if (name == "Main")
		{
			BlackPanel.Play("Close");
			if (GlobalData.NoADSPurchaser != 1)
				FindObjectOfType<Admob_Runner>().OffADSPurchase();
			// The 0.5 s wait lets the closing fade play before the scene loads.
			yield return new WaitForSeconds(0.5f);
			SceneManager.LoadScene("Main");
		}
		else if (name == "Replay")
		{
			BlackPanel.Play("Close");
			if (GlobalData.NoADSPurchaser != 1)
				FindObjectOfType<Admob_Runner>().OffADSPurchase();
			yield return new WaitForSeconds(0.5f);
			// Replay loads the same scene as Main. The only difference is that
			// GlobalData.isLoading is set right after the load is requested.
			SceneManager.LoadScene("Main");
			GlobalData.isLoading = true;
		}
		else if (name == "Close setting")
		{
			// The banner is turned back on, and the window is deactivated only after 0.25 s so its
			// close animation can play.
			SettingWindows.GetComponent<Animator>().Play("Close");
			FindObjectOfType<Admob_Runner>().BannerManager(true);
			yield return new WaitForSeconds(0.25f);
			SettingWindows.SetActive(false);
		}
		else if (name == "Reward")
		{
			// No coins are granted here; the bonus is paid in isRewardedVideoADS.
			FindObjectOfType<Admob_Runner>().ShowRewardedVideo(new GameObject { name = "null" });
			yield break;
		}
	}

	/// <summary>
	/// While the player is in a sealed area, this tints the blue overlay to alpha 0.177 and calls
	/// Damage with 5 once per second. Outside a sealed area, the overlay alpha is 0. A dead player
	/// is skipped entirely.
	/// </summary>
	private void FaticManager()
	{

		// Блок если игрок мертв
		if (isPlayerDead)
			return;

		BluePanel.color = isFatic ? new Color(BluePanel.color.r, BluePanel.color.g, BluePanel.color.b, .177f) : new Color(BluePanel.color.r, BluePanel.color.g, BluePanel.color.b, 0);

		if (!isFatic)
			return;

		// The timer keeps its remaining value when the player leaves, so re-entering can trigger
		// damage sooner than a full second.
		if (timerFatic > 0)
		{
			timerFatic -= Time.deltaTime;
		}
		else
		{
			player.GetComponent<PlayerController>().Damage(5, 0, player.transform.position);
			timerFatic = 1;
			if (player.GetComponent<PlayerController>().Health <= 0)
			{
				// Records that the fatal hit came from a sealed zone.
				isDeadFatic = true;
			}
		}
	}

	/// <summary>
	/// Removes one player from the count on a random timer, with no bot involved, and shows a death
	/// banner with a random flag and name. Random.Range with ints excludes the upper bound, so each
	/// later gap is a whole number of seconds from 5 to 19.
	/// </summary>
	private void FalseDead()
	{
		// Добавляем фальш смерть
		if (falseDeadTimer > 0)
		{
			falseDeadTimer -= Time.deltaTime;
		}
		else
		{
			falseDeadTimer = Random.Range(5, 20);
			GeneralCountPlayers--;
			SpawnDeadInfo(AllFlags[Random.Range(0, AllFlags.Count)], allNames[Random.Range(0, allNames.Length)]);
		}
	}

	/// <summary>
	/// Shows one banner at a time. A call while the banner is visible changes nothing on screen,
	/// and the banner hides 3 s after it appeared.
	/// </summary>
	public void SpawnDeadInfo(Sprite _flag, string nickName)
	{
		// Показ информации о смерти другого игрока
		if (!DeadInfoObj.activeSelf)
		{
			DeadInfoObj.SetActive(true);
			// The banner expects child 0 to hold an Image at its child 0 and a Text at its child
			// 1.
			DeadInfoObj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = _flag;
			DeadInfoObj.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = nickName;
			StartCoroutine(DeadInfoCorountine());
		}
		if (GlobalData.TutorialStage == 0 && FindObjectOfType<TutorialManager>().step == 9)
			FindObjectOfType<TutorialManager>().ShowMessage("恭喜你，你已经学会了基本知识。我们继续吧.", 0.01f);
	}

	private IEnumerator DeadInfoCorountine()
	{
		yield return new WaitForSeconds(3);
		DeadInfoObj.SetActive(false);
	}

	#region Game over
	/// <summary>
	/// Public entry for ending the round. It runs the same coroutine as the win in Update, but
	/// isWinner stays false unless already set, which selects the smaller coin formula.
	/// </summary>
	public void GameOver()
	{
		StartCoroutine(GameOverCorountine());
	}

	/// <summary>
	/// Shows an ad first. Only if isPlayerDead is still false does it fill the results window, save
	/// kills, experience and coins, wait 0.5 s, show the window, and set isPlayerDead so a later
	/// call skips all of this.
	/// </summary>
	private IEnumerator GameOverCorountine()
	{
		// Реклама на окончание игры
		Android_Unity_Ads.ChaPing_Id = 1000;
		Android_Unity_Ads.ChaPingShow();

		if (!isPlayerDead)
		{
			// Информация на окно окончания игры
			InputPlayer.SetActive(false);
			AllButtonsUi.SetActive(false);
			// Title by placement: more than 10 players left gives one line, 2 to 10 gives a top-10
			// line, and exactly 1 gives the winner line.
			Title.text = GeneralCountPlayers > 10 ? "祝你下次好运" : GeneralCountPlayers > 1 ? "你在上面 10!" : "大吉大利  今晚吃鸡!";
			NumberTop.text = "#" + GeneralCountPlayers.ToString();
			CountKillsGameOver.text = "消除 " + CountKill;

			// Увеличение опыта
			GlobalData.LeadboardKills += CountKill;
			PlayerPrefs.SetInt("LeadboardKills", GlobalData.LeadboardKills);

			// Experience is a fraction of a level. Players at level 4 or lower gain 1.2 per round;
			// higher levels gain 0.1 plus 0.01 per kill, so 5 kills gives 0.15.
			if (GlobalData.LevelPlayer <= 4)
			{
				GlobalData.ExpPlayer += 1.2f;
			}
			else
			{
				GlobalData.ExpPlayer += 0.1f + (CountKill * 0.01f);
			}

			// At most one level is gained per round, and the surplus carries over. For example,
			// 0.9 + 0.15 = 1.05 becomes a level-up with 0.05 left.
			if (GlobalData.ExpPlayer >= 1)
			{
				GlobalData.LevelPlayer++;
				GlobalData.isReadyShowLevelUp = 1;
				PlayerPrefs.SetInt("isReadyShowLevelUp", 1);
				GlobalData.ExpPlayer -= 1;
				PlayerPrefs.SetInt("LevelPlayer", GlobalData.LevelPlayer);
			}
			PlayerPrefs.SetFloat("ExpPlayer", GlobalData.ExpPlayer);

			// Начисление валюты
			int countCoin = !isWinner ? Random.Range(0, 10) + (CountKill * 2) : 80 + (CountKill * 2);
			rewardedCoin = countCoin * 2;
			GlobalData.Coin += countCoin;
			PlayerPrefs.SetInt("Coin", GlobalData.Coin);

			// Mission 5
			GlobalData.MissionValue[5] += countCoin;
			PlayerPrefs.SetInt("MissionValue" + 5, GlobalData.MissionValue[5]);
			print("Mission 5: " + GlobalData.MissionValue[5]);


			RewardCoin.text = countCoin.ToString();
			yield return new WaitForSeconds(0.5f);


			// Показ рекламы и окна окончания игры
			if (GlobalData.NoADSPurchaser == 0)
			{

				FindObjectOfType<Admob_Runner>().ShowInterstitial();
				FindObjectOfType<Admob_Runner>().BannerManager(false);
			}
			GameOverWindow.SetActive(true);



			// Очистка объекта ботов
			isPlayerDead = true;
			// Bots are destroyed but the list is not cleared. Destroyed objects compare equal to
			// null, and Update's loop skips null entries.
			for (int i = 0; i < AllBots.Count; i++)
			{
				Destroy(AllBots[i].gameObject);
			}
			print("----------GameOver----------");
		}
	}

	/// <summary>
	/// Pays the doubled bonus once per round; isRewarded blocks repeats and the button is hidden.
	/// Afterwards, the coin label shows the bonus rather than the total.
	/// </summary>
	public void isRewardedVideoADS()
	{
		if (!isRewarded)
		{
			GlobalData.Coin += rewardedCoin;
			PlayerPrefs.SetInt("Coin", GlobalData.Coin);

			// Mission 5
			GlobalData.MissionValue[5] += rewardedCoin;
			PlayerPrefs.SetInt("MissionValue" + 5, GlobalData.MissionValue[5]);
			print("Mission 5: " + GlobalData.MissionValue[5]);

			RewardCoin.text = rewardedCoin.ToString();
			VideoRewardedButton.SetActive(false);
			isRewarded = true;
		}
	}
	#endregion

	/// <summary>
	/// Runs once per round for every level, active or not, and for every house. In each level, the
	/// spawn points are the children of the last child of its first child. Random.Range(0, 101)
	/// gives 0–100, so the odds are 40/101 for Loots 0–5, 50/101 for Loots 6–7, and 11/101 for the
	/// rest.
	/// </summary>
	private void SpawnLoot()
	{
		for (int i = 0; i < AllLevels.Count; i++)
		{
			for (int j = 0; j < AllLevels[i].transform.GetChild(0).GetChild(AllLevels[i].transform.GetChild(0).childCount - 1).childCount; j++)
			{
				var _position = AllLevels[i].transform.GetChild(0).GetChild(AllLevels[i].transform.GetChild(0).childCount - 1).GetChild(j);
				int chance = Random.Range(0, 101);
				var _object = chance < 40 ? Loots[Random.Range(0, 6)] : chance >= 40 && chance < 90 ? Loots[Random.Range(6, 8)] : Loots[Random.Range(8, Loots.Length)];
				var _saveObj = Instantiate(_object, _position.position, _object.transform.rotation);
				// Copying the prefab name keeps the "(Clone)" suffix off the instance.
				_saveObj.name = _object.name;
				_saveObj.transform.SetParent(_position);
			}
		}

		for (int i = 0; i < AllHouses.Count; i++)
		{
			// In a house the loot point is child 1, and the item is scaled to 30 after parenting.
			var _position = AllHouses[i].transform.GetChild(1);
			int chance = Random.Range(0, 101);
			var _object = chance < 40 ? Loots[Random.Range(0, 6)] : chance >= 40 && chance < 90 ? Loots[Random.Range(6, 8)] : Loots[Random.Range(8, Loots.Length)];
			var _saveObj = Instantiate(_object);
			_saveObj.transform.SetParent(_position);
			_saveObj.name = _object.name;
			_saveObj.transform.position = _position.position;
			_saveObj.transform.localScale = new Vector2(30, 30);
		}
	}

	/// <summary>
	/// The bot count depends on players left: above 4, count bots; 2 to 4, exactly one; 1 or fewer,
	/// none. Nothing spawns in the area named "house". Each bot gets a name suffix from 0 to 998
	/// and an integer world x from −15 to 14 at y 0.
	/// </summary>
	public void SpawnBot(Transform curLevel, int count)
	{
		if (GeneralCountPlayers > 4)
		{
			if (currentNameLevel != "house")
			{
				for (int i = 0; i < count; i++)
				{
					var _obj = Instantiate(BotObj, curLevel);
					_obj.name = _obj.name + Random.Range(0, 999);
					_obj.transform.position = new Vector2(Random.Range(-15, 15), 0);
				}
			}
		}
		else if (GeneralCountPlayers > 1)
		{
			if (currentNameLevel != "house")
			{
				var _obj = Instantiate(BotObj, curLevel);
				_obj.name = _obj.name + Random.Range(0, 999);
				_obj.transform.position = new Vector2(Random.Range(-15, 15), 0);
			}
		}
	}

	/// <summary>
	/// Ignored while a slow-motion period is running, so overlapping calls neither stack nor extend
	/// it.
	/// </summary>
	public void SlowMotion(float time)
	{
		if (!isSlowMotion)
		{
			StartCoroutine(SlowMotionCorountine(time));
		}
	}

	private IEnumerator SlowMotionCorountine(float time)
	{
		isSlowMotion = true;

		// Отключение действий в игре на определенное время
		Time.timeScale = 0.45f;

		// WaitForSeconds counts scaled time, so at 0.45 a request of 1 s lasts about 2.2 real
		// seconds.
		yield return new WaitForSeconds(time);

		// Включение действий в игре
		Time.timeScale = 1;
		isSlowMotion = false;
	}

	#region Close zone

	/// <summary>
	/// Tutorial closure. The first call puts all four fixed zones, in random order, into the
	/// closure set with a 59 s countdown. isClosed stays true until CloseZone finishes, so further
	/// calls do nothing in the meantime.
	/// </summary>
	public void TutorialCloseZone()
	{
		if (!isClosed)
		{
			string[] zoneName = { "D4", "A3", "B2", "C1" };
			List<GameObject> _objList = new List<GameObject>();
			foreach (string zoneLetter in zoneName)
			{
				_objList.Add(pManager.ContainerBox.Find(x => x.name == zoneLetter));
			}

			objNextClosedZone = new GameObject[4];

			for (int i = 0; i < objNextClosedZone.Length; i++)
			{
				int rndZone = Random.Range(0, _objList.Count);
				GameObject saveObj = _objList[rndZone];
				_objList.Remove(saveObj);
				objNextClosedZone[i] = saveObj;
				closedBoxObj.Add(saveObj);
			}

			// Таймер закрытия зоны
			secontToClosed = 59;
			isClosed = true;
		}
	}

	/// <summary>
	/// Each wave lists its candidate zones, minus those already sealed, and runs the
	/// minutes:seconds timer. At 0:00 it picks distinct random zones for CloseZone: 5, 4, 3, 2, 1
	/// and 1 for waves 1 to 6. Nothing happens while a closure is in progress.
	/// </summary>
	private void WaveManager()
	{
		if (isClosed)
			return;

		// Minutes are shown unpadded and seconds padded to two digits, for example 1:05.
		UiTimer.text = minutes.ToString("0") + ":" + seconds.ToString("00");

		List<GameObject> _objList = new List<GameObject>();
		switch (CountWave)
		{
			case 1:
				{
					string[] zoneName = { "B4", "C4", "D4", "D3", "D2" };
					for (int j = 0; j < zoneName.Length; j++)
					{
						bool isAlreadyClosed = false;
						foreach (GameObject closedBox in closedBoxObj)
						{
							if (closedBox.name == zoneName[j])
								isAlreadyClosed = true;
						}
						if (!isAlreadyClosed)
							_objList.Add(pManager.ContainerBox.Find(x => x.name == zoneName[j]));
					}

					// minutes is set only in Start, so after the first closure both fields stay at
					// zero. Later waves therefore pick their zones on their first frame, and only
					// the 59 s closing countdown separates them.
					if (seconds > 0)
					{
						seconds -= Time.deltaTime;
					}
					if (seconds <= 0)
					{
						if (minutes > 0)
						{
							seconds = 59;
							minutes--;
						}
						else
						{
							objNextClosedZone = new GameObject[5];

							// Removing each pick from _objList keeps the chosen zones distinct.
							for (int i = 0; i < objNextClosedZone.Length; i++)
							{
								int rndZone = Random.Range(0, _objList.Count);
								GameObject saveObj = _objList[rndZone];
								_objList.Remove(saveObj);
								objNextClosedZone[i] = saveObj;
								closedBoxObj.Add(saveObj);
							}

							secontToClosed = 59;
							isClosed = true;
						}
					}
					break;
				}
			case 2:
				{
					string[] zoneName = { "B3", "C3", "C2", "D1" };
					for (int j = 0; j < zoneName.Length; j++)
					{
						bool isAlreadyClosed = false;
						foreach (GameObject closedBox in closedBoxObj)
						{
							if (closedBox.name == zoneName[j])
								isAlreadyClosed = true;
						}
						if (!isAlreadyClosed)
							_objList.Add(pManager.ContainerBox.Find(x => x.name == zoneName[j]));
					}

					if (seconds > 0)
					{
						seconds -= Time.deltaTime;
					}
					if (seconds <= 0)
					{
						if (minutes > 0)
						{
							seconds = 59;
							minutes--;
						}
						else
						{
							objNextClosedZone = new GameObject[4];

							for (int i = 0; i < objNextClosedZone.Length; i++)
							{
								int rndZone = Random.Range(0, _objList.Count);
								GameObject saveObj = _objList[rndZone];
								_objList.Remove(saveObj);
								objNextClosedZone[i] = saveObj;
								closedBoxObj.Add(saveObj);
							}

							secontToClosed = 59;
							isClosed = true;
						}
					}
					break;
				}
			case 3:
				{
					string[] zoneName = { "A4", "A3", "B2" };
					for (int j = 0; j < zoneName.Length; j++)
					{
						bool isAlreadyClosed = false;
						foreach (GameObject closedBox in closedBoxObj)
						{
							if (closedBox.name == zoneName[j])
								isAlreadyClosed = true;
						}
						if (!isAlreadyClosed)
							_objList.Add(pManager.ContainerBox.Find(x => x.name == zoneName[j]));
					}

					if (seconds > 0)
					{
						seconds -= Time.deltaTime;
					}
					if (seconds <= 0)
					{
						if (minutes > 0)
						{
							seconds = 59;
							minutes--;
						}
						else
						{
							objNextClosedZone = new GameObject[3];

							for (int i = 0; i < objNextClosedZone.Length; i++)
							{
								int rndZone = Random.Range(0, _objList.Count);
								GameObject saveObj = _objList[rndZone];
								_objList.Remove(saveObj);
								objNextClosedZone[i] = saveObj;
								closedBoxObj.Add(saveObj);
							}

							secontToClosed = 59;
							isClosed = true;
						}
					}
					break;
				}
			case 4:
				{
					string[] zoneName = { "A2", "A1", "B1", "C1" };
					for (int j = 0; j < zoneName.Length; j++)
					{
						bool isAlreadyClosed = false;
						foreach (GameObject closedBox in closedBoxObj)
						{
							if (closedBox.name == zoneName[j])
								isAlreadyClosed = true;
						}
						if (!isAlreadyClosed)
							_objList.Add(pManager.ContainerBox.Find(x => x.name == zoneName[j]));
					}

					if (seconds > 0)
					{
						seconds -= Time.deltaTime;
					}
					if (seconds <= 0)
					{
						if (minutes > 0)
						{
							seconds = 59;
							minutes--;
						}
						else
						{
							objNextClosedZone = new GameObject[2];

							for (int i = 0; i < objNextClosedZone.Length; i++)
							{
								int rndZone = Random.Range(0, _objList.Count);
								GameObject saveObj = _objList[rndZone];
								_objList.Remove(saveObj);
								objNextClosedZone[i] = saveObj;
								closedBoxObj.Add(saveObj);
							}

							secontToClosed = 59;
							isClosed = true;
						}
					}
					break;
				}
			// Waves 4 to 6 draw from the same four zones and close 2, then 1, then 1.
			case 5:
				{
					string[] zoneName = { "A2", "A1", "B1", "C1" };
					for (int j = 0; j < zoneName.Length; j++)
					{
						bool isAlreadyClosed = false;
						foreach (GameObject closedBox in closedBoxObj)
						{
							if (closedBox.name == zoneName[j])
								isAlreadyClosed = true;
						}
						if (!isAlreadyClosed)
							_objList.Add(pManager.ContainerBox.Find(x => x.name == zoneName[j]));
					}

					if (seconds > 0)
					{
						seconds -= Time.deltaTime;
					}
					if (seconds <= 0)
					{
						if (minutes > 0)
						{
							seconds = 59;
							minutes--;
						}
						else
						{
							objNextClosedZone = new GameObject[1];

							for (int i = 0; i < objNextClosedZone.Length; i++)
							{
								int rndZone = Random.Range(0, _objList.Count);
								GameObject saveObj = _objList[rndZone];
								_objList.Remove(saveObj);
								objNextClosedZone[i] = saveObj;
								closedBoxObj.Add(saveObj);
							}

							secontToClosed = 59;
							isClosed = true;
						}
					}
					break;
				}
			case 6:
				{
					string[] zoneName = { "A2", "A1", "B1", "C1" };
					for (int j = 0; j < zoneName.Length; j++)
					{
						bool isAlreadyClosed = false;
						foreach (GameObject closedBox in closedBoxObj)
						{
							if (closedBox.name == zoneName[j])
								isAlreadyClosed = true;
						}
						if (!isAlreadyClosed)
							_objList.Add(pManager.ContainerBox.Find(x => x.name == zoneName[j]));
					}

					if (seconds > 0)
					{
						seconds -= Time.deltaTime;
					}
					if (seconds <= 0)
					{
						if (minutes > 0)
						{
							seconds = 59;
							minutes--;
						}
						else
						{
							objNextClosedZone = new GameObject[1];

							for (int i = 0; i < objNextClosedZone.Length; i++)
							{
								int rndZone = Random.Range(0, _objList.Count);
								GameObject saveObj = _objList[rndZone];
								_objList.Remove(saveObj);
								objNextClosedZone[i] = saveObj;
								closedBoxObj.Add(saveObj);
							}

							secontToClosed = 59;
							isClosed = true;
						}
					}
					break;
				}
		}
	}

	/// <summary>
	/// Works in two phases. While secontToClosed is positive, it shows "0:ss" and sets the isClosed
	/// animator flag on each zone and on the timer. Once time runs out, each zone turns black, its
	/// animator stops, its name joins nameClosedZone, and it is removed from every box's neighbour
	/// list. Then the wave advances and WaveManager resumes.
	/// </summary>
	private void CloseZone(int[] numberZone, GameObject[] objZone)
	{
		if (!isClosed)
			return;

		// Таймер закрытия зоны
		if (secontToClosed > 0)
		{
			UiTimer.text = "0:" + secontToClosed.ToString("00");
			secontToClosed -= Time.deltaTime;
			for (int i = 0; i < objZone.Length; i++)
			{
				objZone[i].GetComponent<Animator>().SetBool("isClosed", true);
			}
			UiTimer.GetComponent<Animator>().SetBool("isClosed", true);
		}
		else
		{
			for (int i = 0; i < objZone.Length; i++)
			{
				objZone[i].GetComponent<Animator>().SetBool("isClosed", false);
				objZone[i].GetComponent<Animator>().enabled = false;
				objZone[i].GetComponent<Image>().color = new Color(0, 0, 0, 1);

				nameClosedZone.Add(objZone[i].name);
				for (int j = 0; j < pManager.ContainerBox.Count; j++)
				{
					// Find returns the zone itself or null, so this check is true only when the
					// box lists the zone as a neighbour.
					if (pManager.ContainerBox[j].GetComponent<NeighborManager>().Neighbor.Find(x => x == objZone[i]))
					{
						pManager.ContainerBox[j].GetComponent<NeighborManager>().Neighbor.Remove(objZone[i]);
					}
				}
			}
			UiTimer.GetComponent<Animator>().SetBool("isClosed", false);
			CountWave++;
			isClosed = false;
		}
	}

	#endregion

	/// <summary>
	/// While the map target is active, this points to the exit toward the next box. The exit is the
	/// last box in pManager.CurBox, other than the current area, that also exists as a child of the
	/// current level.
	/// </summary>
	private void GetArrowCurrentPath()
	{
		// At tutorial step 7 the right arrow is always shown and the rest is skipped.
		if (GlobalData.TutorialStage < 3 && tManager.step == 7)
		{
			ArrowsPath[1].SetActive(true);
			return;
		}

		if (mManager.ImageTarget.gameObject.activeSelf)
		{
			string nameCloseObj = "";
			foreach (Transform letter in pManager.CurBox)
			{
				if (letter.name != currentNameLevel && currentLevels.transform.Find(letter.name))
				{
					nameCloseObj = letter.name;
				}
			}


			// Screen edges are camera x ± aspect × orthographicSize, the same half-width used by
			// the house clamp. Off the left edge shows arrow 0, off the right shows arrow 1, and
			// otherwise marker 2 sits at the exit's x.
			if (currentLevels.transform.Find(nameCloseObj).position.x < Camera.main.transform.position.x - Camera.main.aspect * Camera.main.orthographicSize)
			{
				ArrowsPath[0].SetActive(true);
				ArrowsPath[1].SetActive(false);
				if (ArrowsPath[2].activeSelf)
					ArrowsPath[2].SetActive(false);
			}
			else if (currentLevels.transform.Find(nameCloseObj).position.x > Camera.main.transform.position.x + Camera.main.aspect * Camera.main.orthographicSize)
			{
				ArrowsPath[1].SetActive(true);
				ArrowsPath[0].SetActive(false);
				if (ArrowsPath[2].activeSelf)
					ArrowsPath[2].SetActive(false);
			}
			else
			{
				ArrowsPath[0].SetActive(false);
				ArrowsPath[1].SetActive(false);
				if (!ArrowsPath[2].activeSelf)
					ArrowsPath[2].SetActive(true);
				if (GlobalData.TutorialStage >= 3)
					ArrowsPath[2].transform.position = new Vector2(currentLevels.transform.Find(nameCloseObj).position.x, ArrowsPath[2].transform.position.y);
				else if (GlobalData.TutorialStage == 0)
				{
					// In tutorial steps 2 and 3, the marker points at tutorial object 0 instead of
					// the exit.
					switch (tManager.step)
					{
						case 2:
							ArrowsPath[2].transform.position = FindObjectOfType<TutorialManager>().OtherObj[0].transform.position;
							break;
						case 3:
							ArrowsPath[2].transform.position = FindObjectOfType<TutorialManager>().OtherObj[0].transform.position;
							break;
					}
				}
			}
		}
		else
		{
			if (ArrowsPath[0].activeSelf)
				ArrowsPath[0].SetActive(false);
			if (ArrowsPath[1].activeSelf)
				ArrowsPath[1].SetActive(false);
			if (ArrowsPath[2].activeSelf)
				ArrowsPath[2].SetActive(false);
		}

	}

	/// <summary>
	/// Travel ignores the press while a trip runs, but the counter and tutorial step below still
	/// advance. At tutorial step 3, this moves to step 4 with a new message.
	/// </summary>
	public void TravelButtonDown()
	{
		Travel(NameLevelTrigger);
		countWayAnalitics++;
		switch (GlobalData.TutorialStage)
		{
			case 0:
				{
					if (FindObjectOfType<TutorialManager>().step == 3)
					{
						FindObjectOfType<TutorialManager>().ShowMessage("在他杀你之前杀了他.", 1f);
						FindObjectOfType<TutorialManager>().step = 4;
					}
					break;
				}
			case 1:
				{
					break;
				}
			case 2:
				{
					break;
				}
			default:
				break;
		}
	}

	public void TravelHouseButtonDown()
	{
		if (isTravel)
			return;

		// Saved before the trip starts. On leaving the house, TravelCorountine falls back to this
		// position when the destination has no child named after the area left.
		savePos = player.transform.position;
		StartCoroutine(TravelCorountine(currentLevels, targetHouse));
		countHouseAnalitics++;
		switch (GlobalData.TutorialStage)
		{
			case 0:
				{
					if (FindObjectOfType<TutorialManager>().step == 3)
					{
						FindObjectOfType<MapManager>().ClearDotPath();
					}
					break;
				}
			default:
				break;
		}
	}

	/// <summary>
	/// Camera borders are the current level's direct children that have a Collider2D with a
	/// non-zero x offset. The first fills slot 0 while it is empty, and every later one overwrites
	/// slot 1. Slot 0 must be null beforehand, which TravelCorountine ensures by clearing all
	/// slots.
	/// </summary>
	private void NewBorders()
	{
		if (currentLevels == null)
			return;

		for (int i = 0; i < currentLevels.transform.childCount; i++)
		{
			if (currentLevels.transform.GetChild(i).GetComponent<Collider2D>())
			{
				if (currentLevels.transform.GetChild(i).GetComponent<Collider2D>().offset.x != 0)
				{
					if (cManager.borders[0] == null)
					{
						cManager.borders[0] = currentLevels.transform.GetChild(i);
					}
					else
					{
						cManager.borders[1] = currentLevels.transform.GetChild(i);
					}
				}
			}
		}
	}

	public void Travel(string nameCase)
	{
		if (!isTravel)
		{
			// The target level is found by exact object name, and calls made during a trip are
			// dropped.
			StartCoroutine(TravelCorountine(currentLevels, AllLevels.Find(x => x.name == nameCase)));
			switch (GlobalData.TutorialStage)
			{
				case 0:
					{
						if (FindObjectOfType<TutorialManager>().step == 7)
						{
							FindObjectOfType<MapManager>().ClearDotPath();
						}
						break;
					}
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Fades to black, waits 0.5 s, clears camera borders, fades back in, and swaps active areas.
	/// isTravel is held the whole time.
	/// </summary>
	private IEnumerator TravelCorountine(GameObject levelA, GameObject levelB)
	{
		isTravel = true;
		BlackPanel.Play("Close");

		yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < cManager.borders.Length; i++)
		{
			cManager.borders[i] = null;
		}

		BlackPanel.Play("Open");

		levelA.SetActive(false);
		levelB.SetActive(true);
		TravelButtonHouse.SetActive(false);
		if (levelB.name != "house")
		{
			// The entry point is the first child of the destination's child named after the area
			// just left. For example, going from B2 into B3 places the player at the first child
			// of B3's child "B2".
			player.transform.position = levelB.transform.Find(levelA.name) ? levelB.transform.Find(levelA.name).GetChild(0).position : (Vector3)savePos;
			FindObjectOfType<CameraManager>().enabled = true;
		}
		else
		{
			FindObjectOfType<CameraManager>().enabled = false;
			// In a house, the camera stays put and the player's parent is shifted 5 units to the
			// left.
			player.transform.parent.position = new Vector2(player.transform.parent.position.x - 5, player.transform.parent.position.y);
		}


		// The current-area fields change only after the swap, so Update checks the new name
		// against sealed zones from then on.
		currentLevels = levelB;
		LevelIsCurrent = currentLevels;
		currentNameLevel = currentLevels.name;
		isTravel = false;
		TravelButton.SetActive(false);

		// Borders are rebuilt only for outdoor areas, and isHouse switches the clamp in Update.
		if (levelB.name != "house")
		{
			NewBorders();
			isHouse = false;
		}
		else
			isHouse = true;

		mManager.RePosMap(currentNameLevel);
		if (GlobalData.TutorialStage >= 3)
		{
			// Random.Range(1, 5) with ints requests 1 to 4 bots, further limited by SpawnBot's
			// player-count rules.
			SpawnBot(LevelIsCurrent.transform, Random.Range(1, 5));
		}
		else if (GlobalData.TutorialStage == 0)
		{
			// Tutorial steps 4 and 7 react to arrival by showing object 2 or by setting a path
			// target at object 7.
			if (tManager.step == 4)
			{
				tManager.OtherObj[2].SetActive(true);
			}
			if (tManager.step == 7)
			{
				pManager.TargetVectorPos(tManager.OtherObj[7].transform.position);
			}
		}
	}
	// Если мы нажимаем на кнопку настроек, то приложение покажет рекламу
	public void OpenSetting()
	{
		// Uses the same ad ID as the game-over ad. Opening the window itself is not done here.
		Android_Unity_Ads.ChaPing_Id = 1000;
		Android_Unity_Ads.ChaPingShow();
	}
}
