/*
 * Reports whether the installed .NET Framework 4.x meets a requested version by reading its
 * Release value from the registry and comparing it with a minimum kept per version.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace Tumbleweed.Helpers
{
    public static class DotNetVersion
    {
        private static readonly Dictionary<int, int> minimumReleaseByVersion = new Dictionary<int, int>()
        {
            {450,378389},
            {451,378675},
            {452,379893},
            {460,393295},
            {461,394254},
            {462,394802},
            {470,460798},
            {471,461308},
            {472,461808},
            {480,528040}
        };
        public static bool IsCompatibleVersion(int major, int middle, int minor)
        {
            bool ret = false;

            using RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full");

            if (key != null && 
                int.TryParse(key.GetValue("Release").ToString(), out int release) &&
                minimumReleaseByVersion.TryGetValue(major * 100 + middle * 10 + minor, out int minimumRelease))
            {
                ret = release >= minimumRelease;
            }

            return ret;
        }
    }
}
