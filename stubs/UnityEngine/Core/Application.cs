// Stand-in for UnityEngine.Application: the data folder (the host or a test may set it), the
// product name, the OS language, and Quit, which ends the player loop.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English, Japanese, Korean, ChineseSimplified, ChineseTraditional,
    }

    public static class Application
    {
        static string dataPath;

        public static string productName { get; set; } = "Game";

        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool isFocused { get; internal set; } = true;

        // Read from the OS culture unless the host or a test sets it.
        public static SystemLanguage systemLanguage { get; set; } = FromCulture(CultureInfo.CurrentUICulture);

        static SystemLanguage FromCulture(CultureInfo c)
        {
            switch (c.TwoLetterISOLanguageName)
            {
                case "ja": return SystemLanguage.Japanese;
                case "ko": return SystemLanguage.Korean;
                case "zh":
                    return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK")
                        ? SystemLanguage.ChineseTraditional
                        : SystemLanguage.ChineseSimplified;
                default: return SystemLanguage.English;
            }
        }

        public static void Quit()
        {
            Engine.Write("Log", "Application.Quit");
            Engine.QuitRequested = true;
        }
    }
}
