/*
 * Identifies the machine by a SHA-256 hash of its name, processor count, 64-bit flag and platform,
 * joined by "|".
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace OSInfo
{
    public static class Fingerprint
    {
        public static string Value()
        {
            return GetHash(String.Join("|", Environment.MachineName, Environment.ProcessorCount,
                Environment.Is64BitOperatingSystem, Environment.OSVersion.Platform));
        }

        public static string GetHash(string s)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(s));
                // Gives 64 uppercase hex characters: ToString writes pairs like "0A-1B", and
                // removing the dashes leaves "0A1B".
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
