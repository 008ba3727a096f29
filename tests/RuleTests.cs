using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.All;
using Assets._Scripts.Game;
using Assets._Scripts.Game.AttackObjects;
using Assets._Scripts.Game.Enemies;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The rules the jobs rest on, one group a test: driven on the scenes the start builds, or on the class alone.
    public class RuleTests
    {
        [Fact]
        public void ScheduleRunsOneShotsRepeatsCancelsAndPauses()
        {
            Fixture.Menu();
            var schedule = new GameObject("Schedule").AddComponent(SceneKit.Type("Game.Schedule"));
            int once = 0, repeat = 0, cancelled = 0, paused = 0;
            Fixture.Call(schedule, "Registrate", 0.5f, (Action)(() => once++));
            Fixture.Call(schedule, "Registrate", 1.1f, 0.25f, (Action)(() => repeat++));
            Fixture.Call(schedule, "Cancel", Fixture.Call(schedule, "Registrate", 0.3f, (Action)(() => cancelled++)));
            Fixture.Call(schedule, "Cancel", Fixture.Call(schedule, "Registrate", 0.3f, 0.1f, (Action)(() => cancelled++)));
            Fixture.Call(schedule, "Cancel", 12345);
            Host.Wait(0.4f);
            Assert.Equal((0, 1), (once, repeat));
            Host.Wait(0.2f);
            Assert.Equal((1, 2), (once, repeat));
            Host.Wait(1f);
            Assert.Equal((1, 4, 0), (once, repeat, cancelled));
            Assert.Equal(1.6f, (float)Fixture.Get(schedule, "Time"), 2);

            Fixture.Call(schedule, "Registrate", 0.2f, (Action)(() => paused++));
            Fixture.Call(schedule, "Pause");
            Host.Wait(0.5f);
            Assert.Equal(0, paused);
            Assert.Equal(1.6f, (float)Fixture.Get(schedule, "Time"), 2);
            Fixture.Call(schedule, "Restore");
            Host.Wait(0.25f);
            Assert.Equal(1, paused);
        }

        [Fact]
        public void SaveRaisesItsEventsAndWritesWhatItHolds()
        {
            Fixture.Menu();
            var save = Save.Instance;
            var seen = new List<string>();
            Action<int> coin = v => seen.Add("coin " + v), level = v => seen.Add("level " + v), pts = v => seen.Add("pts " + v);
            Action<bool> sound = v => seen.Add("sound " + v), music = v => seen.Add("music " + v);
            save.OnCoinCountChange += coin;
            save.OnLevelChange += level;
            save.OnPtsChange += pts;
            save.OnSoundSwithChange += sound;
            save.OnMusicSwithChange += music;
            try
            {
                save.Coin = 250;
                save.Level = 3;
                Assert.Equal((250, 3), (ReadSave().coin, ReadSave().level));
                save.Pts = 2;
                save.IsSound = false;
                save.IsMusic = false;
                save.IsVibro = false;
                save.Exp = 42.5f;
                save.LastLevel = 5;
                save.PlayerSkills.Find(s => s.Id == Skills.Ignite).Level = 2;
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
            var read = ReadSave();
            Assert.Equal((250, 3, 2, 5, 42.5f), (read.Coin, read.Level, read.Pts, read.LastLevel, read.Exp));
            Assert.Equal((false, false, false), (read.IsSound, read.IsMusic, read.IsVibro));
            Assert.Equal(save.PlayerSkills.Select(s => (s.Id, s.Level)), read.PlayerSkills.Select(s => (s.Id, s.Level)));
            Assert.Equal(save.PlayerPerks.Select(p => (p.Id, p.Level)), read.PlayerPerks.Select(p => (p.Id, p.Level)));
        }

        [Fact]
        public void GameDataLooksUpParamsTreesPointsAndPerks()
        {
            Fixture.Menu(() =>
            {
                SetSkill(Skills.LifeSteal, 2);
                SetSkill(Skills.Ignite, 3);
                SetSkill(Skills.WizardsWrath, 1);
                SetSkill(Skills.Curse, 2);
                Save.Instance.PlayerPerks.Find(p => p.Id == Perks.Economy).Level = 2;
                Save.Instance.PlayerPerks.Find(p => p.Id == Perks.Wisdom).Level = 3;
            });
            var data = GameData.Instance;
            Assert.Equal(new float[3], data.GetSkillParams(Skills.Thornmail));
            Assert.Equal(new[] { 35f, 0, 0 }, data.GetSkillParams(Skills.LifeSteal));
            Assert.Equal(new[] { 75f, 0, 0 }, data.GetSkillParams(new Save.Skill { Id = Skills.Ignite, Level = 2 }));
            Assert.Equal(new[] { SkillTree.Ranger, SkillTree.Mage, SkillTree.Mage, SkillTree.Druid },
                new[] { 8, 9, 17, 18 }.Select(id => data.GetTree((Skills)id)));
            Assert.Equal(new[] { 3, 4, 2 }, new[] { SkillTree.Ranger, SkillTree.Mage, SkillTree.Druid }.Select(data.GetPtsInTree));
            Assert.True(data.SkillCurrentMux(Skills.LifeSteal, out var current, out var max));
            Assert.Equal((2, 3), (current, max));
            Assert.False(data.SkillCurrentMux(Skills.Ignite, out _, out _));
            Assert.False(data.SkillCurrentMux(Skills.Thornmail, out _, out _));
            Assert.Equal(125f, data.GetPerkParams(Perks.Economy)[0]);
            Assert.Equal(10000, data.GetPerk(Perks.Economy, 3).Cost);
            Assert.True(data.PerkCurrentMux(Perks.Economy, out current, out max));
            Assert.Equal((2, 3), (current, max));
            Assert.False(data.PerkCurrentMux(Perks.Wisdom, out _, out _));
        }

        [Fact]
        public void FeatureHelpersTurnParseFilterPickAndDelay()
        {
            Fixture.Menu();
            var arrow = new GameObject("Arrow").transform;
            arrow.position = new Vector3(1, 1);
            foreach (var to in new[] { new Vector2(4, 5), new Vector2(-2, -3) })
            {
                arrow.localRotation = Quaternion.Euler(0, 0, arrow.position.Angle2D(to));
                var way = (to - (Vector2)arrow.position).normalized;
                Assert.Equal(way.x, arrow.up.x, 3);
                Assert.Equal(way.y, arrow.up.y, 3);
            }
            var red = Feature.HexToColor("#ff0012");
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
            Assert.Equal(10, fired);
            Host.Wait(0.4f);
            Assert.Equal(10, fired);
            Host.Wait(0.2f);
            Assert.Equal(11, fired);
        }

        [Fact]
        public void ExpFillsLevelsAndCarriesTheRest()
        {
            Fixture.Battle(0, () => Save.Instance.level = 2);
            var player = Player.Instance;
            var wolf = Prefab(EnemyClass.Wolf);
            Assert.Equal((440f, 440f), (Player.NeadExp(), player.DefaultStats.Exp));
            Assert.Equal(20 / 10 + 7, Player.EnemyExp(wolf));
            player.Stats.Exp = 0;
            Player.AddExp(wolf);
            Assert.Equal((9f, 9f), (player.Stats.Exp, Save.Instance.Exp));

            player.Stats.Exp = 440 + 560 + 25;
            Assert.Equal((4, 2), (Save.Instance.Level, Save.Instance.Pts));
            Assert.Equal((25f, 680f, 25f), (player.Stats.Exp, player.DefaultStats.Exp, Save.Instance.Exp));
            Assert.Equal("25 - 680", Fixture.Text("XpText"));

            Fixture.Battle(4);
            Fixture.Call(Fixture.GameController, "LevelDone");
            Assert.Equal((2, 2), (Save.Instance.Level, Save.Instance.Pts));
            player = Player.Instance;
            Assert.Equal((169f, 440f), (player.Stats.Exp, player.DefaultStats.Exp));
        }

        [Fact]
        public void DamageCritsSilverArrowsArmourAndThornmail()
        {
            Fixture.Battle(0, () =>
            {
                SetSkill(Skills.SilverArrows, 1);
                SetSkill(Skills.ArmoredVast, 1);
                SetSkill(Skills.Thornmail, 1);
            });
            var accuracy = GameData.Instance.GetPerk(Perks.Accuracy);
            accuracy.Params = new[] { 0f, 300, 0 };
            var wolf = Wolf();
            Shoot(wolf, 1, 4);
            Shoot(wolf, 2, 4);
            Assert.Equal(12f, wolf.Stats.Hp);
            Shoot(wolf, 3, 4);
            Assert.Equal(12f - 4 - 20 * 10 / 100, wolf.Stats.Hp);
            Assert.True(((ParticleSystem)Fixture.Get(Fixture.GameController, "WaveController.EnemyPool.SilverArrow")).isPlaying);
            foreach (var id in new[] { 4, 5 })
                Shoot(wolf, id, 1);
            Assert.Equal(6f - 1 - 1, wolf.Stats.Hp);
            Shoot(wolf, 6, 1);
            Assert.Equal(4f - 1 - 2, wolf.Stats.Hp);

            var other = Wolf();
            foreach (var id in new[] { 10, 12, 13 })
                Shoot(other, id, 1);
            Assert.Equal(17f, other.Stats.Hp);

            accuracy.Params = new[] { 100f, 300, 0 };
            var critical = Wolf();
            Shoot(critical, 20, 2);
            Assert.Equal(20f - 2 * 3, critical.Stats.Hp);

            var player = Player.Instance;
            var hp = player.Stats.Hp;
            player.GetDamage(50);
            Assert.Equal(hp - 50 + 5, player.Stats.Hp);

            var biter = Wolf();
            biter.Target = biter.transform.position;
            Fixture.Call(biter, "OnAttack");
            Assert.Equal(hp - 45 - 3, player.Stats.Hp);
            Assert.Equal(20f - 20 * 10 / 100, biter.Stats.Hp);
        }

        [Fact]
        public void TextPoolSpellsPrefixesWithItsSprites()
        {
            Fixture.Battle(0);
            var pool = Fixture.Get(Fixture.GameController, "TextPool");
            var nums = (Sprite[])Fixture.Get(pool, "Nums");
            var special = (Sprite[])Fixture.Get(pool, "SpecialSprites");
            SpriteRenderer[] Spell(string text) => ((Transform)Fixture.Call(pool, "GetFreeObject", text, Color.green, 30))
                .GetComponentsInChildren<SpriteRenderer>().Where(r => r.sprite != null).ToArray();
            var crit = Spell("Crit 25");
            Assert.Equal(new[] { nums[2], nums[5], special[0] }, crit.Select(r => r.sprite));
            Assert.True(crit[0].transform.position.x < crit[1].transform.position.x && crit[1].transform.position.x < crit[2].transform.position.x);
            Assert.All(crit, r => Assert.Equal(Color.green, r.color));
            Assert.Equal(new[] { special[1], nums[1], nums[5], special[2] }, Spell("+15").Select(r => r.sprite));
            Assert.Equal(new[] { nums[7], special[3] }, Spell("Magic7").Select(r => r.sprite));
            Assert.Equal(new[] { nums[3], nums[0], special[4] }, Spell("Druid30").Select(r => r.sprite));
            Assert.Equal(new[] { nums[4], nums[2] }, Spell("42").Select(r => r.sprite));
            Assert.Empty(Spell("Ignore 9"));
        }

        [Fact]
        public void EnemyPoolHandsBackReturnedEnemiesAndIsEmptyWhenAllAreOut()
        {
            Fixture.Battle(0);
            var waves = Fixture.Get(Fixture.GameController, "WaveController");
            var pool = Fixture.Get(waves, "EnemyPool");
            var all = (List<Enemy>)Fixture.Get(pool, "AllObjects");
            var inUse = (List<Enemy>)Fixture.Get(pool, "InUseObjects");
            var count = all.Count;
            var free = all.Except(inUse).ToList();
            Assert.Equal(free, free.Select(_ => Wolf()).ToList());
            Assert.Null(Fixture.Call(pool, "GetFreeObject"));

            var dead = free[0];
            dead.GetDamage(100);
            Fixture.Call(waves, "Pause");
            Host.Wait(0.6f);
            Assert.DoesNotContain(dead, inUse);
            Assert.Equal(new Vector3(-20, -20), dead.transform.position);
            Assert.Same(dead, Wolf());
            Assert.Equal((count, 20f, false), (all.Count, dead.Stats.Hp, dead.IsDeath));
            Assert.DoesNotContain(Wolf(), free);
            Assert.Equal(count + 1, all.Count);
        }

        [Fact]
        public void WaveControllerCountsItsMobsAndTheirScore()
        {
            Fixture.Battle(1);
            var waves = Fixture.Get(Fixture.GameController, "WaveController");
            Assert.Equal(5 + 3 + 2, (int)Fixture.Get(waves, "AllMobs"));
            Assert.Equal(8 * (20 / 10 + 7) + 2 * (30 / 10 + 5 * 7), (float)Fixture.Get(waves, "TotalScore"));
        }

        [Fact]
        public void AchievementsUnlockOnceAtTheirThresholdsAndColourTheirProgress()
        {
            var panel = SceneKit.Type("Menu.AchievementPanel");
            var unlocked = new List<Achievement>();
            Action<Achievement> record = unlocked.Add;
            var onAchievement = panel.GetEvent("OnAchievement");
            string Progress(Achievement a) => (string)Fixture.Call(panel, "GetProgress", a);
            try
            {
                Fixture.Menu(() =>
                {
                    onAchievement.AddEventHandler(null, record);
                    PlayerPrefs.SetInt(Save.AchiveKeyPrefix + Achievement.Kill100Enemy, 99);
                    Save.Instance.lastLevel = 10;
                });
                Assert.Equal(new[] { Achievement.Complete10Missions }, unlocked);
                Assert.Equal("<color=#5BF17E>10/10</color>", Progress(Achievement.Complete10Missions));
                Assert.Equal("<color=#EF6666>10/16</color>", Progress(Achievement.CompleteAllMissions));
                Assert.Equal("<color=#EF6666>99/100</color>", Progress(Achievement.Kill100Enemy));
                Assert.Equal((Color.gray, Color.white), (Fixture.Find<Image>("Achieve4").color, Fixture.Find<Image>("Achieve1").color));

                Fixture.Call(panel, "RegistrateDeath", EnemyClass.Golem, true, false, false);
                Fixture.Call(panel, "RegistrateDeath", EnemyClass.Wolf, false, true, false);
            }
            finally
            {
                onAchievement.RemoveEventHandler(null, record);
            }
            Assert.Equal(new[] { Achievement.Complete10Missions, Achievement.Kill100Enemy }, unlocked);
            Assert.Equal("<color=#5BF17E>101/100</color>", Progress(Achievement.Kill100Enemy));
            Assert.Equal("<color=#EF6666>1/200</color>", Progress(Achievement.Kill200Golems));
            Assert.Equal("<color=#EF6666>1/1000</color>", Progress(Achievement.Kill1000EnemiesWithArrows));
            Assert.Equal("<color=#EF6666>1/500</color>", Progress(Achievement.Kill500OpponentsFizSkill));
            Assert.Equal("<color=#EF6666>0/200</color>", Progress(Achievement.Kill200EnemiesWithMagic));
        }

        [Fact]
        public void RefinementIsFreeFirstThenCostsAThousandATime()
        {
            Fixture.Battle(0, () => Save.Instance.coin = 1500);
            var yes = Fixture.Find<Button>("RefineYes");
            Fixture.Run("click ResetBtn");
            Assert.Equal(("", true), (Fixture.Text("RefineCost"), yes.interactable));
            Fixture.Run("click RefineYes", "click ResetBtn");
            Assert.Equal((1500, "Cost: 1000", true), (Save.Instance.Coin, Fixture.Text("RefineCost"), yes.interactable));
            Fixture.Run("click RefineYes", "click ResetBtn");
            Assert.Equal((500, "Cost: 2000", false), (Save.Instance.Coin, Fixture.Text("RefineCost"), yes.interactable));
            Fixture.Run("click RefineYes");
            Assert.Equal((500, 2), (Save.Instance.Coin, PlayerPrefs.GetInt(Save.RefinementPrefix + false)));
        }

        [Fact]
        public void BillingGivesNothingUnpaidAndThePackOncePaid()
        {
            Fixture.Menu(() => Save.Instance.coin = 100);
            GoogleBillingManager.purchase(GoogleBillingManager.PURCHAS_2);
            GoogleBillingManager.purchase(GoogleBillingManager.PURCHAS_REMOVE_ADS);
            Assert.Equal((100, false), (Save.Instance.Coin, PlayerPrefs.HasKey("Ads")));
            AndroidInAppPurchaseManager.PayForTests = true;
            try
            {
                GoogleBillingManager.purchase(GoogleBillingManager.PURCHAS_2);
                GoogleBillingManager.purchase(GoogleBillingManager.PURCHAS_REMOVE_ADS);
            }
            finally
            {
                AndroidInAppPurchaseManager.PayForTests = false;
                AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Clear();
            }
            Assert.Equal((100 + 30000, 1), (Save.Instance.Coin, PlayerPrefs.GetInt("Ads")));
        }

        [Fact]
        public void AClosedMapElementDoesNothing()
        {
            Fixture.Menu(() => Save.Instance.lastLevel = 1);
            var loadLevel = SceneKit.Type("Menu.MenuController").GetField("LoadLevel");
            loadLevel.SetValue(null, 0);
            var element = (Component)((Array)Fixture.Get(Fixture.MenuController, "MenuUi.Elements")).GetValue(5);
            Assert.Equal(State.Close, Fixture.Get(element, "State"));
            Fixture.Call(element, "OnPointerEnter", new object[] { null });
            Fixture.Run("click Level5", "wait 0.5");
            Assert.Equal((false, 0, Vector3.one), (Fixture.Active("EnterWindow"), (int)loadLevel.GetValue(null), element.transform.GetChild(0).localScale));
        }

        [Fact]
        public void ASkillUsedWhileCoolingDownDoesNothing()
        {
            Fixture.Battle(0);
            var gameUi = Fixture.Get(Fixture.GameController, "GameUi");
            var hider = ((Image[])Fixture.Get(gameUi, "Hiders"))[0];
            var selecter = ((Image[])Fixture.Get(gameUi, "Selecter"))[0];
            var queue = (Queue<Skills>)Fixture.Get(Player.Instance, "_skills");
            Fixture.Run("click Skill0");
            Assert.Equal((true, 1), (selecter.enabled, queue.Count));
            Assert.True(Fixture.Until(() => hider.fillAmount > 0, 3));
            Fixture.Run("click Skill0");
            Assert.Equal((false, 0), (selecter.enabled, queue.Count));
            Assert.True(Fixture.Until(() => hider.fillAmount <= 0, 9));
            Fixture.Run("click Skill0");
            Assert.Equal((true, 1), (selecter.enabled, queue.Count));
        }

        // helpers

        private static Save ReadSave()
        {
            return JsonUtility.FromJson<Save>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "SaveData")));
        }

        private static void SetSkill(Skills skill, int level)
        {
            Save.Instance.PlayerSkills.Find(s => s.Id == skill).Level = level;
        }

        private static object Pool() => Fixture.Get(Fixture.GameController, "WaveController.EnemyPool");

        private static Enemy Prefab(EnemyClass type) => (Enemy)Fixture.Call(Pool(), "GetObject", type);

        private static Enemy Wolf() => (Enemy)Fixture.Call(Pool(), "GetFreeObject", EnemyClass.Wolf);

        // A player's arrow of that id and force flown into the enemy.
        private static void Shoot(Enemy enemy, int id, float force)
        {
            var arrow = Player.Instance.GetFreeObject();
            SceneKit.Set(arrow, ("Id", id));
            arrow.Stats.Force = force;
            arrow.PlayOn(enemy.transform.position);
            Fixture.Call(enemy, "OnTriggerEnter2D", arrow.GetComponent<Collider2D>());
        }
    }
}
