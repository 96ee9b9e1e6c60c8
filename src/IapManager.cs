/*
 * Sells and delivers the game's in-app products through Unity IAP, set up for Google Play. The one
 * kept instance registers every product id from the inspector and becomes the store listener, so
 * OnInitialized, ProcessPurchase and the failure callbacks arrive here. The Buy methods turn a
 * menu choice or turret type into an id for BuyProductID, which raises the loading block and
 * starts the store purchase. ProcessPurchase either posts the purchase token to a receipt server
 * first or goes straight to handlePurchaseSuccess, which grants the item through PlayerInfo and
 * refreshes the UI. The shared flags checkReceipt and isBuy, set by buy and restore, choose that
 * route and whether tracking runs.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Percent.Event;
using Percent;
using System.Collections;
using System.Text;
using Boomlagoon.JSON;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Implements IStoreListener, so Unity IAP calls OnInitialized, OnInitializeFailed, ProcessPurchase
/// and OnPurchaseFailed on the instance given to UnityPurchasing.Initialize. Each product id string
/// is a public field filled in the inspector. The same string is the catalog id, the Google Play id
/// and the value handlePurchaseSuccess compares against, so an id changed in one place but not the
/// others stops that product from being found or granted.
/// </summary>
public class IapManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Chooses the ProcessPurchase route: when true the purchase goes through sendPostReceipt
    /// before anything is granted; when false it is granted at once. BuyProductID sets it true and
    /// RestorePurchases sets it false, and nothing else changes it. After the first BuyProductID,
    /// every later ProcessPurchase call goes through the server check until a restore runs.
    /// </summary>
    private bool checkReceipt;
    /// <summary>
    /// Fetched from the same GameObject in Awake, and only on the instance that becomes the
    /// singleton. It may be null, and each use checks for that before sending a purchase event.
    /// </summary>
    private PercentTracker percentTracker;

    /// <summary>
    /// The two non-consumable products. handlePurchaseSuccess maps the first to
    /// PlayerInfo.BuyCoin2Multi and the second to the saved isRemoveAds flag.
    /// </summary>
    [Header("etc")]
    public string inapp_coinx2;
    public string inapp_no_ads;

    /// <summary>
    /// Ids for unlocking a turret outright, one per ETURRET case in BuyGetTurret. All are
    /// registered as NonConsumable except pendulum, buff and firework, which InitializePurchasing
    /// registers as Consumable. The product type is what the store uses to tell one-time items from
    /// repeatable ones.
    /// </summary>
    [Header("get turret")]
    public string inapp_get_guided_single;
    public string inapp_get_guided_multi;
    public string inapp_get_slow;
    public string inapp_get_drill;
    public string inapp_get_flytrap;
    public string inapp_get_airexplosion;
    public string inapp_get_airdot;
    public string inapp_get_crowdcontrol;
    public string inapp_get_gravity;
    public string inapp_get_ghost;
    public string inapp_get_smite;
    public string inapp_get_airbomb;
    public string inapp_get_flamethrower;
    public string inapp_get_mine;
    public string inapp_get_podlaser;
    public string inapp_get_pendulum;
    public string inapp_get_buff;
    public string inapp_get_firework;

    /// <summary>
    /// Ids for upgrade purchases, one per ETURRET case in BuyUpgradeTurret. All are registered as
    /// Consumable so they can be bought again and again. Each delivery calls PlayerInfo.LevelUp
    /// five times for the matching turret.
    /// </summary>
    [Header("upgrade turret")]
    public string inapp_upgrade_guided_single;
    public string inapp_upgrade_guided_multi;
    public string inapp_upgrade_slow;
    public string inapp_upgrade_drill;
    public string inapp_upgrade_flytrap;
    public string inapp_upgrade_airexplosion;
    public string inapp_upgrade_airdot;
    public string inapp_upgrade_crowdcontrol;
    public string inapp_upgrade_gravity;
    public string inapp_upgrade_ghost;
    public string inapp_upgrade_smite;
    public string inapp_upgrade_airbomb;
    public string inapp_upgrade_flamethrower;
    public string inapp_upgrade_mine;
    public string inapp_upgrade_podlaser;
    public string inapp_upgrade_pendulum;
    public string inapp_upgrade_buff;
    public string inapp_upgrade_firework;

    /// <summary>
    /// Bundle ids, all Consumable. Each package edits a fixed set of turrets directly in
    /// PlayerInfo.myData. The hot-time and beta packs also call BuyRedPackHotTime and close the
    /// hot-time popup.
    /// </summary>
    [Header("package")]
    public string inapp_package_level2;
    public string inapp_package_level3;
    public string inapp_package_level2_5;
    public string inapp_package_red_hottime;
    public string inapp_package_red_beta;

    /// <summary>
    /// Both store references are static, so they outlive scene loads and any duplicate instance.
    /// IsInitialized treats the pair being non-null as the sign that setup finished, and
    /// OnApplicationQuit sets both back to null.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Assigned only in Awake, by the first IapManager to wake. The Instance property reads it and
    /// has an empty setter, so assigning Instance from other code has no effect.
    /// </summary>
    private static IapManager sInstance; 
    public static IapManager Instance
    {
        get
        {
            return sInstance;
        }
        private set { }
    }
    /// <summary>
    /// Keeps the first IapManager alive across scene loads and destroys the whole GameObject of any
    /// later copy. Because of this, a second IapManager placed in another scene never registers
    /// with the store and never receives callbacks.
    /// </summary>
    void Awake()
    {
        if (sInstance == null)
        {
            // The tracker is looked up before sInstance is set. A destroyed duplicate never looks
            // it up, and it never needs to.
            percentTracker = this.GetComponent<PercentTracker>();
            sInstance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // Everything else on the duplicate's GameObject is destroyed with it, not just this
            // component.
            Destroy(this.gameObject);       
        }
    }

    // Use this for initialization
    void Start()
    {
        // Setup runs only while no controller has arrived. The field is static, so a controller
        // kept from earlier in the session stops a second setup, and InitializePurchasing checks
        // again through IsInitialized.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    #region identify part

    /// <summary>
    /// Handed to the Google Play configuration in InitializePurchasing, and passed as the first
    /// argument to every AppsFlyerManager.ValidateReceipt call in handlePurchaseSuccess.
    /// </summary>
    private const string PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    /// <summary>
    /// Builds one catalog holding every inspector product id and starts the asynchronous Unity IAP
    /// setup with this object as listener. The call returns before the store answers. Later,
    /// OnInitialized stores the controller, or OnInitializeFailed releases the loading block. Until
    /// then IsInitialized stays false, and BuyProductID and RestorePurchases fail at once. A call
    /// made after a successful setup only logs and returns.
    /// </summary>
    public void InitializePurchasing()
    {
        // Guards against building a second catalog and registering the listener twice once the
        // static references are set.
        if (IsInitialized())
        {
            Debug.Log("init return");
            return;
        }

        // StandardPurchasingModule picks the store for the current platform. Each AddProduct below
        // registers an id as its own catalog id and, through IDs, under the same string for the
        // Google Play store.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Registered as NonConsumable, so the store treats each as bought once.
        // handlePurchaseSuccess still applies its effect every time ProcessPurchase delivers it,
        // for example again on an Apple restore.
        builder.AddProduct(inapp_coinx2, ProductType.NonConsumable, new IDs()
        {
            {inapp_coinx2, GooglePlay.Name },
        });
        builder.AddProduct(inapp_no_ads, ProductType.NonConsumable, new IDs()
        {
            {inapp_no_ads, GooglePlay.Name },
        });

        // Turret-unlock products. Registration order does not matter, because BuyProductID looks
        // products up by id through products.WithID.
        builder.AddProduct(inapp_get_guided_single, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_guided_single, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_guided_multi, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_guided_multi, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_slow, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_slow, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_drill, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_drill, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_flytrap, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_flytrap, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_airexplosion, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_airexplosion, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_airdot, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_airdot, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_crowdcontrol, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_crowdcontrol, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_gravity, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_gravity, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_ghost, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_ghost, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_smite, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_smite, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_airbomb, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_airbomb, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_mine, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_mine, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_flamethrower, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_flamethrower, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_podlaser, ProductType.NonConsumable, new IDs()
        {
            {inapp_get_podlaser, GooglePlay.Name },
        });
        // The last three unlocks, pendulum, buff and firework, are registered as Consumable,
        // unlike the unlocks above. handlePurchaseSuccess grants them the same way, through
        // BuyTurret.
        builder.AddProduct(inapp_get_pendulum, ProductType.Consumable, new IDs()
        {
            {inapp_get_pendulum, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_buff, ProductType.Consumable, new IDs()
        {
            {inapp_get_buff, GooglePlay.Name },
        });
        builder.AddProduct(inapp_get_firework, ProductType.Consumable, new IDs()
        {
            {inapp_get_firework, GooglePlay.Name },
        });


        // Every upgrade product is Consumable, since the same upgrade may be bought many times and
        // each purchase adds five levels.
        builder.AddProduct(inapp_upgrade_guided_single, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_guided_single, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_guided_multi, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_guided_multi, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_slow, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_slow, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_drill, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_drill, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_flytrap, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_flytrap, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_airexplosion, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_airexplosion, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_airdot, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_airdot, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_crowdcontrol, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_crowdcontrol, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_gravity, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_gravity, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_ghost, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_ghost, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_smite, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_smite, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_airbomb, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_airbomb, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_mine, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_mine, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_flamethrower, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_flamethrower, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_podlaser, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_podlaser, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_pendulum, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_pendulum, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_buff, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_buff, GooglePlay.Name },
        });
        builder.AddProduct(inapp_upgrade_firework, ProductType.Consumable, new IDs()
        {
            {inapp_upgrade_firework, GooglePlay.Name },
        });

        // Packages are Consumable as well, so a pack can be bought again. Each repeat raises the
        // owned turrets in it by another five levels.
        builder.AddProduct(inapp_package_level2, ProductType.Consumable, new IDs()
        {
            {inapp_package_level2, GooglePlay.Name },
        });
        builder.AddProduct(inapp_package_level3, ProductType.Consumable, new IDs()
        {
            {inapp_package_level3, GooglePlay.Name },
        });
        builder.AddProduct(inapp_package_level2_5, ProductType.Consumable, new IDs()
        {
            {inapp_package_level2_5, GooglePlay.Name },
        });
        builder.AddProduct(inapp_package_red_hottime, ProductType.Consumable, new IDs()
        {
            {inapp_package_red_hottime, GooglePlay.Name },
        });
        builder.AddProduct(inapp_package_red_beta, ProductType.Consumable, new IDs()
        {
            {inapp_package_red_beta, GooglePlay.Name },
        });


        // SetPublicKey gives the key to the Google Play configuration before Initialize starts the
        // handshake that ends in OnInitialized or OnInitializeFailed. The configuration has to be
        // set before Initialize is called.
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(PublicKey);
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Logs both references each time it runs, so every buy, restore or setup attempt writes two
    /// debug lines. Returns true only when both values from OnInitialized are stored and
    /// OnApplicationQuit has not cleared them.
    /// </summary>
    private bool IsInitialized()
    {
        Debug.Log("m_StoreController : " + (m_StoreController != null));
        Debug.Log("m_StoreExtensionProvider : " + (m_StoreExtensionProvider != null));

        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    #endregion

    #region buy part
    /// <summary>
    /// The public Buy methods are thin entry points for UI buttons. Each only picks its inspector
    /// id and leaves the loading block, the flags and all checks to BuyProductID.
    /// </summary>
    public void BuyCoinx2()
    {
        BuyProductID(inapp_coinx2);
    }
    public void BuyNoADS()
    {
        BuyProductID(inapp_no_ads);
    }

    public void BuyPackageLevel2()
    {
        BuyProductID(inapp_package_level2);
    }
    public void BuyPackageLevel3()
    {
        BuyProductID(inapp_package_level3);
    }
    public void BuyPackageLevel2_5()
    {
        BuyProductID(inapp_package_level2_5);
    }
    public void BuyPackageLevel2_5HotTime()
    {
        BuyProductID(inapp_package_red_hottime);
    }
    public void BuyPackageRedBeta()
    {
        BuyProductID(inapp_package_red_beta);
    }


    /// <summary>
    /// Maps a turret type to its unlock product. ICEROAD uses the slow id, PASS the ghost id,
    /// ROTATELASER the podlaser id and BOOMERANG the pendulum id.
    /// </summary>
    public void BuyGetTurret(ETURRET turretType)
    {
        switch (turretType)
        {
            case ETURRET.GUIDED_SINGLE:
                BuyProductID(inapp_get_guided_single);
                break;
            case ETURRET.GUIDED_MULTIPLE:
                BuyProductID(inapp_get_guided_multi);
                break;
            case ETURRET.ICEROAD:
                BuyProductID(inapp_get_slow);
                break;
            case ETURRET.DRILL:
                BuyProductID(inapp_get_drill);
                break;
            case ETURRET.FLYTRAP:
                BuyProductID(inapp_get_flytrap);
                break;
            case ETURRET.AIREXPLOSION:
                BuyProductID(inapp_get_airexplosion);
                break;
            case ETURRET.AIRDOT:
                BuyProductID(inapp_get_airdot);
                break;
            case ETURRET.CROWDCONTROL:
                BuyProductID(inapp_get_crowdcontrol);
                break;
            case ETURRET.GRAVITY:
                BuyProductID(inapp_get_gravity);
                break;
            case ETURRET.PASS:
                BuyProductID(inapp_get_ghost);
                break;
            case ETURRET.SMITE:
                BuyProductID(inapp_get_smite);
                break;
            case ETURRET.AIRBOMB:
                BuyProductID(inapp_get_airbomb);
                break;
            case ETURRET.MINE:
                BuyProductID(inapp_get_mine);
                break;
            case ETURRET.FLAMETHROWER:
                BuyProductID(inapp_get_flamethrower);
                break;
            case ETURRET.ROTATELASER:
                BuyProductID(inapp_get_podlaser);
                break;
            case ETURRET.BOOMERANG:
                BuyProductID(inapp_get_pendulum);
                break;
            case ETURRET.BUFF:
                BuyProductID(inapp_get_buff);
                break;
            case ETURRET.FIREWORK:
                BuyProductID(inapp_get_firework);
                break;
            // Any ETURRET value not listed above does nothing here: no purchase, no loading block
            // and no callback, so the caller gets no signal.
            default: break;
        }
    }


    /// <summary>
    /// Same mapping as BuyGetTurret, but onto the upgrade ids. Each pair must match the LevelUp
    /// target in handlePurchaseSuccess; for example, inapp_upgrade_slow levels ICEROAD. Unlisted
    /// types are ignored without any callback.
    /// </summary>
    public void BuyUpgradeTurret(ETURRET turretType)
    {
        switch (turretType)
        {
            case ETURRET.GUIDED_SINGLE:
                BuyProductID(inapp_upgrade_guided_single);
                break;
            case ETURRET.GUIDED_MULTIPLE:
                BuyProductID(inapp_upgrade_guided_multi);
                break;
            case ETURRET.ICEROAD:
                BuyProductID(inapp_upgrade_slow);
                break;
            case ETURRET.DRILL:
                BuyProductID(inapp_upgrade_drill);
                break;
            case ETURRET.FLYTRAP:
                BuyProductID(inapp_upgrade_flytrap);
                break;
            case ETURRET.AIREXPLOSION:
                BuyProductID(inapp_upgrade_airexplosion);
                break;
            case ETURRET.AIRDOT:
                BuyProductID(inapp_upgrade_airdot);
                break;
            case ETURRET.CROWDCONTROL:
                BuyProductID(inapp_upgrade_crowdcontrol);
                break;
            case ETURRET.GRAVITY:
                BuyProductID(inapp_upgrade_gravity);
                break;
            case ETURRET.PASS:
                BuyProductID(inapp_upgrade_ghost);
                break;
            case ETURRET.SMITE:
                BuyProductID(inapp_upgrade_smite);
                break;
            case ETURRET.AIRBOMB:
                BuyProductID(inapp_upgrade_airbomb);
                break;
            case ETURRET.MINE:
                BuyProductID(inapp_upgrade_mine);
                break;
            case ETURRET.FLAMETHROWER:
                BuyProductID(inapp_upgrade_flamethrower);
                break;
            case ETURRET.ROTATELASER:
                BuyProductID(inapp_upgrade_podlaser);
                break;
            case ETURRET.BOOMERANG:
                BuyProductID(inapp_upgrade_pendulum);
                break;
            case ETURRET.BUFF:
                BuyProductID(inapp_upgrade_buff);
                break;
            case ETURRET.FIREWORK:
                BuyProductID(inapp_upgrade_firework);
                break;
            default: break;
        }
    }

    /// <summary>
    /// Starts one store purchase and sets the flags the callbacks read. The loading block goes on
    /// first and is turned off by whichever path ends the attempt: here on a failed lookup or
    /// setup, in OnPurchaseFailed, in the false branch of sendPostReceipt, or at the end of
    /// handlePurchaseSuccess.
    /// </summary>
    private void BuyProductID(string productId)
    {
        // gameID and uuid are refreshed here and again in sendPostReceipt. When UUIDLoader has no
        // UUID, uuid keeps its last value, which starts as 0000.
        gameID = Config.GAME_ID.ToString();
        if (UUIDLoader.hasUUID())
        {
            uuid = UUIDLoader.tryGetUUID();
        }

        // Set before the setup check, so even an attempt that fails sends the next ProcessPurchase
        // through the server receipt check.
        checkReceipt = true;
        if (loadingBlockOn != null)
        {
            loadingBlockOn();
        }
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // WithID returns null for an id that is not in the catalog. availableToPurchase is
            // false for a product the store did not confirm during setup, and both cases end in
            // the else branch.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Marks the next delivery as a new purchase made in this session. That is what
                // lets handlePurchaseSuccess send tracking events and add to the saved price
                // total.
                isBuy = true;
                // Asynchronous: the result comes later through ProcessPurchase or
                // OnPurchaseFailed, not as a return value, and the loading block stays up until
                // then.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                // The purchase never starts on this path, so the block must come down here; no
                // store callback will follow.
                if (loadingBlockOff != null)
                {
                    loadingBlockOff();
                }
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // Before OnInitialized, or after OnInitializeFailed, every purchase ends here
            // immediately.
            Debug.Log("BuyProductID FAIL. Not initialized.");
            if (loadingBlockOff != null)
            {
                loadingBlockOff();
            }
        }
    }

    #endregion buy part

    #region restore part

    /// <summary>
    /// Asks the store to deliver earlier purchases again. Both flags are cleared first, so each
    /// restored item that reaches ProcessPurchase is granted at once, with no server check, no
    /// tracking and no price total. Only Apple platforms do any work; on every other platform the
    /// loading block is simply released.
    /// </summary>
    public void RestorePurchases()
    {
        // Cleared before the platform check, so on non-Apple platforms a restore attempt still
        // turns the receipt check off for later deliveries.
        checkReceipt = false;
        isBuy = false;
        if (loadingBlockOn != null)
        {
            loadingBlockOn();
        }

        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            if (loadingBlockOff != null)
            {
                loadingBlockOff();
            }
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The result only indicates whether restore was successfully initiated, not whether there were actually products to restore
                // so this message will appear (i.e. [IAP] Restore result: Success) even if the user has never bought anything
                // you can however call this method to check when a non-consumable product or subscription has been restored successfully
                // for example to allow a user to access in-app purchased content without paying
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                // The block goes down in both branches. On true, the purchase sound plays even
                // when nothing came back, and the helper UI refreshes. The restored items
                // themselves are granted separately, when ProcessPurchase calls
                // handlePurchaseSuccess.
                if (result)
                {


                    AudioManager.Instance.PlaySFX("ui_inapp_buy");

                    Debug.Log("****************\t\t\tRestore Successsss\t\t\t****************");


                    // The UI call is skipped whenever UIManager.Instance tests false, so this code
                    // still runs in scenes that have no UI manager.
                    if (UIManager.Instance)
                    {
                        UIManager.Instance.InAppHelperRefresh();
                    }


                    if (loadingBlockOff != null)
                    {
                        loadingBlockOff();
                    }
                }
                else
                {
                    Debug.Log("****************\t\t\tRestore Failedddddd\t\t\t****************");

                    if (loadingBlockOff != null)
                    {
                        loadingBlockOff();
                    }

                }


            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            if (loadingBlockOff != null)
            {
                // Non-Apple platforms release the block at once and log. No ProcessPurchase calls
                // follow from this request.
                loadingBlockOff();
            }
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Shows the loading block for about one second and clears Unity IAP's local transaction log.
    /// It neither contacts the store nor grants anything. The coroutine starts before the clear, so
    /// the block is already showing, and any exception from the clear is only logged.
    /// </summary>
    public void RestoreCheck()
    {
        if (loadingBlockOn != null)
        {
            loadingBlockOn();
        }

        StartCoroutine(RestoreCheckDirection());

        try
        {
            UnityPurchasing.ClearTransactionLog();
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }
    }

    IEnumerator RestoreCheckDirection()
    {
        // WaitForSeconds uses scaled time. At a timeScale of 2 the block lifts after half a real
        // second, and at a timeScale of 0 the wait never finishes, so the block stays on.
        yield return new WaitForSeconds(1);

        if (loadingBlockOff != null)
        {
            loadingBlockOff();
        }
    }

    #endregion

    #region define part

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        // Once both references are stored, IsInitialized returns true and the Buy and Restore
        // methods start working. Nothing else runs on success, and the loading block is not
        // touched here.
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Optional callbacks, set by other code, that show and hide a blocking overlay; every caller
    /// checks them for null. BuyProductID, RestorePurchases and RestoreCheck raise On. Off can also
    /// fire with no On before it, for example once for each restored item that
    /// handlePurchaseSuccess finishes.
    /// </summary>
    public System.Action loadingBlockOn;
    public System.Action loadingBlockOff;

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    /// 
    /// Note that this will not be called if Internet is unavailable; Unity IAP
    /// will attempt initialization until it becomes available.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Releases the loading block in case a buy or restore raised it. The store references stay
        // null, so later Buy calls fail at once until InitializePurchasing is called again.
        if (loadingBlockOff != null)
        {
            loadingBlockOff();
        }
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// True from InitiatePurchase in BuyProductID until the end of the next handlePurchaseSuccess,
    /// and cleared by RestorePurchases. OnPurchaseFailed leaves it alone, so after a failed or
    /// cancelled purchase it stays true until the next delivery is handled. It gates tracking
    /// events and the saved price total.
    /// </summary>
    private bool isBuy;

    /// <summary>
    /// Called by Unity IAP for each delivered purchase. Either way the store is told Complete at
    /// once, so it treats the transaction as finished even while the sendPostReceipt coroutine is
    /// still running and the grant has not happened yet.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (checkReceipt)
        {
            // The grant is deferred to the coroutine, which runs across later frames on this
            // MonoBehaviour and calls handlePurchaseSuccess itself unless the server replies
            // false.
            StartCoroutine(sendPostReceipt(args));
        }
        else
        {
            handlePurchaseSuccess(args);
        }

        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Only logs and hides the loading block. The product and failure reason are not used, and no
    /// flag is reset.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed");
        if (loadingBlockOff != null)
        {
            loadingBlockOff();
        }
    }

    /// <summary>
    /// Clears the static store references so that IsInitialized reports false if static state is
    /// kept past this point, for example between play sessions in the editor.
    /// </summary>
    private void OnApplicationQuit()
    {
        m_StoreController = null;
        m_StoreExtensionProvider = null;
    }
    #endregion

    /// <summary>
    /// Posts the purchase token to the receipt server and then decides whether to grant. A reply of
    /// exactly false means no grant and only hides the loading block. A reply of true, any other
    /// reply, or no finished reply within ten seconds all call handlePurchaseSuccess.
    /// </summary>
    private IEnumerator sendPostReceipt(PurchaseEventArgs args)
    {
        Debug.Log("Start receipt validation");
        // Fixed to android on every platform, and the payload always comes from
        // buildAndroidPayload, whatever store delivered the purchase.
        string os = "android";

        // Built synchronously on the coroutine's first step, before any request. Only its length
        // is logged, not the token.
        string payload = buildAndroidPayload(args);
        Debug.Log("receipt payload length : " + payload.Length);

        gameID = Config.GAME_ID.ToString();
        if (UUIDLoader.hasUUID())
        {
            uuid = UUIDLoader.tryGetUUID();
        }

        // Sent as a form post with four fields: os, gameId, uuid and payload, where payload is the
        // JSON text from buildAndroidPayload.
        WWWForm data = new WWWForm();
        data.AddField("os", os);
        data.AddField("gameId", gameID);
        data.AddField("uuid", uuid);
        data.AddField("payload", payload);

        // The logged URL is taken before the development-build swap just below, so in a
        // development build the log shows receiptUrl while the request goes to receiptDevUrl.
        var url = receiptUrl;
        Debug.Log("url : " + url + data.data.ToString());

        // Debug.isDebugBuild is true in the editor and in development builds, so those post to
        // receiptDevUrl; release builds post to receiptUrl.
        if (Debug.isDebugBuild)
        {
            url = receiptDevUrl;
        }

        WWW www = new WWW(url, data);
        // The timeout adds Time.deltaTime each frame. At 60 frames per second about 600 frames
        // pass before timer exceeds 10. deltaTime follows the time scale, so a timeScale of 0
        // stops the count while polling goes on.
        float timer = 0f;
        while (!www.isDone)
        {
            if (timer > 10f)
            {
                Debug.Log("Receipt request time expired");
                // On timeout the purchase is granted anyway. The request is disposed before the
                // coroutine exits, so no later reply is read.
                handlePurchaseSuccess(args);
                www.Dispose();
                yield break;
            }

            timer += Time.deltaTime;
            yield return null;
        }
        yield return www;

        // An exact, case-sensitive comparison on the whole body. Only false withholds the grant,
        // and the block is released here because handlePurchaseSuccess, which normally does that,
        // is not called.
        if (www.text.Equals("false"))
        {
            www.Dispose();
            if (loadingBlockOff != null)
            {
                loadingBlockOff();
            }
            yield break;
        }

        // Any other body, such as an error page or empty text, reaches the else branch and is
        // granted just like true; only the log line differs.
        if (www.text.Equals("true"))
        {
            Debug.Log("Receipt validation SUCCESS. It's valid receipt.");
            handlePurchaseSuccess(args);
        }
        else
        {
            Debug.Log("Receipt validation No Response.");
            handlePurchaseSuccess(args);
        }

        www.Dispose();
    }

    /// <summary>
    /// Public, so the inspector can override both addresses. sendPostReceipt picks between them by
    /// build type.
    /// </summary>
    public string receiptUrl = "https://api.receipts.example/v3/receipt/validation";
    public string receiptDevUrl = "https://dev.receipts.example/v3/receipt/validation";

    /// <summary>
    /// Filled from Config.GAME_ID and UUIDLoader before each purchase and each receipt post. uuid
    /// stays 0000 when no UUID has ever been loaded.
    /// </summary>
    private string gameID = string.Empty;
    private string uuid = "0000";

    /// <summary>
    /// Returns a JSON object with packageName, productId and token fields: the app identifier, the
    /// product id and the Google Play purchaseToken. The token is cut out of the Unity receipt with
    /// string operations. The receipt's Payload text holds the store's purchase JSON as an escaped
    /// string next to a signature, and the inner JSON is taken from between those two keys.
    /// </summary>
    private string buildAndroidPayload(PurchaseEventArgs args)
    {
        StringBuilder sb = new StringBuilder();
        // The JSON is assembled by hand with StringBuilder: each Append pair writes a key and
        // opens its quoted value, and the final Append closes the object.
        sb.Append("{\"");
        sb.Append("packageName");
        sb.Append("\":\"");
        sb.Append(Application.identifier);
        sb.Append("\",\"");
        sb.Append("productId");
        sb.Append("\":\"");
        sb.Append(args.purchasedProduct.definition.id);
        sb.Append("\",\"");
        sb.Append("token");
        sb.Append("\":\"");
        string jws = args.purchasedProduct.receipt;

        // The Unity receipt is itself JSON, and its Payload field is a string. Stripping every
        // backslash unescapes the quotes of the JSON nested inside it, so plain string searches
        // can find the keys.
        JSONObject jsonReceipt = JSONObject.Parse(jws);
        string payload = jsonReceipt.GetString("Payload");
        payload = payload.Replace(@"\", string.Empty);

        // Worked example for a Payload shaped like {"json":"{...}","signature":"..."}.
        // IndexOf("json") lands on the j, and adding 7 skips the seven characters json":" so the
        // text starts at the inner {. Subtracting 3 from the index of signature steps back over
        // ",", so Remove keeps the text up to the inner closing }.
        int cutSizeJson = 7;
        int cutSizeSignature = 3;
        payload = payload.Substring(payload.IndexOf("json") + cutSizeJson);
        // If signature is missing, IndexOf returns -1, and Remove is called with -4 and throws
        // ArgumentOutOfRangeException. If json is missing, the Substring starts at index 6.
        payload = payload.Remove(payload.IndexOf("signature") - cutSizeSignature);

        // The cut-out purchase JSON is parsed a second time, only to read purchaseToken, which is
        // written as the token value before the object is closed.
        JSONObject jsonPlayload = JSONObject.Parse(payload);
        string purchaseToken = jsonPlayload.GetString("purchaseToken");
        sb.Append(purchaseToken);
        sb.Append("\"}");
        return sb.ToString();
    }

    /// <summary>
    /// Removes backslash characters from the string in place through the ref parameter, comparing
    /// each character as a one-character string.
    /// </summary>
    private void JsEval(ref string json)
    {
        for (int i = 0; i < json.Length; ++i)
        {
            if ("\\" == json[i].ToString())
            {
                json = json.Remove(i, 1);
            }
        }
    }

    /// <summary>
    /// Grants one delivered product by comparing its id, ordinal and case-sensitive, against each
    /// inspector field in a fixed if-else chain. The first match wins, so if two fields held the
    /// same id, the earlier branch would always be taken. After the chain, isBuy is cleared, the
    /// loading block released and the helper UI refreshed once more, whether or not anything
    /// matched.
    /// </summary>
    void handlePurchaseSuccess(PurchaseEventArgs args)
    {
        // The number of LevelUp calls per upgrade purchase. upgrade2LevelUps is used for ghost,
        // smite and airbomb, and upgrade1LevelUps for every other upgrade. Both are 5, so each
        // upgrade purchase makes five separate LevelUp calls.
        int upgrade1LevelUps = 5;
        int upgrade2LevelUps = 5;
        if (String.Equals(args.purchasedProduct.definition.id, inapp_coinx2, StringComparison.Ordinal))
        {
            // Applied on every delivery, restores included. Only the tracking and price
            // bookkeeping below depend on isBuy.
            PlayerInfo.Instance.BuyCoin2Multi();

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppBuyCoinSuccess();
            }

            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            // Every branch follows this order: change PlayerInfo, refresh UI, play ui_inapp_buy,
            // log, then, only when isBuy is set, report to PercentTracker and AppsFlyerManager and
            // add the price to myData.inappPurchasePriceTotal.
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    // The price string and the category label are written into each branch rather
                    // than read from the store product, so they stay as written whatever the store
                    // charges. Coin x2 reports 2.99 under UnConsume.
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "UnConsume");
                }
                // A float running total stored with the player data. For example, a 2.99 coin
                // purchase after a 0.99 no-ads purchase leaves about 3.98, within float rounding.
                // SaveData then writes the new total.
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }

        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_no_ads, StringComparison.Ordinal))
        {

            // The flag is saved straight away, so it is stored before any of the UI, sound or
            // tracking calls below run.
            PlayerInfo.Instance.myData.isRemoveAds = true;
            PlayerInfo.Instance.SaveData();

            if (UIManager.Instance)
            {
                UIManager.Instance.NoADSActive();
            }
            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "UnConsume");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_guided_single, StringComparison.Ordinal))
        {
            // BuyTurret unlocks the turret in PlayerInfo. TurretBuyUpgradeCheck and then
            // InAppHelperRefresh update the shop, each behind its own UIManager check.
            PlayerInfo.Instance.BuyTurret(ETURRET.GUIDED_SINGLE);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    // Unlock prices in this chain: 0.99 for the nine turrets from guided single
                    // through gravity, 1.99 for ghost, smite and airbomb, and 2.99 from mine
                    // onward. The upgrade branches use the same three tiers.
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_guided_multi, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.GUIDED_MULTIPLE);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_slow, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.ICEROAD);
            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_drill, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.DRILL);
            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_flytrap, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.FLYTRAP);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_airexplosion, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.AIREXPLOSION);
            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }

        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_airdot, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.AIRDOT);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_crowdcontrol, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.CROWDCONTROL);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_gravity, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.GRAVITY);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_ghost, StringComparison.Ordinal))
        {
            // The ghost product unlocks ETURRET.PASS. The id and the enum name differ here and in
            // the matching upgrade branch.
            PlayerInfo.Instance.BuyTurret(ETURRET.PASS);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    // From ghost on, through airbomb, the unlocks report 1.99.
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "1.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 1.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_smite, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.SMITE);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "1.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 1.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_airbomb, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.AIRBOMB);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "1.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 1.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_mine, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.MINE);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    // Mine and every unlock after it report 2.99.
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }

        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_flamethrower, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.FLAMETHROWER);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_podlaser, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.ROTATELASER);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }

        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_pendulum, StringComparison.Ordinal))
        {
            // The pendulum product unlocks ETURRET.BOOMERANG, one of the three unlocks registered
            // as Consumable.
            PlayerInfo.Instance.BuyTurret(ETURRET.BOOMERANG);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_buff, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.BUFF);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_get_firework, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.BuyTurret(ETURRET.FIREWORK);

            if (UIManager.Instance)
            {
                UIManager.Instance.TurretBuyUpgradeCheck();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretBuy");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_guided_single, StringComparison.Ordinal))
        {

            // Calls LevelUp once per level instead of changing the level field directly, so
            // LevelUp's own per-level work runs five times. Upgrade branches skip
            // TurretBuyUpgradeCheck and only refresh the helper UI.
            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.GUIDED_SINGLE);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    // Upgrades report under TurretUpgrade, using the same price tiers as the
                    // unlocks.
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_guided_multi, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.GUIDED_MULTIPLE);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_slow, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.ICEROAD);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_drill, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.DRILL);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_flytrap, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.FLYTRAP);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_airexplosion, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.AIREXPLOSION);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_airdot, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.AIRDOT);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_crowdcontrol, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.CROWDCONTROL);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_gravity, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.GRAVITY);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "0.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 0.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_ghost, StringComparison.Ordinal))
        {
            // Ghost, smite and airbomb loop upgrade2LevelUps times; at 5 the result is the same as
            // the other upgrades.
            for (int i = 0; i < upgrade2LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.PASS);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "1.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 1.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_smite, StringComparison.Ordinal))
        {
            for (int i = 0; i < upgrade2LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.SMITE);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "1.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 1.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_airbomb, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade2LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.AIRBOMB);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "1.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 1.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_mine, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.MINE);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_flamethrower, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.FLAMETHROWER);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }


        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_podlaser, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.ROTATELASER);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }

        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_pendulum, StringComparison.Ordinal))
        {
            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.BOOMERANG);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_buff, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.BUFF);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_upgrade_firework, StringComparison.Ordinal))
        {

            for (int i = 0; i < upgrade1LevelUps; i++)
            {
                PlayerInfo.Instance.LevelUp(ETURRET.FIREWORK);
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "2.99", "TurretUpgrade");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 2.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_package_level2, StringComparison.Ordinal))
        {
            // Each turret in a pack follows one rule. If it is already owned, its level rises by
            // 5; if not, it only becomes owned and its stored level stays as it is. For example,
            // guideMultiple owned at level 3 becomes level 8, while an unowned one becomes owned
            // and keeps its stored level. This pack covers nine turrets, guideMultiple through
            // gravity, and edits myData directly without BuyTurret or LevelUp.
            if (PlayerInfo.Instance.myData.guideMultiple_IsHave)
            {
                PlayerInfo.Instance.myData.guideMultiple_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.guideMultiple_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.guideSingle_IsHave)
            {
                PlayerInfo.Instance.myData.guideSingle_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.guideSingle_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.iceSlow_IsHave)
            {
                PlayerInfo.Instance.myData.iceSlow_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.iceSlow_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.drill_IsHave)
            {
                PlayerInfo.Instance.myData.drill_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.drill_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.flyTrap_IsHave)
            {
                PlayerInfo.Instance.myData.flyTrap_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.flyTrap_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.airExplo_IsHave)
            {
                PlayerInfo.Instance.myData.airExplo_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.airExplo_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.airDot_IsHave)
            {
                PlayerInfo.Instance.myData.airDot_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.airDot_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.crowdControl_IsHave)
            {
                PlayerInfo.Instance.myData.crowdControl_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.crowdControl_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.gravity_IsHave)
            {
                PlayerInfo.Instance.myData.gravity_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.gravity_IsHave = true;
            }

            // One save after all nine changes. The price total is saved again further down, but
            // only when isBuy is set.
            PlayerInfo.Instance.SaveData();
            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    // This pack reports 6.99 under the Package label.
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "6.99", "Package");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 6.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_package_level3, StringComparison.Ordinal))
        {

            // Covers pass, smite and airbomb under the same owned-or-not rule, and reports 4.99.
            if (PlayerInfo.Instance.myData.pass_IsHave)
            {
                PlayerInfo.Instance.myData.pass_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.pass_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.smite_IsHave)
            {
                PlayerInfo.Instance.myData.smite_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.smite_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.airbomb_IsHave)
            {
                PlayerInfo.Instance.myData.airbomb_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.airbomb_IsHave = true;
            }

            PlayerInfo.Instance.SaveData();

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "4.99", "Package");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 4.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_package_level2_5, StringComparison.Ordinal))
        {
            // Covers mine, flame and rotateLaser, and reports 6.99.
            if (PlayerInfo.Instance.myData.mine_IsHave)
            {
                PlayerInfo.Instance.myData.mine_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.mine_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.flame_IsHave)
            {
                PlayerInfo.Instance.myData.flame_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.flame_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.rotateLaser_IsHave)
            {
                PlayerInfo.Instance.myData.rotateLaser_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.rotateLaser_IsHave = true;
            }

            PlayerInfo.Instance.SaveData();
            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }

                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "6.99", "Package");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 6.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_package_red_hottime, StringComparison.Ordinal))
        {
            // Grants the same three turrets as the level2_5 pack, but reports 4.99 and also calls
            // BuyRedPackHotTime and closes the hot-time popup.
            if (PlayerInfo.Instance.myData.mine_IsHave)
            {
                PlayerInfo.Instance.myData.mine_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.mine_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.flame_IsHave)
            {
                PlayerInfo.Instance.myData.flame_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.flame_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.rotateLaser_IsHave)
            {
                PlayerInfo.Instance.myData.rotateLaser_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.rotateLaser_IsHave = true;
            }

            // Called by both the hot-time and the beta pack, before SaveData, so its change is
            // written in the same save as the turret changes.
            PlayerInfo.Instance.BuyRedPackHotTime();

            PlayerInfo.Instance.SaveData();

            if (UIManager.Instance)
            {
                // Closes the hot-time popup before the helper refresh; the beta pack below does
                // the same.
                UIManager.Instance.CloseHotTimeInappPopup();
            }

            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }



            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "4.99", "Package");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 4.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_package_red_beta, StringComparison.Ordinal))
        {
            // Covers pendulum, buff and firework under the owned-or-not rule, reports 6.99, and
            // also calls BuyRedPackHotTime.
            if (PlayerInfo.Instance.myData.pendulum_IsHave)
            {
                PlayerInfo.Instance.myData.pendulum_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.pendulum_IsHave = true;
            }
            if (PlayerInfo.Instance.myData.buff_IsHave)
            {
                PlayerInfo.Instance.myData.buff_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.buff_IsHave = true;
            }

            if (PlayerInfo.Instance.myData.firework_IsHave)
            {
                PlayerInfo.Instance.myData.firework_Level += 5;
            }
            else
            {
                PlayerInfo.Instance.myData.firework_IsHave = true;
            }

            PlayerInfo.Instance.BuyRedPackHotTime();
            PlayerInfo.Instance.SaveData();

            if (UIManager.Instance)
            {
                UIManager.Instance.CloseHotTimeInappPopup();
            }


            if (UIManager.Instance)
            {
                UIManager.Instance.InAppHelperRefresh();
            }


            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                if (AppsFlyerManager.Instance)
                {
                    AppsFlyerManager.Instance.ValidateReceipt(PublicKey, args, "6.99", "Package");
                }
                PlayerInfo.Instance.myData.inappPurchasePriceTotal += 6.99f;
                PlayerInfo.Instance.SaveData();
            }
        }
        else
        {
            // An id that matches no field lands here. Nothing is granted, but the cleanup below
            // still runs, and ProcessPurchase has already reported the transaction as Complete.
            Debug.Log("PURCHASE FAILED");
        }
        // Clearing here ends the window that BuyProductID opened, so the next delivery counts for
        // tracking only if another BuyProductID runs first.
        isBuy = false;

        if (loadingBlockOff != null)
        {
            // Releases the block raised by BuyProductID or RestorePurchases. For restores this
            // runs once per restored item.
            loadingBlockOff();
        }


        if (UIManager.Instance)
        {
            // A second refresh after the branch, so the helper UI is updated even when no branch
            // matched.
            UIManager.Instance.InAppHelperRefresh();
        }
    }
}
