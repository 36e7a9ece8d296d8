// Jobs 4 and 5: skins in the shop, gems for coins and gem grants, from Main's shop window.
public class ShopTests : Host
{
    /// <summary>
    /// Builds the shop under Main's shop window: three tabs and tab buttons, a hidden confirm panel
    /// with ten hidden children, and ten skin cards. Each card has a Face whose child 2 is Price,
    /// with a hidden Label as Price's child 1, and whose child 3 is Lock. The card's child 1 is a
    /// hidden Selected marker. Label and Marked below depend on this child order.
    /// </summary>
    static Shop_Manager Shop(Main main)
    {
        var window = main.ShopWindow.transform;
        var shop = main.ShopWindow.AddComponent<Shop_Manager>();
        shop.ShopWindow = Enumerable.Range(0, 3).Select(i => MainScene.Obj("Tab" + i, window)).ToArray();
        shop.ButtonSelectedImage = Enumerable.Range(0, 3).Select(i => MainScene.Ui<Image>("TabButton" + i, window)).ToArray();
        shop.ConfimSkin = MainScene.Kids(MainScene.Obj("Confirm", window, false), 10);
        foreach (Transform child in shop.ConfimSkin.transform) child.gameObject.SetActive(false);
        shop.SkinsCases = Enumerable.Range(0, 10).Select(i =>
        {
            var card = MainScene.Obj("Skin" + i, window);
            var face = MainScene.Kids(MainScene.Obj("Face", card.transform), 2);
            var price = MainScene.Obj("Price", face.transform);
            MainScene.Obj("Cost", price.transform);
            MainScene.Ui<Text>("Label", price.transform, false);
            MainScene.Obj("Lock", face.transform);
            MainScene.Obj("Selected", card.transform, false);
            return card;
        }).ToArray();
        shop.Coin = MainScene.Ui<Text>("Coin", window);
        shop.Gems = MainScene.Ui<Text>("Gems", window);
        return shop;
    }

    static Transform Label(Shop_Manager shop, int skin) => shop.SkinsCases[skin].transform.GetChild(0).GetChild(2).GetChild(1);

    static bool Marked(Shop_Manager shop, int skin) => shop.SkinsCases[skin].transform.GetChild(1).gameObject.activeSelf;

    [Fact]
    public void SkinsAreShownBoughtAndChosen()
    {
        PlayerPrefs.SetInt("Coin", 2000);
        PlayerPrefs.SetInt("Diamond", 10);
        PlayerPrefs.SetInt("isOpenedSkins1", 1);
        PlayerPrefs.SetInt("isOpenedSkins3", 1);
        PlayerPrefs.SetInt("SelectedSkin", 1);
        var main = MainScene.Build();
        var shop = Shop(main);
        World.RunFrames(1);
        // Clears recorded native calls so that a single interstitial call can be required below.
        AndroidJavaObject.Calls.Clear();

        main.OpenShop();
        World.RunSeconds(0.55f);
        Assert.Equal((false, true), (main.MainWindow.activeSelf, main.ShopWindow.activeSelf));
        // The shop opens on tab 0, with only that tab's button fully opaque.
        Assert.Equal(new[] { true, false, false }, shop.ShopWindow.Select(w => w.activeSelf));
        Assert.Equal(new[] { 1f, 0f, 0f }, shop.ButtonSelectedImage.Select(b => b.color.a));
        Assert.Equal((1002, "showChap(0)"), (Android_Unity_Ads.ChaPing_Id, AndroidJavaObject.Calls.Single()));
        Assert.True(Marked(shop, 1));
        // Skin 3 is owned but not selected, and it shows the same label that every card shows once
        // nothing is selected. Its lock is hidden, while unowned skin 0 keeps its lock.
        Assert.Equal(("马匹", "购买", true), (Label(shop, 1).GetComponent<Text>().text, Label(shop, 3).GetComponent<Text>().text, Label(shop, 3).gameObject.activeSelf));
        Assert.False(shop.SkinsCases[3].transform.GetChild(0).GetChild(3).gameObject.activeSelf);
        Assert.True(shop.SkinsCases[0].transform.GetChild(0).GetChild(3).gameObject.activeSelf);
        World.RunFrames(1);
        Assert.Equal(("2000", "10"), (shop.Coin.text, shop.Gems.text));

        shop.SelectedSkin(0);
        Assert.True(shop.ConfimSkin.activeSelf && shop.ConfimSkin.transform.GetChild(0).gameObject.activeSelf);
        // Buying skin 0 costs 800 coins (2000 to 1200). It saves ownership, selects the skin,
        // moves the marker and label from skin 1 and closes the panel.
        shop.BuySkinCoin(0);
        Assert.Equal((1200, 1200, 1, 0, 0), (GlobalData.Coin, PlayerPrefs.GetInt("Coin"), PlayerPrefs.GetInt("isOpenedSkins0"), GlobalData.SelectedSkin, PlayerPrefs.GetInt("SelectedSkin")));
        Assert.Equal((true, false, "马匹", "购买"), (Marked(shop, 0), Marked(shop, 1), Label(shop, 0).GetComponent<Text>().text, Label(shop, 1).GetComponent<Text>().text));
        Assert.False(shop.ConfimSkin.activeSelf || shop.ConfimSkin.transform.GetChild(0).gameObject.activeSelf);

        shop.SelectedSkin(2);
        // With 1200 coins, skin 2 cannot be bought for coins. Nothing changes and the panel stays
        // open.
        shop.BuySkinCoin(2);
        Assert.Equal((1200, 0, true), (GlobalData.Coin, GlobalData.isOpenedSkins[2], shop.ConfimSkin.activeSelf));
        // Buying with gems costs 7 (10 to 3), saves the skin and selects it.
        shop.BuySkinGems(2);
        Assert.Equal((3, 3, 1, 2), (GlobalData.Diamond, PlayerPrefs.GetInt("Diamond"), PlayerPrefs.GetInt("isOpenedSkins2"), PlayerPrefs.GetInt("SelectedSkin")));
        Assert.False(shop.ConfimSkin.activeSelf);

        shop.SelectedSkin(7);
        // With 3 gems, skin 7 fails and its preview stays shown until ClosePriew hides both the
        // panel and the preview.
        shop.BuySkinGems(7);
        Assert.Equal((3, 0, true), (GlobalData.Diamond, GlobalData.isOpenedSkins[7], shop.ConfimSkin.transform.GetChild(7).gameObject.activeSelf));
        shop.ClosePriew();
        Assert.False(shop.ConfimSkin.activeSelf || shop.ConfimSkin.transform.GetChild(7).gameObject.activeSelf);

        shop.SelectedSkin(3);
        Assert.Equal((3, true, false), (PlayerPrefs.GetInt("SelectedSkin"), Marked(shop, 3), Marked(shop, 2)));
        // Selecting the chosen skin again deselects it. It stores -1, clears the marker and resets
        // every label.
        shop.SelectedSkin(3);
        Assert.Equal((-1, false), (PlayerPrefs.GetInt("SelectedSkin"), Marked(shop, 3)));
        Assert.All(shop.SkinsCases, s => Assert.Equal("购买", s.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text));

        // The gem tab is index 2 and the coin tab index 1. The active tab's button is fully white.
        main.OpenPurchaserGem();
        World.RunSeconds(0.55f);
        Assert.Equal(new[] { false, false, true }, shop.ShopWindow.Select(w => w.activeSelf));
        main.OpenPurchaserCoin();
        World.RunSeconds(0.55f);
        Assert.Equal(new[] { false, true, false }, shop.ShopWindow.Select(w => w.activeSelf));
        Assert.Equal(Color.white, shop.ButtonSelectedImage[1].color);
        main.CloseShop();
        World.RunSeconds(0.55f);
        Assert.Equal((true, false), (main.MainWindow.activeSelf, main.ShopWindow.activeSelf));
    }

    [Fact]
    public void GemsBuyCoinsAndGrantsAddGems()
    {
        PlayerPrefs.SetInt("Diamond", 20);
        var main = MainScene.Build();
        var shop = Shop(main);
        var grant = main.MainWindow.AddComponent<GetAdd>();
        World.RunFrames(1);

        // Trading 15 gems (20 to 5) brings coins to 1600 and saves both values. With only 5 gems
        // left, the second trade changes nothing.
        shop.BuyCoinInGems(1);
        Assert.Equal((1600, 1600, 5, 5), (GlobalData.Coin, PlayerPrefs.GetInt("Coin"), GlobalData.Diamond, PlayerPrefs.GetInt("Diamond")));
        shop.BuyCoinInGems(1);
        Assert.Equal((1600, 5), (GlobalData.Coin, GlobalData.Diamond));
        // Both Shop_Manager and GetAdd add the given gem count and save it.
        shop.ASGetAdd(10);
        Assert.Equal((15, 15), (GlobalData.Diamond, PlayerPrefs.GetInt("Diamond")));
        grant.ASGetAdd(3);
        Assert.Equal((18, 18), (GlobalData.Diamond, PlayerPrefs.GetInt("Diamond")));
    }
}
