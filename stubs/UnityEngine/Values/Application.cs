// Stand-in for Unity's UnityEngine.Application (the Unity engine cannot be had here): the game's paths and identity; OpenURL is printed.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _dataPath;

        public static string dataPath => _dataPath ??= FindDataPath();

        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ranger");

        public static string identifier => "com.pridevex.ranger";
        /// <summary>
        /// Fixed strings here, while Unity reads the identifier and version from the project's
        /// player settings.
        /// </summary>
        public static string version => "1.0";

        /// <summary>
        /// Only logs the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL(" + url + ")");

        private static string FindDataPath()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var assets = Path.Combine(dir.FullName, "src", "Assets");
                    if (Directory.Exists(assets))
                    {
                        return assets;
                    }
                }
            }
            throw new DirectoryNotFoundException("src/Assets not found above " + AppContext.BaseDirectory);
        }
    }
}
