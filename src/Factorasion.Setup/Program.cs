using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace Factorasion.Setup
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Saves the setup's screens, installing and removing, in each language and theme, then exits.
            var previews = Value(args, "--render-previews");
            if (previews != null)
            {
                var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                // Four language and theme pairs, each saving an install and an uninstall set, give
                // eight outputs.
                foreach (var (english, dark) in new[] { (false, false), (false, true), (true, false), (true, true) })
                {
                    Text.English = english;
                    // The previous pass's theme resources are cleared so none carry into the next
                    // one.
                    app.Resources.Clear();
                    app.Resources.MergedDictionaries.Clear();
                    Theme.Load(app, dark);
                    var suffix = (english ? "en" : "fa") + (dark ? "-dark" : "-light");
                    new SetupWindow(SetupMode.Install, new InstallOptions()).SavePreviews(previews, "install-" + suffix);
                    new SetupWindow(SetupMode.Uninstall, new InstallOptions { Directory = Product.DefaultDirectory }).SavePreviews(previews, "uninstall-" + suffix);
                }
                return 0;
            }

            if (Flag(args, "--english", "/LANG=english"))
                Text.English = true;
            // --persian is checked after --english, so it wins when both are given.
            if (Flag(args, "--persian", "/LANG=farsi"))
                Text.English = false;

            var silent = Flag(args, "--silent", "/S", "/SILENT", "/VERYSILENT");
            // A build with no payload that is not the web setup can only uninstall.
            var removing = Flag(args, "--uninstall", "/UNINSTALL") || (!Product.HasPayload && !Online.IsWebSetup);
            if (removing)
            {
                // An explicit --target wins, then the folder this exe runs from, then the recorded
                // install.
                var target = Value(args, "--target") ?? InstalledHere() ?? Product.InstalledDirectory();
                if (target == null)
                    return silent ? 2 : Fail(Text.Get("notInstalled"));
                // The copy running inside the folder is staged out first so it can remove everything, itself
                // included. Started from outside (Programs and Features) the wizard is that same copy.
                if (!Flag(args, "--detached") && IsInside(target))
                    return Detach(args, target);
                // Only the detached temp copy deletes itself; a copy started from outside the
                // install folder has nothing to clean up.
                var self = Flag(args, "--detached") ? Process.GetCurrentProcess().MainModule?.FileName : null;
                try
                {
                    return silent
                        ? Run(() => Engine.Uninstall(target, Flag(args, "--remove-data"), (f, s) => { }))
                        : Show(() => new SetupWindow(SetupMode.Uninstall, new InstallOptions { Directory = target }));
                }
                finally
                {
                    // This runs in finally, so the delete is scheduled even when the uninstall
                    // throws.
                    if (self != null)
                        ScheduleDelete(self, target);
                }
            }
            if (!Product.HasPayload && Online.IsWebSetup)
                return Show(() => new SetupWindow(SetupMode.Download, new InstallOptions()));
            // An updater started by the installer waits for the previous copy to let go of the files first.
            var wait = Value(args, "--wait-pid");
            // Waits up to 90,000 ms (90 s). GetProcessById throws when that process has already
            // exited, which counts as done.
            if (wait != null && int.TryParse(wait, out var pid))
                try { Process.GetProcessById(pid).WaitForExit(90000); }
                catch (ArgumentException) { }
                catch (InvalidOperationException) { }

            var options = new InstallOptions();
            if (Flag(args, "--update"))
            {
                // Keep the shortcuts the user already has rather than silently putting one back.
                options.DesktopShortcut = File.Exists(Product.DesktopShortcut);
                options.StartShortcut = File.Exists(Product.StartShortcut);
            }
            var dir = Value(args, "--dir") ?? Value(args, "/DIR");
            if (dir != null)
                options.Directory = dir;
            // --no-desktop applies after --update, so it overrides a desktop shortcut the user
            // already has.
            if (Flag(args, "--no-desktop"))
                options.DesktopShortcut = false;

            return silent
                ? Run(() =>
                      {
                          Engine.Install(options, (f, s) => { });
                          if (Flag(args, "--launch"))
                              Engine.Launch(Engine.NormalizeDirectory(options.Directory));
                      })
                : Show(() => new SetupWindow(SetupMode.Install, options));
        }

        private static int Show(Func<SetupWindow> create)
        {
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            Theme.Load(app, null);
            var window = create();
            app.MainWindow = window;
            return app.Run(window);
        }

        private static int Run(Action action)
        {
            try
            {
                action();
                return 0;
            }
            catch (Exception ex)
            {
                try { File.AppendAllText(Path.Combine(Path.GetTempPath(), "FactorasionSetup.log"), DateTime.Now.ToString("s") + "  " + ex + Environment.NewLine); }
                catch (IOException) { }
                return 1;
            }
        }

        private static int Fail(string message)
        {
            MessageBox.Show(message, Text.Get("setupTitle"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK,
                Text.English ? MessageBoxOptions.None : MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
            return 1;
        }

        /// <summary>
        /// The folder the uninstaller is running from, when that folder is a game install. The Start-menu
        /// shortcut names the uninstaller by its full path, so the game is there even after the user moved
        /// it; a copy of the uninstaller adopts that as the default rather than the fixed per-user spot.
        /// </summary>
        private static string InstalledHere()
        {
            var own = Process.GetCurrentProcess().MainModule?.FileName;
            var dir = own == null ? null : Path.GetDirectoryName(own);
            return dir != null && File.Exists(Path.Combine(dir, "Factorasion.exe")) ? dir : null;
        }

        /// <summary>
        /// The trailing backslash stops a sibling folder such as C:\Game2 from matching C:\Game.
        /// With no module path, the result is never inside.
        /// </summary>
        private static bool IsInside(string directory) =>
            (Process.GetCurrentProcess().MainModule?.FileName ?? "").StartsWith(directory.TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Copies the uninstaller out of the install folder and runs the copy, so the folder can be removed
        /// without its own process holding the files open. The arguments carried over are the caller's own,
        /// minus the target, which moves to a named flag the copy can act on from anywhere.
        /// </summary>
        private static int Detach(string[] args, string target)
        {
            var self = Process.GetCurrentProcess().MainModule.FileName;
            // The GUID keeps two uninstall copies from clashing. Copying with overwrite allowed
            // tolerates a leftover file.
            var copy = Path.Combine(Path.GetTempPath(), "FactorasionUninstall-" + Guid.NewGuid().ToString("N") + ".exe");
            File.Copy(self, copy, true);

            // Arguments containing spaces are quoted again, because ProcessStartInfo takes a
            // single command-line string.
            var forwarded = args.Where(a => !a.StartsWith("--target", StringComparison.OrdinalIgnoreCase))
                                .Select(a => a.Contains(' ') ? "\"" + a + "\"" : a);
            var call = string.Join(" ", forwarded.Concat(new[] { "--uninstall", "--detached", "--target", "\"" + target + "\"" }));

            // The temp folder is the working directory so the new process does not keep the
            // install folder busy as its current directory.
            var process = Process.Start(new ProcessStartInfo(copy, call) { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() });
            // Only silent runs wait, so the copy's exit code becomes this process's exit code.
            // Otherwise the copy shows the wizard and this process returns 0 at once.
            if (args.Any(a => string.Equals(a, "--silent", StringComparison.OrdinalIgnoreCase) ||
                              string.Equals(a, "/S", StringComparison.OrdinalIgnoreCase)))
            {
                process?.WaitForExit();
                return process?.ExitCode ?? 1;
            }
            return 0;
        }

        /// <summary>
        /// Deletes the detached uninstaller once it has let go, and the folder if the uninstall finished and
        /// left it empty. Runs hidden, so no console window appears.
        /// </summary>
        private static void ScheduleDelete(string file, string directory)
        {
            var uninstaller = Path.Combine(directory, "uninstall.exe");
            // The uninstaller and the folder are removed only once Factorasion.exe is gone, so an
            // uninstall that failed or was cancelled leaves them in place.
            var tidy = File.Exists(Path.Combine(directory, "Factorasion.exe"))
                ? "" : " & del /f /q \"" + uninstaller + "\" & rmdir \"" + directory + "\"";
            try
            {
                Process.Start(new ProcessStartInfo("cmd.exe", "/c ping 127.0.0.1 -n 4 > nul & del /f /q \"" + file + "\"" + tidy)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                });
            }
            catch (System.ComponentModel.Win32Exception) { }
        }

        private static bool Flag(string[] args, params string[] names) =>
            args.Any(a => names.Any(n => string.Equals(a, n, StringComparison.OrdinalIgnoreCase)));

        /// <summary>
        /// Accepts both "name value" and "name=value". Quotes are trimmed only in the second form.
        /// A name given last, with no value after it, yields null.
        /// </summary>
        private static string Value(string[] args, string name)
        {
            for (var i = 0; i < args.Length; i++)
            {
                if (string.Equals(args[i], name, StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                    return args[i + 1];
                if (args[i].StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                    return args[i].Substring(name.Length + 1).Trim('"');
            }
            return null;
        }
    }
}
