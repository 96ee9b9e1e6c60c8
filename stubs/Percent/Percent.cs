// Stand-in for the game maker's SDK (Percent, Percent.Event): analytics that log, the game's id, and the user id stored at sign-up.
using System.IO;
using UnityEngine;

namespace Percent
{
    public static class Config
    {
        public const int GAME_ID = 1;
    }

    // The user id that sign-up stored on the device: here the file "uuid" in the working folder. No file, no UUID.
    public static class UUIDLoader
    {
        private const string UUIDFile = "uuid";

        public static bool hasUUID()
        {
            return File.Exists(UUIDFile);
        }

        public static string tryGetUUID()
        {
            return hasUUID() ? File.ReadAllText(UUIDFile).Trim() : null;
        }
    }
}

namespace Percent.Event
{
    public class PercentTracker : MonoBehaviour
    {
        public void triggerInAppPurchase(string productId)
        {
            Debug.Log("PercentTracker in-app purchase: " + productId);
        }
    }
}
