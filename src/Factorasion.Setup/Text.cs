using System.Globalization;
using System.Linq;

namespace Factorasion.Setup
{
    internal static class Text
    {
        private static readonly string[] Table =
        {
            "setupTitle|Factorasion Setup|نصب فکتوراسیون",
            "notInstalled|Factorasion is not installed.|فکتوراسیون نصب نیست.",
            "folder|Install to:|پوشهٔ نصب:",
            "desktop|Desktop shortcut|میان‌بر دسکتاپ",
            "startMenu|Start menu shortcut|میان‌بر منوی استارت",
            "install|Install|نصب",
            "installing|Installing…|در حال نصب…",
            "installed|Factorasion is installed.|فکتوراسیون نصب شد.",
            "play|Play|اجرای بازی",
            "close|Close|بستن",
            "uninstallQuestion|Remove Factorasion from {0}?|فکتوراسیون از {0} حذف شود؟",
            "removeData|Delete saved games and settings too|بازی‌های ذخیره‌شده و تنظیمات هم پاک شوند",
            "uninstall|Uninstall|حذف",
            "uninstalling|Removing…|در حال حذف…",
            "uninstalled|Factorasion is removed.|فکتوراسیون حذف شد.",
            "downloading|Downloading…|در حال دریافت…"
        };

        public static bool English { get; set; } = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName != "fa";

        public static string Get(string key) => Table.Select(line => line.Split('|')).First(words => words[0] == key)[English ? 1 : 2];
    }
}
