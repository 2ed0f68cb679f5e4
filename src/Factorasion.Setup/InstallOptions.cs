namespace Factorasion.Setup
{
    internal enum SetupMode { Install, Uninstall, Download }

    internal sealed class InstallOptions
    {
        public string Directory { get; set; } = Product.DefaultDirectory;
        public bool DesktopShortcut { get; set; } = true;
        public bool StartShortcut { get; set; } = true;
    }
}
