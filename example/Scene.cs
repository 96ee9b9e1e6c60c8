/*
 * Builds by hand the scene that Unity would load: five root GameObjects, their components, and the
 * fields the inspector would set. AddComponent runs each component's Awake at once, so anything an
 * Awake sets, such as the static Instance of AudioManager, PlayerInfo and UIManager, exists as
 * soon as the constructor returns. Start and Quit then send Start and OnApplicationQuit to the
 * roots one by one, in the order of the roots array.
 */
using System;
using System.Reflection;
using UnityEngine;
using Percent.Event;

// Unity's part, as the scene holds it: the GameObjects, their components and what the inspector sets on them.
public class Scene
{
    public readonly IapManager iap;
    public readonly UIManager ui;
    private readonly GameObject[] roots;

    public Scene(string receiptUrl)
    {
        var iapObject = new GameObject("IapManager");
        iapObject.AddComponent<PercentTracker>();
        iap = iapObject.AddComponent<IapManager>();
        // Every public field whose name begins with inapp_ gets its own name as its value, so a
        // field named inapp_x holds "inapp_x". Each such field must be a string, or SetValue
        // throws.
        foreach (FieldInfo field in typeof(IapManager).GetFields())
        {
            if (field.Name.StartsWith("inapp_"))
            {
                field.SetValue(iap, field.Name); // the product id, as set in the inspector
            }
        }
        // Both URLs are set alike, so the same address is used whichever of the two the IapManager
        // posts to.
        iap.receiptUrl = receiptUrl;
        iap.receiptDevUrl = receiptUrl;

        var playerObject = new GameObject("PlayerInfo");
        playerObject.AddComponent<PlayerInfo>();

        var audioObject = new GameObject("AudioManager");
        AudioManager audio = audioObject.AddComponent<AudioManager>();
        audio.sfxSource = audioObject.AddComponent<AudioSource>();
        // PlaySFX finds clips by name, so only "ui_inapp_buy" plays; any other name is logged and
        // nothing plays.
        audio.sfxClips = new[] { new AudioClip("ui_inapp_buy") };

        var uiObject = new GameObject("UIManager");
        ui = uiObject.AddComponent<UIManager>();
        ui.loadingBlock = new GameObject("LoadingBlock");
        // The block starts hidden, and the loadingBlockOn and loadingBlockOff callbacks that
        // UIManager.Start hands to IapManager toggle it.
        ui.loadingBlock.SetActive(false);
        ui.coinx2Button = new GameObject("Coinx2Button");
        ui.noAdsButton = new GameObject("NoAdsButton");
        ui.hotTimeInappPopup = new GameObject("HotTimeInappPopup");
        // One button per ETURRET value, named from the value, so MINE gives "MINEBuyButton". Index
        // i holds the i-th value, which matches UIManager's (int)turret indexing when the values
        // run 0, 1, 2 and so on.
        ui.turretBuyButtons = Buttons("BuyButton");
        ui.turretUpgradeButtons = Buttons("UpgradeButton");

        var appsFlyerObject = new GameObject("AppsFlyerManager");
        appsFlyerObject.AddComponent<AppsFlyerManager>();

        // This order is the order in which Start and Quit reach the roots.
        roots = new[] { iapObject, playerObject, audioObject, uiObject, appsFlyerObject };
    }

    private static GameObject[] Buttons(string kind)
    {
        return Array.ConvertAll((ETURRET[])Enum.GetValues(typeof(ETURRET)), t => new GameObject(t + kind));
    }

    // What Unity does before the first frame.
    public void Start()
    {
        foreach (GameObject root in roots)
        {
            root.SendMessage("Start");
        }
    }

    // What Unity does when the player quits: the scene is gone.
    public void Quit()
    {
        foreach (GameObject root in roots)
        {
            root.SendMessage("OnApplicationQuit");
            // Each root gets OnApplicationQuit before it is destroyed.
            UnityEngine.Object.Destroy(root);
        }
    }
}
