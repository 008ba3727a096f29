/*
 * Drives the Menu scene end to end through Fixture. Each test rebuilds a first-start save with
 * Menu or Battle and sets its own Save fields or PlayerPrefs in the setup callback, before the
 * scene loads. It then runs shell commands such as "click" and "wait" and checks active objects,
 * UI texts, Save values and the captured output. Every test ends in AssertNoExceptions, so an
 * exception logged anywhere in the run fails it even when the visible checks pass.
 */
using System;
using System.IO;
using System.Linq;
using Assets._Scripts;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Fixture;
using AchievementPanel = Assets._Scripts.Menu.AchievementPanel;
using GameController = Assets._Scripts.Game.GameController;
using MenuController = Assets._Scripts.Menu.MenuController;

namespace Tests
{
    // The Menu scene.
    public class MenuJobTests
    {
        /// <summary>
        /// Joins the states of all map elements, in list order, into one string so a whole map
        /// compares at once.
        /// </summary>
        private static string States() => string.Join(",", MenuController.Instance.MenuUi.Elements.Select(e => e.State));

        [Fact]
        public void OpeningTheMenuShowsTheSavedProgressAndStartsItsParts()
        {
            Menu(() =>
            {
                Save.Instance.lastLevel = 2;
                Save.Instance.coin = 750;
                Save.Instance.level = 3;
            });
            // With lastLevel 2 the first two elements are Done, the third Open and the other
            // thirteen Close, sixteen in all.
            Assert.Equal("Done,Done,Open" + string.Concat(Enumerable.Repeat(",Close", 13)), States());
            Assert.Equal("750", Text("CoinText"));
            Assert.Equal("3", Text("LevelText"));
            Assert.Equal(6, MenuController.Instance.CoinPool.AllObjects.Count);
            Assert.NotEmpty(MenuController.Instance.ExpParticlePool.AllObjects);
            Assert.Equal("Veteran", AchievementPanel.AchiveNames[Achievement.Complete10Missions]);
            Assert.True(GoogleAdMobManager.GetInstance() && AndroidAdMobController.Instance.IsInited);
            Assert.True(GoogleBillingManager.isInited);
            Assert.Contains("Analytics: SCREEN = MAIN", Output);
            AssertNoExceptions();
        }

        [Fact]
        public void AnOpenMapElementLeadsToItsBattleAndAClosedOneDoesNothing()
        {
            Menu(() => Save.Instance.lastLevel = 1);
            // lastLevel 1 leaves Level2 closed, so clicking it opens no EnterWindow, while Level1
            // opens one.
            Run("click Level2", "wait 0.5");
            Assert.False(Active("EnterWindow"));
            Run("click Level1", "wait 0.5");
            Assert.True(Active("EnterWindow"));
            Run("click PlayBtn", "wait 1");
            Assert.True(Active("Preloader"));
            // Play shows the Preloader within a second, and the Game scene is active by 2.2 s, the
            // same total wait Fixture.Battle uses.
            Run("wait 1.2");
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(1, MenuController.LoadLevel);
            Assert.Equal(Resources.Load<TextAsset>("Levels/Level1").text, GameController.Instance.WaveController.Data.text);
            AssertNoExceptions();
        }

        [Fact]
        public void ARunOutTimeBonusGivesCoinsAndExpAndStartsAgain()
        {
            Menu(() =>
            {
                Save.Instance.lastLevel = 1;
                // A bonus time two hours old on element 0 makes its gold marker show on load.
                PlayerPrefs.SetString(Save.BobusKeyPrefix + 0, DateTime.Now.AddHours(-2).ToString());
            });
            Assert.True(Active("Level0Gold"));
            Run("click Level0", "wait 0.2");
            Assert.False(Active("EnterWindow"));
            Assert.Equal(0, Save.Instance.Coin);
            // Collecting opens no entry window; right after the click the coins are still 0 and
            // the timer already reads 59:59, before the reward lands.
            Assert.Equal("59:59", Text("Level0Time"));
            Run("wait 2");
            Assert.Equal(100, Save.Instance.Coin);
            Assert.Equal(20, Save.Instance.Exp);
            Assert.Equal("100", Text("CoinText"));
            Assert.False(Active("Level0Gold"));
            AssertNoExceptions();
        }

        [Fact]
        public void AchievementsUnlockAtTheirThresholdsAndShowTheirProgress()
        {
            Menu(() =>
            {
                Save.Instance.lastLevel = 9;
                // Kill100Enemy starts one kill short at 99, and winning level 9 brings the
                // finished missions to ten.
                PlayerPrefs.SetInt(Save.AchiveKeyPrefix + Achievement.Kill100Enemy, 99);
            });
            Assert.False(Active("PopupWindow"));
            Run("click Level9", "click PlayBtn", "wait 2.2");
            GameController.Instance.LevelDone();
            Run("wait 4", "click EndBtn", "wait 2.1");
            Assert.True(Active("PopupWindow"));
            Assert.Equal("Veteran", Text("PopupName"));
            Assert.Equal("<color=#5BF17E>10/10</color>", Text("PopupProgress"));
            Run("click PopupCloseBtn", "click AchievementsBtn", "wait 0.5");
            Assert.Equal("<color=#EF6666>99/100</color>", Text("Achieve4Progress"));
            // Achieve4 is the Kill100Enemy entry: 99/100 in the not-reached colour and a gray
            // icon.
            Assert.Equal(Color.gray, Find<UnityEngine.UI.Image>("Achieve4").color);
            Run("click Achieve4");
            Assert.Equal("Hunter", Text("PopupName"));
            Assert.Equal("Kill 100 enemies.", Text("PopupDescription"));
            // One more kill while its popup is open raises the stored count to 100 and updates
            // that popup's progress.
            AchievementPanel.RegistrateDeath(EnemyClass.Wolf, true, false, false);
            Assert.Equal(100, PlayerPrefs.GetInt(Save.AchiveKeyPrefix + Achievement.Kill100Enemy));
            Assert.Equal("<color=#5BF17E>100/100</color>", Text("PopupProgress"));
            AssertNoExceptions();
        }

        [Fact]
        public void TheMenuWaitsForTheVersionServerAndWarnsOfANewerVersion()
        {
            var file = Path.Combine(SaveDir, "version-" + Guid.NewGuid().ToString("N") + ".txt");
            var url = typeof(Shell).GetProperty("VersionUrl");
            var old = url.GetValue(null);
            // VersionUrl is static, so it is pointed at a file that does not exist yet and
            // restored in finally for later tests.
            url.SetValue(null, new Uri(file).AbsoluteUri);
            try
            {
                Menu();
                // With nothing to read, the menu shows the connection window and no error; Until
                // allows up to 600 s of game time.
                Assert.True(Until(() => Active("ConnectionWindow"), 600));
                Run("wait 1");
                Assert.False(Active("ErrorWindow"));
                File.WriteAllText(file, "1.1");
                // Once the file holds a version, the error window with its hide button replaces
                // the connection window.
                Assert.True(Until(() => Active("ErrorWindow"), 600));
                Assert.False(Active("ConnectionWindow"));
                Assert.True(Active("ErrorHideBtn"));
                AssertNoExceptions();
            }
            finally
            {
                url.SetValue(null, old);
            }
        }

        [Fact]
        public void TheNextLevelHintStandsOnTheNextLevelAndOpensIt()
        {
            Menu(() => Save.Instance.lastLevel = 5);
            // The hint must sit 0.6 above Level5; the distance is compared to 0 at four decimal
            // places.
            Assert.Equal(0, Vector3.Distance(Find<Transform>("Level5").position + new Vector3(0, 0.6f), Find<Transform>("NextLevelHint").position), 4);
            Run("click NextLevelHint", "wait 0.5");
            Assert.True(Active("EnterWindow"));
            Assert.Equal(5, MenuController.LoadLevel);
            AssertNoExceptions();
        }
    }
}
