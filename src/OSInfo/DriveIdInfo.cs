/*
 * Describes one drive as one string made of its name, file-system format, volume label and total
 * size, joined by "|".
 */
using System;
using System.IO;

namespace OSInfo
{
    public class DriveData
    {
        public string Raw { get; set; }
    }

    public static class DriveIdInfo
    {
        public static DriveData GetDetailsFromDrive(string drive)
        {
            // On Windows a drive passed as "C:" becomes "C:\".
            var info = new DriveInfo(drive + Path.DirectorySeparatorChar);
            return new DriveData
            {
                Raw = String.Join("|", info.Name, info.DriveFormat, info.VolumeLabel, info.TotalSize)
            };
        }
    }
}
