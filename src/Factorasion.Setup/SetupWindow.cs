using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Factorasion.Setup
{
    internal sealed class SetupWindow : Window
    {
        private readonly SetupMode mode;
        private readonly InstallOptions options;
        private readonly StackPanel panel = new StackPanel();
        private readonly ProgressBar bar = new ProgressBar { Height = 16, Maximum = 1 };
        private readonly TextBlock file = new TextBlock();
        private readonly Border root = new Border { Padding = new Thickness(24) };

        public SetupWindow(SetupMode mode, InstallOptions options)
        {
            this.mode = mode;
            this.options = options;
            Title = Text.Get("setupTitle");
            Width = 520;
            Height = 320;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            FlowDirection = Text.English ? FlowDirection.LeftToRight : FlowDirection.RightToLeft;
            root.Child = panel;
            root.FlowDirection = FlowDirection;
            root.SetResourceReference(BackgroundProperty, SystemColors.WindowBrushKey);
            root.SetResourceReference(ForegroundProperty, SystemColors.WindowTextBrushKey);
            bar.SetResourceReference(ForegroundProperty, Theme.Accent);
            Content = root;
            if (mode == SetupMode.Download)
                Loaded += (s, e) => Work("download", Online.Download(Report), First);
            else
                First();
        }

        /// <summary>Plus "ing" and "ed": the working and finished headings.</summary>
        private string Key => mode == SetupMode.Uninstall ? "uninstall" : "install";

        public void SavePreviews(string directory, string name)
        {
            Directory.CreateDirectory(directory);
            var screens = new Action[] { First, () => Working(Key), Finished };
            for (var i = 0; i < screens.Length; i++)
            {
                screens[i]();
                root.Measure(new Size(Width, Height));
                root.Arrange(new Rect(0, 0, Width, Height));
                var bitmap = new RenderTargetBitmap((int)Width, (int)Height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(root);
                var png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = File.Create(Path.Combine(directory, $"{name}-{i + 1}.png")))
                    png.Save(stream);
            }
        }

        private void First()
        {
            if (mode == SetupMode.Uninstall)
            {
                var data = new CheckBox { Content = Text.Get("removeData") };
                Show(string.Format(Text.Get("uninstallQuestion"), options.Directory), data, Buttons((Key, () =>
                    Work(Key, Task.Run(() => Engine.Uninstall(options.Directory, data.IsChecked == true, Report)), Finished))));
                return;
            }
            var folder = new TextBox { Text = options.Directory };
            var desktop = new CheckBox { Content = Text.Get("desktop"), IsChecked = options.DesktopShortcut };
            var start = new CheckBox { Content = Text.Get("startMenu"), IsChecked = options.StartShortcut };
            Show(Text.Get("folder"), folder, desktop, start, Buttons((Key, () =>
            {
                options.Directory = folder.Text;
                options.DesktopShortcut = desktop.IsChecked == true;
                options.StartShortcut = start.IsChecked == true;
                Work(Key, Task.Run(() => Engine.Install(options, Report)), Finished);
            })));
        }

        private void Working(string key) => Show(Text.Get(key + "ing"), bar, file);

        private void Finished() =>
            Show(Text.Get(Key + "ed"), mode == SetupMode.Uninstall ? Buttons(("close", Close)) : Buttons(("play", () =>
            {
                Engine.Launch(Engine.NormalizeDirectory(options.Directory));
                Close();
            }), ("close", Close)));

        private async void Work(string key, Task job, Action next)
        {
            Working(key);
            try
            {
                await job;
                next();
            }
            catch (Exception ex)
            {
                Show(ex.Message, Buttons(("close", Close)));
            }
        }

        private void Report(double fraction, string name) =>
            Dispatcher.BeginInvoke(new Action(() => (bar.Value, file.Text) = (fraction, name)));

        private void Show(string text, params FrameworkElement[] children)
        {
            panel.Children.Clear();
            foreach (var child in children.Prepend(new TextBlock { Text = text, FontSize = 16, TextWrapping = TextWrapping.Wrap }))
            {
                child.Margin = new Thickness(0, 0, 0, 12);
                panel.Children.Add(child);
            }
        }

        /// <summary>Buttons keep a light face in both themes, so black text.</summary>
        private static StackPanel Buttons(params (string key, Action click)[] buttons)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (var (key, click) in buttons)
            {
                var button = new Button { Content = Text.Get(key), MinWidth = 96, Margin = new Thickness(8, 0, 0, 0), Foreground = Brushes.Black };
                button.Click += (s, e) => click();
                row.Children.Add(button);
            }
            return row;
        }
    }
}
