/*
 * Keeps the player's state in one PlayerData object, saved as JSON under one ObscuredPrefs key.
 * Awake loads that data when the key exists. BuyCoin2Multi, BuyRedPackHotTime, BuyTurret and
 * LevelUp each change one field and then save the whole object at once. Turret state is reached by
 * reflection: an ETURRET value's number picks a name in turretFieldNames, and the suffix _IsHave
 * or _Level picks the PlayerData field. Other classes read myData directly.
 */
using System;
using System.Reflection;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerData
{
    public float inappPurchasePriceTotal;
    public bool isRemoveAds;
    public bool isCoin2Multi;
    public bool isBuyRedPackHotTime;

    /// <summary>
    /// TurretField finds these pairs by exact name. If a field is renamed, GetField gives null and
    /// the turret methods throw.
    /// </summary>
    public bool guideSingle_IsHave;
    public int guideSingle_Level;
    public bool guideMultiple_IsHave;
    public int guideMultiple_Level;
    public bool iceSlow_IsHave;
    public int iceSlow_Level;
    public bool drill_IsHave;
    public int drill_Level;
    public bool flyTrap_IsHave;
    public int flyTrap_Level;
    public bool airExplo_IsHave;
    public int airExplo_Level;
    public bool airDot_IsHave;
    public int airDot_Level;
    public bool crowdControl_IsHave;
    public int crowdControl_Level;
    public bool gravity_IsHave;
    public int gravity_Level;
    public bool pass_IsHave;
    public int pass_Level;
    public bool smite_IsHave;
    public int smite_Level;
    public bool airbomb_IsHave;
    public int airbomb_Level;
    public bool mine_IsHave;
    public int mine_Level;
    public bool flame_IsHave;
    public int flame_Level;
    public bool rotateLaser_IsHave;
    public int rotateLaser_Level;
    public bool pendulum_IsHave;
    public int pendulum_Level;
    public bool buff_IsHave;
    public int buff_Level;
    public bool firework_IsHave;
    public int firework_Level;
}

public class PlayerInfo : MonoBehaviour
{
    private const string SaveKey = "PlayerData";

    // The PlayerData fields of each turret (name_IsHave, name_Level), in ETURRET order.
    private static readonly string[] turretFieldNames =
    {
        "guideSingle", "guideMultiple", "iceSlow", "drill", "flyTrap", "airExplo", "airDot", "crowdControl", "gravity",
        "pass", "smite", "airbomb", "mine", "flame", "rotateLaser", "pendulum", "buff", "firework",
    };

    public static PlayerInfo Instance { get; private set; }

    /// <summary>
    /// With no save, every flag starts false and every level 0.
    /// </summary>
    public PlayerData myData = new PlayerData();

    void Awake()
    {
        Instance = this;
        // This runs in Awake, so the saved data is in place before any Start reads it.
        if (ObscuredPrefs.HasKey(SaveKey))
        {
            myData = JsonUtility.FromJson<PlayerData>(ObscuredPrefs.GetString(SaveKey));
        }
    }

    public void SaveData()
    {
        // The whole object is written each time, not just the field that changed.
        ObscuredPrefs.SetString(SaveKey, JsonUtility.ToJson(myData));
    }

    public void BuyCoin2Multi()
    {
        myData.isCoin2Multi = true;
        SaveData();
    }

    public void BuyRedPackHotTime()
    {
        myData.isBuyRedPackHotTime = true;
        SaveData();
    }

    public bool IsHave(ETURRET turret)
    {
        // The unboxing cast needs the field to be a bool, and a turret number past the end of
        // turretFieldNames throws IndexOutOfRangeException.
        return (bool)TurretField(turret, "_IsHave").GetValue(myData);
    }

    public void BuyTurret(ETURRET turret)
    {
        TurretField(turret, "_IsHave").SetValue(myData, true);
        SaveData();
    }

    public void LevelUp(ETURRET turret)
    {
        FieldInfo level = TurretField(turret, "_Level");
        // There is no upper bound: a level of 2 becomes 3, and so on.
        level.SetValue(myData, (int)level.GetValue(myData) + 1);
        SaveData();
    }

    private static FieldInfo TurretField(ETURRET turret, string suffix)
    {
        // A value numbered 12 gives turretFieldNames[12], "mine", and the suffix "_Level" makes
        // "mine_Level".
        return typeof(PlayerData).GetField(turretFieldNames[(int)turret] + suffix);
    }
}
