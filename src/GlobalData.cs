/*
 * Holds game-wide mutable state in static fields that any script reads and writes directly,
 * starting from the defaults below each time the process starts. Shown scripts read Nickname,
 * nameFlag and LeadboardKills to build the leaderboard. They check and change isFirstGame,
 * isFirstStart and the tutorial counters during loading.
 */
using System.Collections.Generic;
using UnityEngine;


public static class GlobalData
{
	/// <summary>
	/// Kept as an int (1 or 0) rather than a bool because the loader stores it with
	/// PlayerPrefs.SetInt.
	/// </summary>
	public static int isFirstStart = 1;
	public static int isGetMission = 0;
	/// <summary>
	/// Static, so it stays false after the first loading pass even when the scene is reloaded in
	/// the same process.
	/// </summary>
	public static bool isFirstGame = true;

	public static string Nickname = "Player";
	public static string nameFlag = "us";
	public static int AvatarNumber = 0;
	public static int SelectedSkin = -1;
	public static int[] isOpenedAvatars = new int[] { 1, 1, 1, 0, 0, 0, 0 };
	public static int[] isOpenedSkins = new int[10];

	public static int Coin = 100;
	public static int Diamond = 0;

	public static int LevelPlayer = 1;
	public static float ExpPlayer = 0;
	public static int LeadboardKills = 0;
	public static int isReadyShowLevelUp = 0;

	public static bool isLoading = false;
	public static int NoADSPurchaser = 0;

	public static int[] ActiveMission = new int[14];
	public static List<int> SelectedActiveMission = new List<int> { -1,-1,-1,-1,-1 };

	public static int CountDayliStars = 0;
	public static int CountWeekStars = 0;

	#region Mission info
	public static int[] MissionValue = new int[14];
	public static int[] isCompliteMission = new int[5];
	#endregion
	
	public static int[] ChestCount = new int[] { 1,1,0,0,0 };
	public static int[] isOpenedChest = new int[5];

	public static int SessionCount = 0;
	public static int RoundCount = 0;

	public static string RoundNumber;

	public static int TutorialStage = 0;
	public static int Tutorial_step = 0;
}
