// Stand-in for the Unity engine: application, system language, display modes and saved settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only these languages, in this order. Unity's enum has many more, so the numbers of the
    /// values differ.
    /// </summary>
    public enum SystemLanguage { English, Russian, Belarusian, Ukrainian, German, French, Spanish, Portuguese, Unknown }

    public static class Application
    {
        public static event Action quitting;

        // Read from the system's locale (LANG), such as de_DE.UTF-8.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                switch (lang.Split('_', '.', '@')[0])
                {
                    case "en": return SystemLanguage.English;
                    case "ru": return SystemLanguage.Russian;
                    case "be": return SystemLanguage.Belarusian;
                    case "uk": return SystemLanguage.Ukrainian;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "pt": return SystemLanguage.Portuguese;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // Tells the host, which ends its loop.
        public static void Quit()
        {
            quitting?.Invoke();
        }

        internal static void Reset()
        {
            quitting = null;
        }
    }

    //------------------------------------------------------------------------------

    public struct Resolution
    {
        public int width, height;
    }

    //------------------------------------------------------------------------------

    public static class Screen
    {
        // The stand-in display's modes; it starts in the largest.
        static readonly Resolution[] modes =
        {
            new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 },
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 }
        };

        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
        public static Resolution currentResolution { get; private set; } = modes[3];
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // In Unity, currentResolution in a window reports the display's mode, not the size
            // asked for here.
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(modes[3].width, modes[3].height, true);
        }
    }

    //------------------------------------------------------------------------------

    // Kept in a text file outside the repository, one key=value a line, written on each change.
    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "multtable", "prefs.txt");
        static Dictionary<string, string> values;

        // For the host: another file (tests use a temporary one).
        public static string path
        {
            get { return file; }
            set { file = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = !File.Exists(file) ? new Dictionary<string, string>()
                        : File.ReadAllLines(file).Select(line => line.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv[1]);
                }
                return values;
            }
        }

        //------------------------------------------------------------------------------

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue)
        {
            // A stored value that is not an integer makes int.Parse throw. Unity's GetInt gives
            // the default for a key stored as another type.
            return Values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        //------------------------------------------------------------------------------

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Written at once. Unity keeps changes in memory until Save or quitting.
            File.WriteAllLines(file, Values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }
}
