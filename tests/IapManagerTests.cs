using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The tests share static state (the singletons, the store): they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene in a fresh working folder, with the receipt server on this machine.
public class IapManagerTests : IDisposable
{
    /// <summary>
    /// Kept so Dispose can return to it before deleting the temporary folder.
    /// </summary>
    private readonly string oldFolder = Directory.GetCurrentDirectory();
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly TextWriter console = Console.Out;
    /// <summary>
    /// Everything written to Console lands here, and most assertions search its text.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private readonly ReceiptServer server = new ReceiptServer();
    private Scene scene;

    public IapManagerTests()
    {
        // Relative paths, such as the uuid file one test writes, now resolve inside the temporary
        // folder.
        Directory.SetCurrentDirectory(folder);
        StoreStandIn.Reset();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Debug.isDebugBuild = false;
        // Redirected before the scene is built, so output from its setup is captured too.
        Console.SetOut(log);
        scene = new Scene(server.Url);
    }

    public void Dispose()
    {
        // The scene quits while its output is still captured, and the folder is left before it is
        // deleted, because a process cannot delete its current directory on Windows.
        scene.Quit();
        Console.SetOut(console);
        Directory.SetCurrentDirectory(oldFolder);
        Directory.Delete(folder, true);
        server.Dispose();
    }

    /// <summary>
    /// The live data, which can differ from what Saved reads back.
    /// </summary>
    private PlayerData Data => PlayerInfo.Instance.myData;

    // What was saved: a new PlayerInfo loads it.
    private static PlayerData Saved()
    {
        return new GameObject("PlayerInfo").AddComponent<PlayerInfo>().myData;
    }

    private void StartPaid()
    {
        scene.Start();
        StoreStandIn.Paid = true;
    }

    private void AssertGranted(string productId, float price)
    {
        // Both the live and the saved totals must equal this one price, so a test that uses this
        // check makes exactly one paid purchase.
        Assert.Equal(price, Data.inappPurchasePriceTotal);
        Assert.Equal(price, Saved().inappPurchasePriceTotal);
        Assert.False(scene.ui.loadingBlock.activeSelf);
        Assert.Contains("AudioSource plays ui_inapp_buy", log.ToString());
        Assert.Contains("PercentTracker in-app purchase: " + productId, log.ToString());
        // The price is shown with two decimals, so 2.99f appears as "2.99 USD".
        Assert.Contains("AppsFlyer purchase: " + price.ToString("0.00") + " USD", log.ToString());
    }

    [Fact]
    public void StartRegistersEveryProductAndKeepsOneManager()
    {
        scene.Start();

        Assert.Contains("m_StoreController : False", log.ToString());
        ProductCollection products = StoreStandIn.Current.products;
        // All 43 products must reach the store, with their types and store-specific IDs kept.
        Assert.Equal(43, products.all.Length);
        Assert.Equal("YOUR_GOOGLE_PLAY_LICENSE_KEY", StoreStandIn.Current.publicKey);
        Assert.Equal(ProductType.NonConsumable, products.WithID("inapp_get_mine").definition.type);
        Assert.Equal(ProductType.Consumable, products.WithID("inapp_upgrade_mine").definition.type);
        Assert.Equal("inapp_package_red_beta", products.WithID("inapp_package_red_beta").definition.storeSpecificId);

        IapManager copy = new GameObject("IapManager").AddComponent<IapManager>();
        // A second manager is destroyed at once, and a destroyed object compares equal to null.
        Assert.True(copy == null);
        Assert.Same(scene.iap, IapManager.Instance);
    }

    [Fact]
    public void StoreThatCannotStartBuysNothing()
    {
        // Clearing every public field whose name starts with inapp_ leaves no product IDs, so
        // store initialization fails with NoProductsAvailable.
        foreach (FieldInfo field in typeof(IapManager).GetFields())
        {
            if (field.Name.StartsWith("inapp_"))
            {
                field.SetValue(scene.iap, null);
            }
        }
        scene.Start();
        // A purchase before initialization only logs a failure and must not leave the loading
        // block showing.
        scene.iap.BuyCoinx2();

        Assert.Contains("OnInitializeFailed InitializationFailureReason:NoProductsAvailable", log.ToString());
        Assert.Contains("BuyProductID FAIL. Not initialized.", log.ToString());
        Assert.False(scene.ui.loadingBlock.activeSelf);
        Assert.False(Data.isCoin2Multi);
    }

    [Fact]
    public void BuyCoinx2PostsTheReceiptAndGrants()
    {
        // The contents of this file in the working folder are posted as the uuid form field.
        File.WriteAllText("uuid", "player-7");
        StartPaid();
        scene.iap.BuyCoinx2();

        // The form reports android even though Application.platform is LinuxPlayer.
        Assert.Equal("android", server.LastForm["os"]);
        Assert.Equal("1", server.LastForm["gameId"]);
        Assert.Equal("player-7", server.LastForm["uuid"]);
        Assert.Contains("\"productId\":\"inapp_coinx2\"", server.LastForm["payload"]);
        Assert.Contains("Receipt validation SUCCESS", log.ToString());
        Assert.True(Saved().isCoin2Multi);
        Assert.False(scene.ui.coinx2Button.activeSelf);
        AssertGranted("inapp_coinx2", 2.99f);
    }

    [Fact]
    public void BuyNoADSRemovesAds()
    {
        StartPaid();
        scene.iap.BuyNoADS();

        Assert.True(Saved().isRemoveAds);
        Assert.False(scene.ui.noAdsButton.activeSelf);
        AssertGranted("inapp_no_ads", 0.99f);
    }

    [Fact]
    public void BuyGetTurretOwnsItAndShowsItsUpgrade()
    {
        StartPaid();
        scene.iap.BuyGetTurret(ETURRET.MINE);

        Assert.True(Saved().mine_IsHave);
        Assert.False(scene.ui.turretBuyButtons[(int)ETURRET.MINE].activeSelf);
        Assert.True(scene.ui.turretUpgradeButtons[(int)ETURRET.MINE].activeSelf);
        // Buying one turret must leave the buy buttons of the other turrets visible.
        Assert.True(scene.ui.turretBuyButtons[(int)ETURRET.FLAMETHROWER].activeSelf);
        AssertGranted("inapp_get_mine", 2.99f);
    }

    [Fact]
    public void BuyUpgradeTurretAddsFiveLevels()
    {
        StartPaid();
        scene.iap.BuyUpgradeTurret(ETURRET.SMITE);

        // The level goes from 0 to 5.
        Assert.Equal(5, Saved().smite_Level);
        AssertGranted("inapp_upgrade_smite", 1.99f);
    }

    [Fact]
    public void HotTimePackageLevelsOwnedTurretsOwnsTheRestAndClosesItsPopup()
    {
        StartPaid();
        Data.mine_IsHave = true;
        // Mine is owned at level 2, so the package raises it by five to 7, while flame, not owned,
        // becomes owned at level 0.
        Data.mine_Level = 2;
        scene.iap.BuyPackageLevel2_5HotTime();

        PlayerData saved = Saved();
        Assert.Equal(7, saved.mine_Level);
        Assert.True(saved.flame_IsHave);
        Assert.Equal(0, saved.flame_Level);
        Assert.True(saved.rotateLaser_IsHave);
        Assert.True(saved.isBuyRedPackHotTime);
        Assert.False(scene.ui.hotTimeInappPopup.activeSelf);
        AssertGranted("inapp_package_red_hottime", 4.99f);
    }

    [Fact]
    public void RestorePurchasesGrantsAgainOnAppleDevicesOnly()
    {
        StartPaid();
        scene.iap.BuyCoinx2();
        scene.iap.BuyGetTurret(ETURRET.DRILL);
        scene.iap.BuyUpgradeTurret(ETURRET.DRILL);
        // The data is wiped and saved, then the store declines the next purchase, so no_ads never
        // enters the store's record.
        PlayerInfo.Instance.myData = new PlayerData(); // the player's data is lost
        PlayerInfo.Instance.SaveData();
        StoreStandIn.Paid = false;
        scene.iap.BuyNoADS(); // declined

        // On a Linux player the restore only logs that it is not supported.
        scene.iap.RestorePurchases();
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", log.ToString());
        Assert.False(Data.isCoin2Multi);

        Application.platform = RuntimePlatform.IPhonePlayer;
        // The log is cleared so the checks below see only the restore's output.
        log.GetStringBuilder().Clear();
        scene.iap.RestorePurchases();

        PlayerData saved = Saved();
        Assert.True(saved.isCoin2Multi);
        Assert.True(saved.drill_IsHave);
        // The restore gives back drill ownership but not its consumable upgrade, which leaves
        // drill_Level at 0.
        Assert.Equal(0, saved.drill_Level);
        Assert.False(saved.isRemoveAds);
        // Restored products add nothing to the price total and reach neither analytics log.
        Assert.Equal(0f, saved.inappPurchasePriceTotal);
        Assert.Contains("AudioSource plays ui_inapp_buy", log.ToString());
        Assert.DoesNotContain("PercentTracker", log.ToString());
        Assert.DoesNotContain("AppsFlyer", log.ToString());
        Assert.False(scene.ui.coinx2Button.activeSelf);
        Assert.False(scene.ui.loadingBlock.activeSelf);
    }

    [Fact]
    public void RestoreCheckShowsTheLoadingBlockForASecondAndClearsTheLog()
    {
        StartPaid();
        scene.iap.BuyNoADS();
        Assert.Equal(1, StoreStandIn.TransactionLogCount);
        int shown = 0;
        // The original delegate is wrapped, so the block still shows while each call is counted.
        Action on = scene.iap.loadingBlockOn;
        scene.iap.loadingBlockOn = () => { on(); shown++; };

        var clock = Stopwatch.StartNew();
        scene.iap.RestoreCheck();

        // The 0.99 bound allows for timer rounding on a one-second wait.
        Assert.True(clock.Elapsed.TotalSeconds >= 0.99);
        Assert.Equal(1, shown);
        Assert.False(scene.ui.loadingBlock.activeSelf);
        Assert.Equal(0, StoreStandIn.TransactionLogCount);
    }

    [Fact]
    public void UnpaidOrUnknownProductsGrantNothing()
    {
        // Emptied before Start, so the store never learns no_ads and the later purchase arrives
        // for an unknown product.
        scene.iap.inapp_no_ads = "";
        scene.Start();
        scene.iap.BuyCoinx2();
        Assert.Contains("Store: payment declined for inapp_coinx2", log.ToString());
        Assert.False(scene.ui.loadingBlock.activeSelf);

        StoreStandIn.Paid = true;
        // Switched on by hand to prove that the failure path switches it off.
        scene.ui.loadingBlock.SetActive(true);
        scene.iap.BuyNoADS();
        Assert.Contains("Not purchasing product", log.ToString());
        Assert.False(scene.ui.loadingBlock.activeSelf);

        PlayerData saved = Saved();
        Assert.False(saved.isCoin2Multi);
        Assert.False(saved.isRemoveAds);
        Assert.Equal(0f, saved.inappPurchasePriceTotal);
        Assert.DoesNotContain("Buy Success", log.ToString());
    }

    [Fact]
    public void ReceiptWithATokenTheStoreNeverIssuedIsRefused()
    {
        scene.Start();
        scene.iap.BuyNoADS(); // declined
        Product product = StoreStandIn.Current.products.WithID("inapp_no_ads");
        const string forged = """{"Store":"GooglePlay","TransactionID":"GPA.1","Payload":"{\"json\":\"{\\\"productId\\\":\\\"inapp_no_ads\\\",\\\"purchaseToken\\\":\\\"forged\\\"}\",\"signature\":\"x\"}"}""";
        scene.ui.loadingBlock.SetActive(true);

        // Calling ProcessPurchase directly bypasses the store; the token still reaches the server,
        // which refuses it, so nothing is granted.
        scene.iap.ProcessPurchase(new PurchaseEventArgs(new Product(product.definition, true, forged)));

        Assert.Contains("\"token\":\"forged\"", server.LastForm["payload"]);
        Assert.False(Data.isRemoveAds);
        Assert.False(Saved().isRemoveAds);
        Assert.True(scene.ui.noAdsButton.activeSelf);
        Assert.False(scene.ui.loadingBlock.activeSelf);
        Assert.DoesNotContain("Buy Success", log.ToString());
    }

    [Fact]
    public void DebugBuildPostsToTheDevServer()
    {
        // Disposed at the end of the test by the using declaration.
        using var devServer = new ReceiptServer();
        scene.iap.receiptDevUrl = devServer.Url;
        Debug.isDebugBuild = true;
        StartPaid();
        scene.iap.BuyNoADS();

        // A debug build sends nothing to the release server.
        Assert.Null(server.LastForm);
        Assert.NotNull(devServer.LastForm);
        Assert.True(Data.isRemoveAds);
    }

    [Fact]
    public void NoAnswerFromTheReceiptServerGrants()
    {
        // A disposed server leaves a URL that refuses connections, and the purchase is still
        // granted after "No Response".
        var gone = new ReceiptServer();
        gone.Dispose();
        scene.iap.receiptUrl = gone.Url;
        StartPaid();
        scene.iap.BuyNoADS();

        Assert.Contains("Receipt validation No Response.", log.ToString());
        Assert.True(Saved().isRemoveAds);

        // Port 0 makes the system pick a free port.
        var silent = new TcpListener(IPAddress.Loopback, 0); // takes the request, never answers
        silent.Start();
        scene.iap.receiptUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
        var clock = Stopwatch.StartNew();
        scene.iap.BuyCoinx2();
        silent.Stop();

        Assert.Contains("Receipt request time expired", log.ToString());
        // The request waits at least ten seconds before it times out, and the purchase is still
        // granted.
        Assert.True(clock.Elapsed.TotalSeconds >= 10);
        Assert.True(Saved().isCoin2Multi);
    }
}
