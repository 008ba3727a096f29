using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets._Scripts;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The program's start for tests: Shell.Init once per process into a temp save folder (before any game class is
    // touched), Host.Out captured, and helpers that open a fresh menu or a battle and reach the game's internal members.
    public static class Fixture
    {
        /// <summary>
        /// Reaches the game's private and static members as well as public ones.
        /// </summary>
        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private static readonly StringWriter Writer = new StringWriter();

        /// <summary>
        /// A new folder per process, so no two runs share a save.
        /// </summary>
        public static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "ranger-tests-" + Guid.NewGuid().ToString("N"));

        static Fixture()
        {
            // Set before Shell.Init, so the output of start-up is captured too.
            Host.Out = Writer;
            Shell.Init(SaveDir);
        }

        // What the game printed since the last Menu().
        public static string Output => Writer.ToString();

        // A fresh menu: engine reset, save and PlayerPrefs as on a first start, then `setup` sets what the test needs.
        public static void Menu(Action setup = null)
        {
            Host.Reset();
            // Clearing after Host.Reset drops anything printed while the engine shut down.
            Writer.GetStringBuilder().Clear();
            PlayerPrefs.DeleteAll();
            var fresh = new Save();
            // Copies the fields of a new Save into the existing instance, so the object the game
            // already holds is the one reset. GetFields with no flags gives public fields only,
            // and static ones are skipped.
            foreach (var field in typeof(Save).GetFields().Where(f => !f.IsStatic))
                field.SetValue(Save.Instance, field.GetValue(fresh));
            // A fixed seed, so waves and chances repeat from run to run.
            UnityEngine.Random.InitState(0);
            // Clears the panel's static cache of completed achievements, so it is read again from
            // the emptied PlayerPrefs.
            SceneKit.Type("Menu.AchievementPanel").GetField("_complateAchieves", All).SetValue(null, null);
            setup?.Invoke();
            // Saved after setup, so the menu reads setup's values from the file.
            Save.Instance.SaveProgress();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
            // One frame lets the scene start before the caller looks at it.
            Host.Step();
        }

        // A battle of level N entered through the menu (its map element, then Play): level N open and the tutorial's
        // steps done, unless setup says else.
        public static void Battle(int level, Action setup = null)
        {
            Menu(() =>
            {
                Save.Instance.lastLevel = level;
                // Marks the tutorial steps as done. Setup runs after this and may delete them
                // again.
                foreach (var key in new[] { Save.FirstSkillKey, Save.SkillPopUpKey, Save.AreaAttackKey, Save.MagicSkillPopUp })
                    PlayerPrefs.SetInt(key, 1);
                setup?.Invoke();
            });
            // 2.2 s covers the preloader between the menu and the game.
            Run("click Level" + level, "click PlayBtn", "wait 2.2");
        }

        public static void Run(params string[] commands)
        {
            foreach (var command in commands)
                Shell.Execute(command);
        }

        // Steps frames until `done` holds or `seconds` of game time have passed (for waits on the game, or on WWW fetches).
        public static bool Until(Func<bool> done, float seconds = 30)
        {
            // 60 frames per second of game time: 3 s allows 180 steps. done is checked before each
            // step, so 0 s checks only once.
            for (var frames = (int)(seconds * 60); !done(); frames--)
            {
                if (frames == 0)
                    return false;
                Host.Step();
                // Lets background threads, such as web fetches, make progress between frames.
                System.Threading.Thread.Yield();
            }
            return true;
        }

        // The first active component T on an object of that name (null when none is active).
        public static T Find<T>(string name) where T : Component
        {
            // FindObjectsOfType returns only active objects, so an inactive one counts as missing.
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        }

        public static bool Active(string name) => Find<Transform>(name) != null;

        public static string Text(string name) => Find<UnityEngine.UI.Text>(name)?.text;

        public static object MenuController => Get("Menu.MenuController", "Instance");

        public static object GameController => Get("Game.GameController", "Instance");

        public static void AssertNoExceptions()
        {
            // The captured output becomes the failure message.
            Assert.True(Host.Exceptions == 0, Output);
        }

        // A game member by dotted path from an object or a game type name ("Game.GameController.Instance.IsPaused").
        public static object Get(object target, string path)
        {
            foreach (var name in path.Split('.'))
                target = SceneKit.Get(target, name);
            return target;
        }

        public static object Get(string type, string path) => Get(SceneKit.Type(type), path);

        public static object Call(object target, string method, params object[] args)
        {
            // Takes the first method with that name and number of parameters. Same-count overloads
            // are not told apart, and the derived type is searched first.
            var info = Methods(target as Type ?? target.GetType()).First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return info.Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the inner exception with its own stack trace. The `throw;` after it is
                // never reached.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static object Call(string type, string method, params object[] args) => Call(SceneKit.Type(type), method, args);

        private static System.Collections.Generic.IEnumerable<MethodInfo> Methods(Type type)
        {
            // DeclaredOnly plus the walk up the bases is needed because private base methods are
            // not listed on a derived type.
            for (; type != null; type = type.BaseType)
                foreach (var method in type.GetMethods(All | BindingFlags.DeclaredOnly))
                    yield return method;
        }
    }
}
