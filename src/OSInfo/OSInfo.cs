/*
 * Names the running OS: NT version 5.1 is reported as "Windows XP", and any other version gives
 * the runtime's VersionString unchanged.
 */
using System;

namespace OSInfo
{
    public static class OSInfo
    {
        public static string GetOperatingSystemName()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor == 1)
            {
                return "Windows XP";
            }
            return os.VersionString;
        }
    }
}
