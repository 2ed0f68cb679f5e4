using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Factorasion.Setup
{
    internal static class Online
    {
        public static string Url { get; set; } = ConfigurationManager.AppSettings["PayloadUrl"];

        public static bool IsWebSetup => !string.IsNullOrEmpty(Url);

        public static async Task Download(Action<double, string> progress)
        {
            var file = Path.GetTempFileName();
            using (var client = new WebClient())
            {
                client.DownloadProgressChanged += (s, e) => progress(e.ProgressPercentage / 100.0, Url);
                await client.DownloadFileTaskAsync(Url, file);
            }
            Product.Payload = file;
        }
    }
}
