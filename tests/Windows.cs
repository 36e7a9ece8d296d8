// The reward windows of scene Main as the host builds them for the tests: the chest place with its
// cards, the chest list, the daily missions and the ad runner.
public static class Windows
{
    /// <summary>
    /// Shorthand that creates an Image named name under parent through MainScene.Ui; where its
    /// result is ignored below, the call only adds the image to the hierarchy under parent.
    /// </summary>
    static Image Icon(string name, Transform parent) => MainScene.Ui<Image>(name, parent);

    /// <summary>
    /// The chest place is built first because the chest list and the mission manager both keep a
    /// reference to it, as their place manager and as their opened-chest panel.
    /// </summary>
    public static (PlaceOfChestManager place, Case_Manager chests, MissionManager missions, Admob_Runner admob) Rewards(Main main)
    {
        // Makes five new sprites named prefix plus index, so prefix "chest" gives chest0 through
        // chest4; each call makes fresh instances, so no sprite is shared between holders.
        var sprites = (string prefix) => Enumerable.Range(0, 5).Select(i => new Sprite(prefix + i)).ToArray();

        var place = MainScene.Obj("ChestPlace", main.RewardWindow.transform, false).AddComponent<PlaceOfChestManager>();
        place.gameObject.AddComponent<Animator>();
        place.ChestImage = Icon("Chest", place.transform);
        place.ChestPanel = place.ChestImage.gameObject;
        place.CardPanel = MainScene.Obj("Cards", place.transform, false);
        place.ChestSprite = sprites("chest");
        place.OpenedChestSprite = sprites("opened");
        place.BigSpriteReward = new[] { new Sprite("coins"), new Sprite("gems") };
        place.SmallSpriteReward = new[] { new Sprite("coin"), new Sprite("gem") };
        // Each of the four cards is an Animator Card{i} under the card panel, holding Face/Reward
        // and Face/Amount with a Value text and a Kind icon.
        place.Cards = Enumerable.Range(0, 4).Select(i =>
        {
            var card = MainScene.Ui<Animator>("Card" + i, place.CardPanel.transform).gameObject;
            var face = MainScene.Obj("Face", card.transform).transform;
            Icon("Reward", face);
            var amount = MainScene.Obj("Amount", face).transform;
            MainScene.Ui<Text>("Value", amount);
            Icon("Kind", amount);
            return card;
        }).ToArray();
        place.BackButtonObj = MainScene.Obj("Back", place.transform, false);
        place.OkButtonObj = MainScene.Obj("Ok", place.transform, false);

        // Case_Manager goes on the reward window object itself, while the chest place is a child
        // of that window.
        var chests = main.RewardWindow.AddComponent<Case_Manager>();
        chests._content = MainScene.Ui<Image>("Content", main.RewardWindow.transform).rectTransform;
        // Each slot i sits at local y of i + 1, so slot 0 is at 1 and slot 4 at 5; the Chest{i}
        // under each slot, not the slot, goes into AllChest.
        chests.AllChest = Enumerable.Range(0, 5).Select(i =>
        {
            var slot = MainScene.Obj("Slot" + i, chests._content);
            slot.transform.localPosition = new Vector3(0, i + 1);
            return MainScene.Obj("Chest" + i, slot.transform);
        }).ToArray();
        // Built from AllChest in order, so index i of CountsChestText is the Count text under
        // AllChest[i].
        chests.CountsChestText = chests.AllChest.Select(c => MainScene.Ui<Text>("Count", c.transform)).ToArray();
        chests.ChestObj = MainScene.Ui<Image>("FlyingChest", main.RewardWindow.transform, false).gameObject;
        chests.OpenedChestPanel = place.gameObject;
        chests.PlaceManager = place;
        chests.TextNoChest = MainScene.Obj("NoChest", main.RewardWindow.transform, false);
        chests.Coin = MainScene.Ui<Text>("Coin", main.RewardWindow.transform);
        chests.Gems = MainScene.Ui<Text>("Gems", main.RewardWindow.transform);

        // MissionManager goes on main's own game object, while its parts come from the mission
        // window.
        var missions = main.gameObject.AddComponent<MissionManager>();
        var window = main.MissionWindow.transform;
        missions.MissionWindow = main.MissionWindow;
        // The Case entry sits under a List object in the mission window; the calls that follow
        // build its children through c.
        missions.CaseMission = MainScene.Obj("Case", MainScene.Obj("List", window).transform, false);
        var c = missions.CaseMission.transform;
        Icon("Icon", MainScene.Obj("IconFrame", c).transform);
        foreach (var t in new[] { "Title", "Description", "Stars" }) MainScene.Ui<Text>(t, c);
        var prize = MainScene.Obj("Prize", c).transform;
        MainScene.Ui<Text>("Coin", prize);
        MainScene.Obj("ExpIcon", prize);
        MainScene.Ui<Text>("Exp", prize);
        var claim = MainScene.Ui<Button>("Claim", c);
        // The Claim button starts non-interactable.
        claim.interactable = false;
        Icon("Fill", claim.transform);
        MainScene.Ui<Text>("Label", claim.transform);
        MainScene.Obj("Done", c, false);
        missions.IconMission = new[] { new Sprite("kill"), new Sprite("heal"), new Sprite("coin") };
        // Five chest icons directly under the mission window, matching the five sprites made for
        // ChestSprite.
        missions.IconChest = Enumerable.Range(0, 5).Select(i => Icon("ChestIcon" + i, window)).ToArray();
        missions.ChestSprite = sprites("open chest");
        missions.DayliSliderImage = Icon("DayStars", window);
        missions.DayliStarText = MainScene.Ui<Text>("DayStars", window);
        missions.WeekStarText = MainScene.Ui<Text>("WeekStars", window);
        // Both warnings are placed under the main window, not the mission window.
        missions.WarningMission = MainScene.Obj("WarningMission", main.MainWindow.transform, false);
        missions.WarningChest = MainScene.Obj("WarningChest", main.MainWindow.transform, false);
        missions.ChestObj = MainScene.Ui<Image>("FlyingChest", window, false).gameObject;
        missions.ChestOpenPanel = place.gameObject;
        missions.PlaceManager = place;

        // The object is made with a null parent; isTesting is set before the explicit
        // SetActive(true).
        var admob = MainScene.Obj("Admob", null, false).AddComponent<Admob_Runner>();
        admob.isTesting = true;
        admob.gameObject.SetActive(true);
        return (place, chests, missions, admob);
    }
}
