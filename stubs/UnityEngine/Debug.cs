// Stand-in for the Unity engine's Debug, Application, RuntimePlatform and HeaderAttribute: a plain stand-in, not Unity.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Debug
    {
        // False, as in a release build, unless set.
        public static bool isDebugBuild { get; set; }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        LinuxPlayer
    }

    public static class Application
    {
        // This machine's platform unless set.
        public static RuntimePlatform platform { get; set; } = ThisMachine();

        public static string identifier { get; set; } = "com.example.towerdefense";

        private static RuntimePlatform ThisMachine()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return RuntimePlatform.OSXPlayer;
            }
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return RuntimePlatform.WindowsPlayer;
            }
            return RuntimePlatform.LinuxPlayer;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }
}
