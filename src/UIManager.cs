/*
 * Keeps the shop's buttons and overlays in line with the player data. Start hands IapManager two
 * callbacks that show and hide the loading block. The other methods hide single buttons after a
 * purchase, or set every button again from PlayerInfo.myData. The turret buy and upgrade buttons
 * are two parallel arrays indexed by the ETURRET value's number.
 */
using System;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance { get; private set; }

    // Set in the scene.
    public GameObject loadingBlock;
    public GameObject coinx2Button;
    public GameObject noAdsButton;
    public GameObject hotTimeInappPopup;
    public GameObject[] turretBuyButtons;      // indexed by ETURRET
    public GameObject[] turretUpgradeButtons;  // indexed by ETURRET

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // This runs in Start, not Awake, so every component has woken before IapManager.Instance
        // is read. The lambdas read loadingBlock only when they are called.
        IapManager.Instance.loadingBlockOn = () => loadingBlock.SetActive(true);
        IapManager.Instance.loadingBlockOff = () => loadingBlock.SetActive(false);
    }

    public void InAppBuyCoinSuccess()
    {
        coinx2Button.SetActive(false);
    }

    public void NoADSActive()
    {
        noAdsButton.SetActive(false);
    }

    public void CloseHotTimeInappPopup()
    {
        hotTimeInappPopup.SetActive(false);
    }

    // A turret's buy button while it isn't owned, its upgrade button once it is.
    public void TurretBuyUpgradeCheck()
    {
        foreach (ETURRET turret in Enum.GetValues(typeof(ETURRET)))
        {
            bool isHave = PlayerInfo.Instance.IsHave(turret);
            // Exactly one of each turret's two buttons is active.
            turretBuyButtons[(int)turret].SetActive(!isHave);
            turretUpgradeButtons[(int)turret].SetActive(isHave);
        }
    }

    public void InAppHelperRefresh()
    {
        coinx2Button.SetActive(!PlayerInfo.Instance.myData.isCoin2Multi);
        noAdsButton.SetActive(!PlayerInfo.Instance.myData.isRemoveAds);
        TurretBuyUpgradeCheck();
    }
}
