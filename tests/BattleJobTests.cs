/*
 * Xunit tests that play the Game scene through the Fixture helpers. Each test starts a battle with
 * Battle, giving the level number and optionally an action that edits Save.Instance first. It then
 * drives the game with Run command strings (tap, click, wait) and with Until, whose result is
 * always asserted true. Finally it checks game state, UI texts, PlayerPrefs and the SaveData file.
 * Every test ends with AssertNoExceptions.
 */
using System;
using System.IO;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.Game;
using Assets._Scripts.Game.AttackObjects;
using Assets._Scripts.Game.Enemies;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Fixture;
using GameController = Assets._Scripts.Game.GameController;

namespace Tests
{
    // The Game scene, entered from the menu.
    public class BattleJobTests
    {
        /// <summary>
        /// This is read anew on each access, so after a restart it names the new controller. The
        /// pause test relies on that when it compares the controllers from before and after.
        /// </summary>
        private static GameController Game => GameController.Instance;

        /// <summary>
        /// A snapshot of the enemies now taken from the pool; later spawns or returns do not change
        /// an array already taken.
        /// </summary>
        private static Enemy[] Enemies() => Game.WaveController.EnemyPool.InUseObjects.ToArray();

        /// <summary>
        /// Invariant formatting writes decimals with a dot whatever the current culture, so the
        /// coordinates reach the tap command as two readable numbers.
        /// </summary>
        private static void Tap(Vector3 at) => Run(FormattableString.Invariant($"tap {at.x} {at.y}"));

        // An enemy walking on screen, off the player's first line of fire.
        private static Enemy Walker()
        {
            Enemy walker = null;
            // The assignment inside the lambda keeps the enemy that satisfied the condition. If
            // Until gives up, the assert fails instead of returning null.
            Assert.True(Until(() => (walker = Enemies().FirstOrDefault(e => e.transform.position.x > -7 && Mathf.Abs(e.transform.position.y) > 1)) != null));
            return walker;
        }

        /// <summary>
        /// Find gives null for an id missing from the list, so setting Level on the result would
        /// throw.
        /// </summary>
        private static Save.Skill Skill(Skills id) => Save.Instance.PlayerSkills.Find(s => s.Id == id);

        [Fact]
        public void ABattleStartsWithItsLevelPerksAndSkillsAndTheFirstWave()
        {
            // Level 2 with Vitality 1, Thornmail 2 and 50 exp. The expected hp of 130 differs from
            // the 100 seen in the other battles, and the exp bar reads 50 of 200.
            Battle(2, () =>
            {
                Save.Instance.PlayerPerks.Find(p => p.Id == Perks.Vitality).Level = 1;
                Skill(Skills.Thornmail).Level = 2;
                Save.Instance.exp = 50;
            });
            Assert.Equal((130f, 130f), (Player.Instance.Stats.Hp, Player.Instance.DefaultStats.Hp));
            Assert.Equal("130 - 130", Text("HpText"));
            Assert.Equal("50 - 200", Text("XpText"));
            Assert.Equal(0.15f, Player.Thornmail, 3);
            Assert.True(Active("Map2(Clone)"));
            // 5.4 × 0.98 = 5.292, compared to three decimals.
            Assert.Equal(5.4f * 0.98f, Camera.main.orthographicSize, 3);
            Assert.Equal(10, Game.TextPool.AllObjects.Count);
            Assert.Equal("1 - 2", Text("WaveText"));
            Assert.Empty(Enemies());
            // No enemy exists at the start; after 1.5 s of game time exactly one wolf is expected.
            Run("wait 1.5");
            Assert.Equal(EnemyClass.Wolf, Assert.Single(Enemies()).Class);
            AssertNoExceptions();
        }

        [Fact]
        public void ATapAboveTheBlockLineAimsTheArrowsThatHitAndKill()
        {
            Battle(0);
            var aim = Player.Instance.Target;
            // This tap lies below the block line, so the aim taken before it must not change.
            Run("tap -5 -4.5");
            Assert.Equal(aim, Player.Instance.Target);
            var wolf = Walker();
            var at = wolf.transform.position;
            Tap(at);
            // The target is expected to be the offset from the player to the tapped wolf, equal to
            // two decimals.
            Assert.Equal(0, Vector2.Distance(at - Player.Instance.transform.position, Player.Instance.Target), 2);
            Assert.True(Until(() => wolf.Stats.Hp < wolf.DefaultStats.Hp, 3));
            Assert.NotEmpty(Game.TextPool.InUseObjects);
            Assert.True(Until(() => Game.MonserKilled > 0, 3));
            Assert.True(Game.DamageDone >= 20);
            // Each kill is expected to give 9 exp, so 2 kills give 18.
            Assert.Equal(9 * Game.MonserKilled, Player.Instance.Stats.Exp);
            AssertNoExceptions();
        }

        [Fact]
        public void EnemiesHitThePlayerAndThornmailHitsThemBack()
        {
            // Hp is snapshotted on every poll until the player drops below 100. The dictionary
            // therefore holds each enemy's hp from just before the hit that ended the wait.
            Battle(4, () => Skill(Skills.Thornmail).Level = 3);
            var hp = Enemies().ToDictionary(e => e, e => e.Stats.Hp);
            Assert.True(Until(() =>
            {
                if (Player.Instance.Stats.Hp < 100)
                    return true;
                hp = Enemies().ToDictionary(e => e, e => e.Stats.Hp);
                return false;
            }));
            // The biter is the enemy that lost exactly 20% of its default hp in that step, the
            // Thornmail return. The float values are compared exactly.
            var biter = hp.Keys.First(e => hp[e] - e.Stats.Hp == 0.2f * e.DefaultStats.Hp);
            // A QuickSkeleton bite is expected to take 4 hp, from 100 down to 96.
            Assert.Equal((EnemyClass.QuickSkeleton, 96f), (biter.Class, Player.Instance.Stats.Hp));
            Assert.Equal("96 - 100", Text("HpText"));
            Assert.False(Player.Instance.Blood.isPlaying);
            // The blood effect is not yet playing at the hit but must start later.
            Assert.True(Until(() => Player.Instance.Blood.isPlaying));
            Assert.Contains(Enemies(), e => e.Class == EnemyClass.OrcArcher && e.Stats.Hp < e.DefaultStats.Hp);
            // A free wizard is taken from the pool; after OnTeleportation its target must equal
            // its own position.
            var wizard = (Magician)Game.WaveController.EnemyPool.GetFreeObject(EnemyClass.Wizard);
            wizard.OnTeleportation();
            Assert.Equal((Vector2)wizard.transform.position, wizard.Target);

            RangedFighter Archer() => (RangedFighter)Game.WaveController.EnemyPool.GetFreeObject(EnemyClass.OrcArcher);
            // Two archers are taken: creator makes a shot and returns it, and shooter is drawn
            // from until it hands back that same object.
            var (creator, shooter) = (Archer(), Archer());
            var shot = creator.GetFreeObject();
            creator.ReturnObject(shot);
            shooter.Stats.AttackForce = 2;
            // This loop ends only once shooter gives back the shot that creator returned.
            while (shooter.GetFreeObject() != shot) { }
            var (playerHp, shooterHp) = (Player.Instance.Stats.Hp, shooter.Stats.Hp);
            shot.Complete();
            // Completing the shot takes shooter's AttackForce of 2 from the player. It also takes
            // 0.2 × 40 = 8 from shooter, not from creator.
            Assert.Equal((playerHp - 2, shooterHp - 0.2f * 40), (Player.Instance.Stats.Hp, shooter.Stats.Hp));
            AssertNoExceptions();
        }

        [Fact]
        public void AFullExpBarRaisesTheLevelAndOpensTheSkillsPanel()
        {
            // 195 of 200 exp. The expected 4 left over fits one kill at 9 exp: 195 + 9 − 200 = 4.
            Battle(0, () => Save.Instance.exp = 195);
            Assert.True(Until(() => Save.Instance.Level == 1));
            // The level-up must already be written to the SaveData file, not only held in
            // Save.Instance.
            var saved = JsonUtility.FromJson<Save>(File.ReadAllText(Path.Combine(SaveDir, "SaveData")));
            Assert.Equal((1, 1, 4f), (saved.level, saved.pts, saved.exp));
            Assert.Equal(1, Save.Instance.Pts);
            Assert.Equal(4, Player.Instance.Stats.Exp);
            Assert.Equal(320, Player.Instance.DefaultStats.Exp);
            Assert.Equal("1", Text("LevelText"));
            Assert.True(Player.Instance.LevelUp.isPlaying);
            // The skills panel starts at scale 0 and must reach full scale 1.8 s after the
            // level-up.
            Assert.Equal(0, Find<RectTransform>("SkillsPanel").localScale.x);
            Run("wait 1.8");
            Assert.Equal(Vector3.one, Find<RectTransform>("SkillsPanel").localScale);
            Assert.Equal("SKILLS/1lvl", Text("SkillsTitle"));
            Assert.Equal("Available points: 1", Text("AvailablePts"));
            AssertNoExceptions();
        }

        [Fact]
        public void TheSkillsPanelSpendsPointsWithinTheTreeRulesAndResetsPaidFromTheSecondTime()
        {
            // Two points and 1500 coins give enough for one purchase, a refused purchase and two
            // resets.
            Battle(0, () =>
            {
                Save.Instance.pts = 2;
                Save.Instance.coin = 1500;
            });
            Run("click SkillsBtn", "wait 0.5", "click Impair");
            Assert.Equal("Impair (0/3)", Text("PopupTitle"));
            Run("click PopupConfirm", "wait 1");
            Assert.Equal((1, 1), (Skill(Skills.Impair).Level, Save.Instance.Pts));
            Assert.Equal("Impair (1/3)", Text("PopupTitle"));
            Assert.Contains("15% chance for 1.5 s", Text("PopupNext"));
            Run("click PopupClose", "click Thornmail");
            // Thornmail needs 3 points in the Ranger tree. Confirming it must leave its level at 0
            // and the points at 1.
            Assert.Contains("Requires 3 point in Ranger tree", Text("PopupCurrent"));
            Run("click PopupConfirm", "click PopupClose");
            Assert.Equal((0, 1), (Skill(Skills.Thornmail).Level, Save.Instance.Pts));
            Assert.Equal("1", Text("ImpairLevel"));
            Run("click ResetBtn", "wait 0.5");
            // The first reset shows no cost and refunds the point with the coins untouched (1500).
            Assert.Equal("", Text("RefineCost"));
            Run("click RefineYes");
            Assert.Equal((0, 2, 1500), (Skill(Skills.Impair).Level, Save.Instance.Pts, Save.Instance.Coin));
            Assert.Equal("PTS: 1", Text("RangerPts"));
            Run("click Impair", "click PopupConfirm", "click PopupClose", "click ResetBtn", "wait 0.5");
            // The second reset costs 1000, leaving 1500 − 1000 = 500 coins.
            Assert.Equal("Cost: 1000", Text("RefineCost"));
            Run("click RefineYes");
            Assert.Equal((0, 2, 500), (Skill(Skills.Impair).Level, Save.Instance.Pts, Save.Instance.Coin));
            AssertNoExceptions();
        }

        [Fact]
        public void AnActiveSkillStrikesWhereTappedAndCoolsDown()
        {
            Battle(0, () =>
            {
                Skill(Skills.Lightning).Level = 1;
                Skill(Skills.Roots).Level = 1;
            });
            // Roots in the slot clicked as Skill24. After the tap at (3, 3) its attack is expected
            // at (20, 30).
            Run("click Skill24", "tap 3 3", "wait 2.3");
            Assert.Equal(new Vector2(20, 30), (Vector2)Player.Instance.AllObjects.OfType<RootsAttack>().Single().transform.position);
            var wolf = Walker();
            Run("click Skill12");
            Assert.True(Find<Image>("Selecter4").enabled);
            // Lightning is selected in slot 4 and tapped half a unit right of the wolf.
            Tap(wolf.transform.position + new Vector3(0.5f, 0));
            // The cooldown starts at 9, with the hider image fully filled.
            Assert.Equal("9", Text("Timer4"));
            Assert.True(Find<Image>("Hider4").fillAmount > 0.99f);
            Run("wait 1");
            // The strike must take at least 30 hp or kill the wolf. The Handheld stub prints the
            // vibration to Output.
            Assert.True(wolf.Stats.Hp <= wolf.DefaultStats.Hp - 30 || wolf.IsDeath);
            Assert.Contains("Handheld.Vibrate", Output);
            Run("wait 3.1", "click Skill12");
            // 4.1 s after the cast the timer reads 5. Clicking the skill during the cooldown must
            // not select it.
            Assert.Equal("5", Text("Timer4"));
            Assert.False(Find<Image>("Selecter4").enabled);

            Battle(0, () => Skill(Skills.Lightning).Level = 1);
            // Clicking Skill0 while lightning is selected must leave Selecter4 enabled after 1.5
            // s, with Timer0 still having text.
            Run("click Skill12", "click Skill0", "wait 1.5");
            Assert.True(Find<Image>("Selecter4").enabled && Text("Timer0") != null);
            Battle(0, () => Skill(Skills.Lightning).Level = 1);
            Run("click Skill12", "click Skill0", "tap -3 3", "wait 0.3");
            // Tapping with both clicked strikes lightning at the tapped point (−3, 3).
            Assert.Equal(0, Vector2.Distance(new Vector2(-3, 3), Player.Instance.AllObjects.OfType<LightningAttack>().Single().transform.position), 2);
            AssertNoExceptions();
        }

        [Fact]
        public void ThePauseMenuStopsTheGameSwitchesSoundsAndLeaves()
        {
            Battle(0);
            Run("wait 2", "click MenuBtn");
            Assert.True(Active("MenuPanel"));
            var wolf = Enemies()[0].transform;
            var at = wolf.position;
            // While the menu is open the wolf must not move for 1 s, and each toggle switches its
            // Save flag off.
            Run("wait 1", "click MusicOn", "click SoundOn", "click VibroOn");
            Assert.Equal(at, wolf.position);
            Assert.Equal((false, false, false), (Save.Instance.IsMusic, Save.Instance.IsSound, Save.Instance.IsVibro));
            Assert.True(Active("MusicOff") && !Active("MusicOn"));
            Assert.False(Find<AudioSource>("Music").enabled);
            Run("click ResumeBtn", "wait 1");
            Assert.False(Active("MenuPanel"));
            Assert.NotEqual(at, wolf.position);
            var game = Game;
            // Restart must make a new GameController yet keep the music off.
            Run("click MenuBtn", "click RestartBtn", "wait 0.1");
            Assert.NotSame(game, Game);
            Assert.False(Find<AudioSource>("Music").enabled);
            // Leaving for the map must land in the Menu scene after 2.1 s. The sound flags must be
            // written to the SaveData file.
            Run("click MenuBtn", "click ToMapBtn", "wait 2.1");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            var saved = JsonUtility.FromJson<Save>(File.ReadAllText(Path.Combine(SaveDir, "SaveData")));
            Assert.Equal((false, false, false), (saved.isMusic, saved.isSound, saved.isVibro));
            AssertNoExceptions();
        }

        [Fact]
        public void WinningGivesGoldOpensTheNextLevelTypesTheStatsAndAsksForARatingOnLevelFour()
        {
            Battle(4);
            Run("click LevelDoneBtn");
            // Finishing level 4 is expected to give level 2, 2 points, last level 5, 11250 coins
            // and 169 exp.
            Assert.Equal((2, 2, 5, 11250), (Save.Instance.Level, Save.Instance.Pts, Save.Instance.LastLevel, Save.Instance.Coin));
            Assert.Equal(169, Player.Instance.Stats.Exp);
            // The win text is typed out over time: some text by 1.9 s, the full block 2 s later.
            Run("wait 1.9");
            Assert.True(Active("WinHeader"));
            Assert.NotEqual("", Text("WinText"));
            Run("wait 2");
            var nl = Environment.NewLine;
            Assert.Equal($"MONSTERS KILLED:{nl}0{nl}DAMAGE DONE:{nl}0{nl}GOLD EARNED:{nl}11250", Text("WinText"));
            Run("click EndBtn");
            Assert.True(Active("LikePanel"));
            Run("click LikeYes", "wait 2.1");
            // Rating accepted prints the store URL through Application.OpenURL and returns to the
            // Menu scene.
            Assert.Contains("Application.OpenURL(market://details?id=com.pridevex.ranger)", Output);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            AssertNoExceptions();
        }

        [Fact]
        public void LosingShowsTheLosePanelAndGivesGoldForTheShareKilled()
        {
            Battle(0, () => Save.Instance.coin = 100);
            Assert.True(Until(() => Game.MonserKilled > 0));
            Player.Instance.GetDamage(10000);
            Run("wait 1");
            Assert.True(Active("LosePanel"));
            // Gold is 750 × kills / 4, truncated: 1 kill gives (int)187.5 = 187. LastLevel stays 0
            // on a loss.
            var gold = (int)(750f * Game.MonserKilled / 4);
            Assert.Equal((gold, 100 + gold, 0), (Game.Gold, Save.Instance.Coin, Save.Instance.LastLevel));
            Run("wait 4");
            Assert.EndsWith("GOLD EARNED:" + Environment.NewLine + gold, Text("LoseText"));
            AssertNoExceptions();
        }

        [Fact]
        public void TheTutorialShowsTheFirstSkillThenTheSkillPopup()
        {
            Battle(1, () =>
            {
                // Deleting both tutorial keys makes the tutorial show again.
                PlayerPrefs.DeleteKey(Save.FirstSkillKey);
                PlayerPrefs.DeleteKey(Save.SkillPopUpKey);
            });
            Assert.True(Until(() => Find<Image>("TytorArea0")?.enabled == true, 15));
            // The first tutorial step pauses the game; clicking its area unpauses it, selects
            // skill 0 and records the key.
            Assert.True(Game.TytorPause);
            Run("click TytorArea0");
            Assert.False(Game.TytorPause);
            Assert.True(Find<Image>("Selecter0").enabled);
            Assert.True(PlayerPrefs.HasKey(Save.FirstSkillKey));
            // A full exp bar is expected to bring the second step, which opens the Impair popup
            // and hides its area.
            Player.Instance.Stats.Exp = 200;
            Assert.True(Until(() => Find<Image>("TytorArea1")?.enabled == true, 3));
            Run("click TytorArea1");
            Assert.Equal("Impair (0/3)", Text("PopupTitle"));
            Assert.False(Find<Image>("TytorArea1").enabled);
            AssertNoExceptions();
        }

        [Fact]
        public void ProgressIsWrittenToTheSaveFileAndPlayerPrefs()
        {
            Battle(0, () => Save.Instance.coin = 10);
            Assert.True(Until(() => Game.MonserKilled > 0));
            Game.LevelDone();
            var saved = JsonUtility.FromJson<Save>(File.ReadAllText(Path.Combine(SaveDir, "SaveData")));
            // Starting from 10 coins, the saved 2260 means 2250 were earned at level 0.
            Assert.Equal((1, 2260, 36f), (saved.lastLevel, saved.coin, saved.exp));
            Assert.Equal(1, saved.PlayerSkills.Find(s => s.Id == Skills.Volley).Level);
            // An empty file and a truncated JSON must both make the non-public Init, called by
            // reflection, give a fresh save with lastLevel 0 and 27 skills.
            foreach (var broken in new[] { "", "{\"lastLevel\":1,\"coin\":22" })
            {
                File.WriteAllText(Path.Combine(SaveDir, "SaveData"), broken);
                var read = (Save)Call(typeof(Save), "Init");
                Assert.Equal((0, 27), (read.lastLevel, read.PlayerSkills.Count));
            }
            var path = Application.persistentDataPath;
            // The PlayerPrefs stub reloads its file when the path changes. Under another folder
            // the achievement key is absent, and back at the first path it reads 1.
            Application.persistentDataPath = Path.Combine(path, "elsewhere");
            Assert.False(PlayerPrefs.HasKey(Save.AchiveKeyPrefix + Achievement.Kill100Enemy));
            Application.persistentDataPath = path;
            Assert.Equal(1, PlayerPrefs.GetInt(Save.AchiveKeyPrefix + Achievement.Kill100Enemy));
            AssertNoExceptions();
        }
    }
}
