/*
 * Exercises the game's building blocks by direct calls rather than clicks. It covers the Schedule
 * timer, Save persistence and events, GameData lookups, Feature helpers, experience, gold and
 * damage arithmetic, the text and enemy pools, wave totals, achievement counters and refinement
 * costs. Each test opens a Menu or Battle, then calls game members, some such as OnTriggerEnter2D
 * and Save.Init through Fixture.Call. Expected values are written as the arithmetic that yields
 * them. Shoot lands a player arrow by calling the enemy's trigger handler itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.All;
using Assets._Scripts.Game;
using Assets._Scripts.Game.AttackObjects;
using Assets._Scripts.Game.Enemies;
using Assets._Scripts.Game.UI;
using Assets._Scripts.Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Fixture;
using GameController = Assets._Scripts.Game.GameController;

namespace Tests
{
    // The rules the jobs rest on, a group a test, with their error paths; what a job test of
    // MenuJobTests, BattleJobTests or PluginJobTests already goes through is not gone through again.
    public class RuleTests
    {
        private static GameController Game => GameController.Instance;

        private static EnemyPool Pool => Game.WaveController.EnemyPool;

        private static Enemy Wolf() => Pool.GetFreeObject(EnemyClass.Wolf);

        /// <summary>
        /// Find returns null for an id the save lacks, and setting Level on it then throws.
        /// </summary>
        private static void SetSkill(Skills skill, int level) => Save.Instance.PlayerSkills.Find(s => s.Id == skill).Level = level;

        private static string Progress(Achievement achievement) => AchievementPanel.GetProgress(achievement);

        // A player's arrow of that id and force, flown into the enemy.
        private static void Shoot(Enemy enemy, int id, float force)
        {
            var arrow = (Arrow)Player.Instance.GetFreeObject();
            arrow.Id = id;
            arrow.Stats.Force = force;
            arrow.PlayOn(enemy.transform.position);
            Call(enemy, "OnTriggerEnter2D", arrow.GetComponent<Collider2D>());
        }

        [Fact]
        public void ScheduleRunsOneShotsRepeatsCancelsAndPauses()
        {
            Menu();
            var schedule = new GameObject("Schedule").AddComponent<Schedule>();
            int once = 0, repeat = 0, cancelled = 0, paused = 0;
            schedule.Registrate(0.5f, (Action)(() => once++));
            schedule.Registrate(1.1f, 0.25f, (Action)(() => repeat++));
            // Both are cancelled through the ids Registrate returns, and 12345, an id never handed
            // out, passes without an exception.
            schedule.Cancel(schedule.Registrate(0.3f, (Action)(() => cancelled++)));
            schedule.Cancel(schedule.Registrate(0.3f, 0.1f, (Action)(() => cancelled++)));
            schedule.Cancel(12345);
            Host.Wait(0.4f);
            // Counts of 1 at 0.4 s, 2 at 0.6 s and 4 at 1.6 s fit repeats at 0.25, 0.5, 0.75 and
            // 1.0 s that stop by 1.1 s.
            Assert.Equal((0, 1), (once, repeat));
            Host.Wait(0.2f);
            Assert.Equal((1, 2), (once, repeat));
            Host.Wait(1f);
            Assert.Equal((1, 4, 0), (once, repeat, cancelled));
            Assert.Equal(1.6f, schedule.Time, 2);

            schedule.Registrate(0.2f, (Action)(() => paused++));
            schedule.Pause();
            Host.Wait(0.5f);
            // While paused, neither the clock nor the 0.2 s call advances; after Restore, a
            // further 0.25 s fires it.
            Assert.Equal((0, 1.6f), (paused, (float)Math.Round(schedule.Time, 2)));
            schedule.Restore();
            Host.Wait(0.25f);
            Assert.Equal(1, paused);

            AssertNoExceptions();
        }

        [Fact]
        public void SaveRaisesItsEventsAndWritesWhatItHolds()
        {
            Menu();
            var save = Save.Instance;
            var seen = new List<string>();
            Action<int> coin = v => seen.Add("coin " + v), level = v => seen.Add("level " + v), pts = v => seen.Add("pts " + v);
            Action<bool> sound = v => seen.Add("sound " + v), music = v => seen.Add("music " + v);
            // Init builds a Save from storage, so Read shows what is persisted; Coin and Level
            // read back even before SaveProgress.
            Save Read() => (Save)Call(typeof(Save), "Init");
            save.OnCoinCountChange += coin;
            save.OnLevelChange += level;
            save.OnPtsChange += pts;
            save.OnSoundSwithChange += sound;
            save.OnMusicSwithChange += music;
            // Fixture.Menu copies only public instance fields onto Save.Instance, so an event's
            // private backing field and its handlers would outlive this test without the removal
            // in finally.
            try
            {
                save.Coin = 250;
                save.Level = 3;
                Assert.Equal((250, 3), (Read().coin, Read().level));
                save.Pts = 2;
                save.IsSound = false;
                save.IsMusic = false;
                save.IsVibro = false;
                save.Exp = 42.5f;
                save.LastLevel = 5;
                SetSkill(Skills.Ignite, 2);
                save.PlayerPerks.Find(p => p.Id == Perks.Economy).Level = 1;
                save.SaveProgress();
            }
            finally
            {
                save.OnCoinCountChange -= coin;
                save.OnLevelChange -= level;
                save.OnPtsChange -= pts;
                save.OnSoundSwithChange -= sound;
                save.OnMusicSwithChange -= music;
            }
            Assert.Equal(new[] { "coin 250", "level 3", "pts 2", "sound False", "music False" }, seen);
            var read = Read();
            Assert.Equal((250, 3, 2, 5, 42.5f), (read.Coin, read.Level, read.Pts, read.LastLevel, read.Exp));
            Assert.Equal((false, false, false), (read.IsSound, read.IsMusic, read.IsVibro));
            Assert.Equal(save.PlayerSkills.Select(s => (s.Id, s.Level)), read.PlayerSkills.Select(s => (s.Id, s.Level)));
            Assert.Equal(save.PlayerPerks.Select(p => (p.Id, p.Level)), read.PlayerPerks.Select(p => (p.Id, p.Level)));
            AssertNoExceptions();
        }

        [Fact]
        public void GameDataLooksUpParamsTreesPointsAndPerks()
        {
            Menu(() =>
            {
                SetSkill(Skills.LifeSteal, 2);
                SetSkill(Skills.Ignite, 3);
                SetSkill(Skills.WizardsWrath, 1);
                SetSkill(Skills.Curse, 2);
                Save.Instance.PlayerPerks.Find(p => p.Id == Perks.Economy).Level = 2;
                Save.Instance.PlayerPerks.Find(p => p.Id == Perks.Wisdom).Level = 3;
            });
            var data = GameData.Instance;
            // Thornmail at level 0 yields three zeros; LifeSteal uses its saved level 2, while the
            // Skill overload uses the passed level 2 for Ignite, not the saved 3.
            Assert.Equal(new float[3], data.GetSkillParams(Skills.Thornmail));
            Assert.Equal(new[] { 35f, 0, 0 }, data.GetSkillParams(Skills.LifeSteal));
            Assert.Equal(new[] { 75f, 0, 0 }, data.GetSkillParams(new Save.Skill { Id = Skills.Ignite, Level = 2 }));
            Assert.Equal(new[] { SkillTree.Ranger, SkillTree.Mage, SkillTree.Mage, SkillTree.Druid },
                new[] { 8, 9, 17, 18 }.Select(id => data.GetTree((Skills)id)));
            Assert.Equal(new[] { 3, 4, 2 }, new[] { SkillTree.Ranger, SkillTree.Mage, SkillTree.Druid }.Select(data.GetPtsInTree));
            // SkillCurrentMux is true for LifeSteal at 2 of 3, and false for Ignite at 3 and
            // Thornmail at 0; PerkCurrentMux is true for Economy at 2 and false for Wisdom at 3.
            Assert.True(data.SkillCurrentMux(Skills.LifeSteal, out var current, out var max));
            Assert.Equal((2, 3), (current, max));
            Assert.False(data.SkillCurrentMux(Skills.Ignite, out _, out _));
            Assert.False(data.SkillCurrentMux(Skills.Thornmail, out _, out _));
            Assert.Equal(125f, data.GetPerkParams(Perks.Economy)[0]);
            Assert.Equal(10000, data.GetPerk(Perks.Economy, 3).Cost);
            Assert.True(data.PerkCurrentMux(Perks.Economy, out current, out max));
            Assert.Equal((2, 3), (current, max));
            Assert.False(data.PerkCurrentMux(Perks.Wisdom, out _, out _));
            AssertNoExceptions();
        }

        [Fact]
        public void FeatureHelpersTurnParseFilterPickAndDelay()
        {
            Menu();
            var arrow = new GameObject("Arrow").transform;
            arrow.position = new Vector3(1, 1);
            foreach (var to in new[] { new Vector2(4, 5), new Vector2(-2, -3) })
            {
                // Angle2D yields a z rotation that turns the transform's up axis toward the
                // target, checked for a target up-right and one down-left.
                arrow.localRotation = Quaternion.Euler(0, 0, arrow.position.Angle2D(to));
                var way = (to - (Vector2)arrow.position).normalized;
                Assert.Equal(way.x, arrow.up.x, 3);
                Assert.Equal(way.y, arrow.up.y, 3);
            }
            var red = Feature.HexToColor("#ff0012");
            // Hex pairs map to channels from 0 to 1, with or without a leading #: ff is 1, 12 is
            // 18/255, A0 is 160/255 and 40 is 64/255.
            Assert.Equal((1f, 0f, 18 / 255f), (red.r, red.g, red.b));
            var purple = Feature.HexToColor("A040FF");
            Assert.Equal((160 / 255f, 64 / 255f, 1f), (purple.r, purple.g, purple.b));
            Assert.Equal(new[] { 1, 3 }, Feature.Distinct(new List<int> { 1, 2, 3, 4 }, new List<int> { 4, 2 }));
            Assert.Null(new List<Transform>().Some());
            Assert.Equal(0, new int[0].Some());
            Assert.Equal(7, new[] { 7 }.Some());

            var fired = 0;
            0.5f.Invoke(() => fired++);
            Feature.Invoke(null, () => fired += 10);
            Host.Step();
            // A null first argument runs the action by the next frame, while the 0.5 s call has
            // not run at 0.4 s and has by 0.6 s.
            Assert.Equal(10, fired);
            Host.Wait(0.4f);
            Assert.Equal(10, fired);
            Host.Wait(0.2f);
            Assert.Equal(11, fired);
            AssertNoExceptions();
        }

        [Fact]
        public void ExpBeyondSeveralLevelsRaisesThemAllAndKeepsTheRest()
        {
            Battle(0, () => Save.Instance.level = 2);
            var player = Player.Instance;
            // At level 2 the next level needs 200 + 2 * 120 = 440 exp.
            Assert.Equal((200f + 2 * 120, 440f), (Player.NeadExp(), player.DefaultStats.Exp));
            player.Stats.Exp = 440 + 560 + 25;
            // Setting 1025 exp spends 440 to reach level 3 and 200 + 3 * 120 = 560 to reach 4,
            // leaving 25; Pts reads 2 and the next goal is 680.
            Assert.Equal((4, 2), (Save.Instance.Level, Save.Instance.Pts));
            Assert.Equal((25f, 680f, 25f), (player.Stats.Exp, player.DefaultStats.Exp, Save.Instance.Exp));
            Assert.Equal(("25 - 680", "4"), (Text("XpText"), Text("LevelText")));
            AssertNoExceptions();
        }

        [Fact]
        public void GoldOfAReplayedLevelIsPlainAndFollowsTheEconomyPerk()
        {
            Battle(2, () =>
            {
                Save.Instance.lastLevel = 5;
                Save.Instance.PlayerPerks.Find(p => p.Id == Perks.Economy).Level = 2;
            });
            Game.LevelDone();
            // Replaying level 2 with lastLevel 5 pays 3 * 1500 scaled by 125/100, Economy's
            // level-2 parameter, so 5625 coins from 0; LastLevel stays 5.
            Assert.Equal((3 * 1500 * 125 / 100, 3 * 1500 * 125 / 100, 5), (Game.Gold, Save.Instance.Coin, Save.Instance.LastLevel));
            AssertNoExceptions();
        }

        [Fact]
        public void ArrowsCritEveryThirdOneIsSilverAndArmourBlocks()
        {
            Battle(0, () =>
            {
                SetSkill(Skills.SilverArrows, 1);
                SetSkill(Skills.ArmoredVast, 1);
            });
            var accuracy = GameData.Instance.GetPerk(Perks.Accuracy);
            accuracy.Params = new[] { 0f, 300, 0 };
            var wolf = Wolf();
            Shoot(wolf, 1, 4);
            Shoot(wolf, 2, 4);
            // A wolf starts at 20 hp, so two force-4 hits leave 12 and no silver effect plays yet.
            Assert.Equal(12f, wolf.Stats.Hp);
            Assert.False(Pool.SilverArrow.isPlaying);
            Shoot(wolf, 3, 4);
            // The third hit takes its force plus 20 * 10 / 100 = 2 and starts the silver effect:
            // 12 - 4 - 2 = 6.
            Assert.Equal(12f - 4 - 20 * 10 / 100, wolf.Stats.Hp);
            Assert.True(Pool.SilverArrow.isPlaying);
            Shoot(wolf, 4, 1);
            Shoot(wolf, 5, 1);
            Assert.Equal(6f - 1 - 1, wolf.Stats.Hp);
            Shoot(wolf, 6, 1);
            // The sixth hit adds the same 2: 4 - 1 - 2 = 1.
            Assert.Equal(4f - 1 - 2, wolf.Stats.Hp);

            var other = Wolf();
            foreach (var id in new[] { 10, 12, 13 })
                Shoot(other, id, 1);
            // A fresh wolf hit with ids 10, 12 and 13 takes only its three plain points: 20 - 3 =
            // 17.
            Assert.Equal(17f, other.Stats.Hp);

            accuracy.Params = new[] { 100f, 300, 0 };
            var critical = Wolf();
            Shoot(critical, 20, 2);
            // With the first parameter raised from 0 to 100, a force-2 hit takes 2 * 3 = 6.
            Assert.Equal(20f - 2 * 3, critical.Stats.Hp);

            var hp = Player.Instance.Stats.Hp;
            Player.Instance.GetDamage(50);
            // With ArmoredVast at level 1, a 50-point hit costs the player 45.
            Assert.Equal(hp - 50 + 5, Player.Instance.Stats.Hp);
            AssertNoExceptions();
        }

        [Fact]
        public void TextPoolSpellsPrefixesWithItsSprites()
        {
            Battle(0);
            var pool = Game.TextPool;
            SpriteRenderer[] Spell(string text) =>
                pool.GetFreeObject(text, Color.green, 30).GetComponentsInChildren<SpriteRenderer>().Where(r => r.sprite != null).ToArray();
            var (nums, special) = (pool.Nums, pool.SpecialSprites);
            var crit = Spell("Crit 25");
            // Digits become number sprites and "Crit" a trailing special sprite, laid out left to
            // right and tinted with the given colour.
            Assert.Equal(new[] { nums[2], nums[5], special[0] }, crit.Select(r => r.sprite));
            Assert.True(crit[0].transform.position.x < crit[1].transform.position.x && crit[1].transform.position.x < crit[2].transform.position.x);
            Assert.All(crit, r => Assert.Equal(Color.green, r.color));
            // "+15" is bracketed by specials 1 and 2, and "Magic" and "Druid" add specials 3 and
            // 4; a bare number has no special, and "Ignore 9" draws nothing.
            Assert.Equal(new[] { special[1], nums[1], nums[5], special[2] }, Spell("+15").Select(r => r.sprite));
            Assert.Equal(new[] { nums[7], special[3] }, Spell("Magic7").Select(r => r.sprite));
            Assert.Equal(new[] { nums[3], nums[0], special[4] }, Spell("Druid30").Select(r => r.sprite));
            Assert.Equal(new[] { nums[4], nums[2] }, Spell("42").Select(r => r.sprite));
            Assert.Empty(Spell("Ignore 9"));

            var once = pool.GetFreeObject("12345", Color.white, 30);
            pool.ReturnObject(once);
            var unused = once.GetComponentsInChildren<SpriteRenderer>(true).Skip(1).Select(r => r.transform.localPosition).ToList();
            while (pool.GetFreeObject("7", Color.white, 30) != once) { }
            var letters = once.GetComponentsInChildren<SpriteRenderer>();
            Assert.Equal(-0.11f, letters[0].transform.localPosition.x, 3);
            // After reuse with a one-digit text, the first letter sits at x -0.11 and the other
            // renderers keep their earlier local positions.
            Assert.Equal(unused, letters.Skip(1).Select(r => r.transform.localPosition));
            AssertNoExceptions();
        }

        [Fact]
        public void EnemyPoolHandsBackReturnedEnemiesAndIsEmptyWhenAllAreOut()
        {
            Battle(0);
            var (all, inUse) = (Pool.AllObjects, Pool.InUseObjects);
            var count = all.Count;
            var free = all.Except(inUse).ToList();
            // Every free enemy comes back from Wolf in the order all.Except(inUse) lists them;
            // after that, the argument-less overload finds nothing.
            Assert.All(free, enemy => Assert.Same(enemy, Wolf()));
            Assert.Null(Pool.GetFreeObject());

            var dead = free[0];
            dead.GetDamage(100);
            Game.WaveController.Pause();
            // Waves are paused so no spawn takes the dead enemy; 0.6 s after a lethal hit it has
            // left InUseObjects and is parked at (-20, -20).
            Host.Wait(0.6f);
            Assert.DoesNotContain(inUse, enemy => enemy == dead);
            Assert.Equal(new Vector3(-20, -20), dead.transform.position);
            Assert.Same(dead, Wolf());
            Host.Step();
            // One frame after being handed out again, it is restored: 20 hp, not dead, opaque,
            // with its hp bar and collider back on.
            Assert.Equal((count, 20f, false, 1f), (all.Count, dead.Stats.Hp, dead.IsDeath, dead.GetComponent<SpriteRenderer>().color.a));
            Assert.True(dead.HpHolder.gameObject.activeSelf && dead.GetComponent<Collider2D>().enabled);
            var added = Wolf();
            Assert.DoesNotContain(free, enemy => enemy == added);
            // With no enemy free, Wolf adds a new one to the pool.
            Assert.Equal(count + 1, all.Count);
            AssertNoExceptions();
        }

        [Fact]
        public void WaveControllerCountsItsMobsAndTheirExp()
        {
            Battle(1);
            Assert.Equal(5 + 3 + 4, Game.WaveController.AllMobs);
            // Level 1 holds 12 mobs, and its total score is 8 * 9 + 4 * 38 = 72 + 152 = 224.
            Assert.Equal(8 * (20 / 10 + 7) + 4 * (30 / 10 + 5 * 7), Game.WaveController.TotalScore);
            AssertNoExceptions();
        }

        [Fact]
        public void AchievementsCountKillsByKindAndUnlockOnceAtTheirThresholds()
        {
            var unlocked = new List<Achievement>();
            Action<Achievement> record = unlocked.Add;
            try
            {
                Menu(() =>
                {
                    // OnAchievement is static, so the handler is added in setup before the menu
                    // loads and removed in finally.
                    AchievementPanel.OnAchievement += record;
                    PlayerPrefs.SetInt(Save.AchiveKeyPrefix + Achievement.Kill200Golems, 199);
                    Save.Instance.lastLevel = 12;
                    foreach (var skill in Save.Instance.PlayerSkills)
                        skill.Level = skill.Id == Skills.Roots ? 2 : 3;
                });
                // lastLevel 12 shows 12/10 as met and 12/16 as not; every skill at 3 with Roots at
                // 2 gives 26/27.
                Assert.Equal("<color=#EF6666>26/27</color>", Progress(Achievement.AllSkillsToMaximum));
                Assert.Equal("<color=#5BF17E>12/10</color>", Progress(Achievement.Complete10Missions));
                Assert.Equal("<color=#EF6666>12/16</color>", Progress(Achievement.CompleteAllMissions));
                SetSkill(Skills.Roots, 3);
                SceneManager.LoadScene("Menu");
                Host.Step();
                Assert.Equal("<color=#5BF17E>27/27</color>", Progress(Achievement.AllSkillsToMaximum));

                AchievementPanel.RegistrateDeath(EnemyClass.Golem, false, false, true);
                AchievementPanel.RegistrateDeath(EnemyClass.Golem, false, false, true);
                AchievementPanel.RegistrateDeath(EnemyClass.Necromancer, true, false, false);
                AchievementPanel.RegistrateDeath(EnemyClass.Wizard, false, true, false);
            }
            finally
            {
                AchievementPanel.OnAchievement -= record;
            }
            // Two golem kills take the count from 199 to 201, yet Kill200Golems is reported once,
            // after AllSkillsToMaximum.
            Assert.Equal(new[] { Achievement.AllSkillsToMaximum, Achievement.Kill200Golems }, unlocked);
            // Substring(7, Length - 15) strips "<color=" (7 characters) and "</color>" (8),
            // leaving colour and count.
            var progress = new[]
            {
                Achievement.Kill200Golems, Achievement.Kill100Enemy, Achievement.Kill200EnemiesWithMagic, Achievement.Kill1000EnemiesWithArrows,
                Achievement.Kill500OpponentsFizSkill, Achievement.Kill200Necromancers, Achievement.Kill200Mages,
            }.Select(a => Progress(a).Substring(7, Progress(a).Length - 15));
            Assert.Equal(new[] { "#5BF17E>201/200", "#EF6666>4/100", "#EF6666>2/200", "#EF6666>1/1000", "#EF6666>1/500", "#EF6666>1/200", "#EF6666>1/200" },
                progress);
            AssertNoExceptions();
        }

        [Fact]
        public void RefinementCannotBePaidWithTooFewCoins()
        {
            Battle(0, () =>
            {
                Save.Instance.coin = 1999;
                // RefinementPrefix + false appends "False" to the key; with this setup the price
                // is 2000, one coin more than the 1999 owned.
                PlayerPrefs.SetInt(Save.RefinementPrefix + false, 2);
            });
            var refinement = UnityEngine.Object.FindObjectOfType<RefinementPanel>();
            refinement.Show();
            Assert.Equal(("Cost: 2000", false), (Text("RefineCost"), refinement.YesButton.interactable));
            Run("click RefineYes");
            Assert.Equal((1999, 2, true), (Save.Instance.Coin, PlayerPrefs.GetInt(Save.RefinementPrefix + false), Active("RefinePanel")));
            Save.Instance.Coin = 2000;
            refinement.Show();
            // At exactly 2000 coins Show enables Yes again, so an equal balance is enough.
            Assert.True(refinement.YesButton.interactable);
            AssertNoExceptions();
        }
    }
}
