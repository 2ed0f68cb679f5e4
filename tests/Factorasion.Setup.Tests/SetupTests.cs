using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Xunit;

namespace Factorasion.Setup.Tests
{
    public class SetupTests
    {
        private static readonly Action<double, string> Quiet = (f, s) => { };

        public SetupTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Product.DesktopShortcut));
            Directory.CreateDirectory(Product.SavesDirectory);
        }

        [Fact]
        public void InstallsUpdatesAndUninstallsKeepingSavesUnlessAsked()
        {
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + " my games");
            Engine.Install(new InstallOptions { Directory = $" \"{directory}\" " }, Quiet);
            Assert.True(File.Exists(Path.Combine(directory, "data", "level.txt")) && File.Exists(Path.Combine(directory, "uninstall.exe")));
            Assert.Equal(directory, Product.InstalledDirectory());
            Assert.True(File.Exists(Product.DesktopShortcut) && File.Exists(Product.StartShortcut));

            Engine.Install(new InstallOptions { Directory = directory, DesktopShortcut = false }, Quiet);
            Assert.False(File.Exists(Product.DesktopShortcut));
            Assert.True(File.Exists(Product.StartShortcut));

            Engine.Uninstall(directory, false, Quiet);
            Assert.False(Directory.Exists(directory) || File.Exists(Product.StartShortcut));
            Assert.Null(Registry.CurrentUser.OpenSubKey(Product.UninstallKey));
            Assert.True(Directory.Exists(Product.SavesDirectory));

            var mine = Path.Combine(directory, "mine.txt");
            Directory.CreateDirectory(directory);
            File.WriteAllText(mine, "");
            Engine.Install(new InstallOptions { Directory = directory }, Quiet);
            Engine.Uninstall(directory, true, Quiet);
            Assert.True(File.Exists(mine));
            Assert.False(Directory.Exists(Product.SavesDirectory));
        }

        [Fact]
        public async Task DownloadMakesThePayload()
        {
            var source = Product.Payload;
            Online.Url = new Uri(source).AbsoluteUri;
            await Online.Download(Quiet);
            Assert.NotEqual(source, Product.Payload);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Product.Payload));
        }
    }
}
