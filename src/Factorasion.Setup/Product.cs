using System;
using System.IO;
using Microsoft.Win32;
using static System.Environment;

namespace Factorasion.Setup
{
    internal static class Product
    {
        public const string Name = "Factorasion";
        public const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + Name;

        public static string DefaultDirectory => Path.Combine(GetFolderPath(SpecialFolder.LocalApplicationData), "Programs", Name);
        public static string DesktopShortcut => Path.Combine(GetFolderPath(SpecialFolder.DesktopDirectory), Name + ".url");
        public static string StartShortcut => Path.Combine(GetFolderPath(SpecialFolder.Programs), Name + ".url");
        public static string UninstallShortcut => Path.Combine(GetFolderPath(SpecialFolder.Programs), "Uninstall " + Name + ".url");
        public static string SavesDirectory => Path.Combine(GetFolderPath(SpecialFolder.ApplicationData), Name);

        public static string Payload { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Name + ".zip");

        public static bool HasPayload => File.Exists(Payload);

        public static string InstalledDirectory()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(UninstallKey))
            {
                var directory = key?.GetValue("InstallLocation") as string;
                return Directory.Exists(directory) ? directory : null;
            }
        }
    }
}
