/*
 * Runs the shop scene end to end without Unity. It builds the scene, starts it, presses each
 * purchase and restore button of the IapManager in turn, then quits. After each press it prints
 * the loading block and the player data that a purchase would change.
 */
using System;
using UnityEngine;

// The start: the scene that Unity would load, then the shop's buttons pressed one by one.
public static class Program
{
    public static void Main()
    {
        // Nothing listens here, and the store answers unpaid, so no receipt is posted.
        var scene = new Scene("http://127.0.0.1:9/v3/receipt/validation");
        Console.WriteLine("> Start: the store registers the shop's products");
        scene.Start();

        // A press returns only when its work is done, because StartCoroutine here runs any
        // coroutine to its end, so the state printed right after it is final.
        Press(scene, "BuyCoinx2", scene.iap.BuyCoinx2);
        Press(scene, "BuyNoADS", scene.iap.BuyNoADS);
        // These two take an ETURRET, so a lambda wraps each into the argument-free Action that
        // Press expects.
        Press(scene, "BuyGetTurret(MINE)", () => scene.iap.BuyGetTurret(ETURRET.MINE));
        Press(scene, "BuyUpgradeTurret(MINE)", () => scene.iap.BuyUpgradeTurret(ETURRET.MINE));
        Press(scene, "BuyPackageLevel2", scene.iap.BuyPackageLevel2);
        Press(scene, "BuyPackageLevel3", scene.iap.BuyPackageLevel3);
        Press(scene, "BuyPackageLevel2_5", scene.iap.BuyPackageLevel2_5);
        Press(scene, "BuyPackageLevel2_5HotTime", scene.iap.BuyPackageLevel2_5HotTime);
        Press(scene, "BuyPackageRedBeta", scene.iap.BuyPackageRedBeta);
        Press(scene, "RestorePurchases", scene.iap.RestorePurchases);
        Press(scene, "RestoreCheck", scene.iap.RestoreCheck);

        // Quit must come last, since it destroys every root object.
        scene.Quit();
    }

    private static void Press(Scene scene, string button, Action press)
    {
        Console.WriteLine();
        Console.WriteLine("> " + button);
        // The time covers the whole press, including any WaitForSeconds, which sleeps in real time
        // here.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        press();
        // PlayerInfo.Instance was set by PlayerInfo's Awake while the Scene was built, and it is
        // read after the press so that it shows the press's effect.
        PlayerData data = PlayerInfo.Instance.myData;
        Console.WriteLine("  loading block shown: " + scene.ui.loadingBlock.activeSelf
            + ", coin x2: " + data.isCoin2Multi + ", no ads: " + data.isRemoveAds
            + ", mine owned: " + data.mine_IsHave + " (level " + data.mine_Level + ")"
            + ", price total: " + data.inappPurchasePriceTotal
            + " (" + clock.Elapsed.TotalSeconds.ToString("0.0") + " s)");
    }
}
