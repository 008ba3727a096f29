/*
 * Drives the game from text commands. Init points the save folder and the version check at the
 * given or local paths, registers builders for the Menu and Game scenes, loads the Menu and steps
 * once. Execute strips comments, splits a line into words and turns wait, tap, click and dump into
 * Host calls, stepping after a tap or a successful click. A failed command prints its error
 * instead of stopping the run. Dump prints visible texts, tutorial areas, save progress, the
 * player, live enemies and the map, reaching game internals through SceneKit reflection.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Start
{
    // The player's side of the game: loads the Menu, then runs commands (wait S, tap X Y, click NAME, dump).
    public static class Shell
    {
        public static string VersionUrl { get; private set; }

        public static void Init(string saveDir, string versionUrl = null)
        {
            // Creates the folder if it is missing and stores its absolute path, so a relative save
            // dir is resolved once against the current directory.
            Application.persistentDataPath = Directory.CreateDirectory(Path.GetFullPath(saveDir)).FullName;
            // Without a URL, the version check reads Resources/version.txt through a file: URI.
            VersionUrl = versionUrl ?? new Uri(Path.Combine(Application.dataPath, "Resources", "version.txt")).AbsoluteUri;
            Host.RegisterScene("Menu", MenuScene.Build);
            Host.RegisterScene("Game", GameScene.Build);
            SceneManager.LoadScene("Menu");
            Host.Step();
        }

        public static void Execute(string line)
        {
            // Text after '#' is a comment, and a null separator splits on any whitespace: "tap 960
            // 540  # play" gives tap, 960 and 540.
            var words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            Host.Out.WriteLine("> " + string.Join(" ", words));
            try
            {
                switch (words[0])
                {
                    // The when guards check the word count, so a known command with the wrong
                    // count falls to default and prints the usage.
                    case "wait" when words.Length == 2:
                        Host.Wait(Number(words[1]));
                        break;
                    case "tap" when words.Length == 3:
                        Host.Tap(new Vector2(Number(words[1]), Number(words[2])));
                        Host.Step();
                        break;
                    case "click" when words.Length == 2:
                        // Click gives false when nothing by that name can be clicked, and then no
                        // step is taken.
                        if (Host.Click(words[1]))
                            Host.Step();
                        else
                            Host.Out.WriteLine("nothing to click named " + words[1]);
                        break;
                    case "dump" when words.Length == 1:
                        Dump();
                        break;
                    default:
                        Host.Out.WriteLine("unknown command: " + line.Trim() + " (commands: wait S, tap X Y, click NAME, dump)");
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a malformed number, is printed here, and the shell goes on
                // with the next line.
                Host.Out.WriteLine("command failed: " + line.Trim() + ": " + e.Message);
            }
        }

        private static float Number(string word)
        {
            // Invariant culture makes "0.5" parse the same under any system locale.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        private static void Dump()
        {
            var o = Host.Out;
            // Texts scaled to zero width count as hidden, and line breaks become " | " so each
            // text prints on one line.
            foreach (var text in Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.transform.lossyScale.x != 0))
                o.WriteLine("text " + text.name + ": " + text.text.Replace(Environment.NewLine, " | ").Replace("\n", " | "));
            // "TytorArea" is 9 characters long, so only names with a suffix, such as TytorArea2,
            // are listed.
            var areas = Object.FindObjectsOfType<Image>().Where(i => i.enabled && i.name.StartsWith("TytorArea") && i.name.Length > 9).ToList();
            if (areas.Count > 0)
                o.WriteLine("tutorial: " + string.Join(", ", areas.Select(i => i.name)));
            var save = Save.Instance;
            o.WriteLine(FormattableString.Invariant($"save: level {save.Level}, exp {save.Exp:0.#}, points {save.Pts}, coins {save.Coin}, last level {save.LastLevel}"));
            if (Player.Instance != null)
                o.WriteLine(FormattableString.Invariant($"player: hp {Player.Instance.Stats.Hp:0.#}/{Player.Instance.DefaultStats.Hp:0.#}, exp {Player.Instance.Stats.Exp:0.#}/{Player.Instance.DefaultStats.Exp:0.#}"));
            // WaveController is found by name and read by reflection; Alive drops a static
            // Instance that is missing or that refers to a destroyed object.
            var waves = Alive(SceneKit.Get(SceneKit.Type("Game.WaveController"), "Instance"));
            var enemies = waves == null ? null : SceneKit.Get(SceneKit.Get(waves, "EnemyPool"), "InUseObjects") as IEnumerable;
            if (enemies != null)
            {
                var live = enemies.Cast<Assets._Scripts.Game.Enemies.Enemy>().ToList();
                o.WriteLine("enemies: " + live.Count);
                foreach (var enemy in live)
                    o.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} at ({1:0.0}, {2:0.0}) hp {3:0.#}",
                        enemy.Class, enemy.transform.position.x, enemy.transform.position.y, enemy.Stats.Hp));
            }
            var menu = Alive(SceneKit.Get(SceneKit.Type("Menu.MenuController"), "Instance"));
            if (menu != null)
            {
                var elements = (IEnumerable)SceneKit.Get(SceneKit.Get(menu, "MenuUi"), "Elements");
                o.WriteLine("map: " + string.Join(", ", elements.Cast<object>().Select(e => SceneKit.Get(e, "LevelId") + " " + SceneKit.Get(e, "State"))));
            }
        }

        /// <summary>
        /// A value that is not a UnityEngine.Object, or one that equals null under that class's ==,
        /// gives null. This matters because static Instance fields such as MenuController's are not
        /// cleared when their scene goes.
        /// </summary>
        private static object Alive(object unityObject)
        {
            return unityObject as Object == null ? null : unityObject;
        }
    }
}
