using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;

namespace Factorasion.Setup
{
    internal static class Engine
    {
        /// <summary>The folder as typed, as a full path; an empty one throws ArgumentException.</summary>
        public static string NormalizeDirectory(string directory) =>
            Path.GetFullPath(Environment.ExpandEnvironmentVariables(directory.Trim(' ', '"'))).TrimEnd('\\', '/');

        public static void Install(InstallOptions options, Action<double, string> progress)
        {
            var directory = NormalizeDirectory(options.Directory);
            using (var zip = ZipFile.OpenRead(Product.Payload))
            {
                var entries = zip.Entries;
                for (var i = 0; i < entries.Count; i++)
                {
                    progress((double)i / entries.Count, entries[i].FullName);
                    var path = Path.Combine(directory, entries[i].FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (entries[i].Name != "")
                        entries[i].ExtractToFile(path, true);
                }
                File.WriteAllLines(Path.Combine(directory, "uninstall.txt"), entries.Where(e => e.Name != "").Select(e => e.FullName).Append("uninstall.exe").Append("uninstall.txt"));
            }
            var game = Path.Combine(directory, "Factorasion.exe");
            var uninstaller = Path.Combine(directory, "uninstall.exe");
            File.Copy(typeof(Product).Assembly.Location, uninstaller, true);
            Shortcut(Product.DesktopShortcut, options.DesktopShortcut, game);
            Shortcut(Product.StartShortcut, options.StartShortcut, game);
            Shortcut(Product.UninstallShortcut, options.StartShortcut, uninstaller);
            using (var key = Registry.CurrentUser.CreateSubKey(Product.UninstallKey))
            {
                key.SetValue("DisplayName", Product.Name);
                key.SetValue("DisplayIcon", game);
                key.SetValue("InstallLocation", directory);
                key.SetValue("UninstallString", "\"" + uninstaller + "\"");
            }
        }

        public static void Uninstall(string directory, bool removeData, Action<double, string> progress)
        {
            foreach (var shortcut in new[] { Product.DesktopShortcut, Product.StartShortcut, Product.UninstallShortcut })
                File.Delete(shortcut);
            Registry.CurrentUser.DeleteSubKeyTree(Product.UninstallKey, false);
            var files = File.ReadAllLines(Path.Combine(directory, "uninstall.txt")).Select(name => Path.Combine(directory, name)).ToArray();
            for (var i = 0; i < files.Length; i++)
            {
                progress((double)i / files.Length, files[i]);
                File.Delete(files[i]);
            }
            foreach (var file in files)
                for (var sub = Path.GetDirectoryName(file); sub.Length >= directory.TrimEnd('\\', '/').Length && Directory.Exists(sub) && !Directory.EnumerateFileSystemEntries(sub).Any(); sub = Path.GetDirectoryName(sub))
                    Directory.Delete(sub);
            if (removeData && Directory.Exists(Product.SavesDirectory))
                Directory.Delete(Product.SavesDirectory, true);
        }

        public static void Launch(string directory) =>
            Process.Start(new ProcessStartInfo(Path.Combine(directory, "Factorasion.exe")) { WorkingDirectory = directory });

        private static void Shortcut(string path, bool wanted, string target)
        {
            if (wanted)
                File.WriteAllText(path, $"[InternetShortcut]\r\nURL={new Uri(target).AbsoluteUri}\r\nIconFile={target}\r\n");
            else
                File.Delete(path);
        }
    }
}
