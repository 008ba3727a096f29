/*
 * Runs one battle level. GameInitor wires the player, UI, pools, the map and wave data chosen by
 * MenuController.LoadLevel, and a handler that spawns the next wave each time a wave ends.
 * GameStart spawns the first wave and mirrors the saved sound and music settings. The battle ends
 * through GameCompleat: the player's death counts as a loss, and running out of waves counts as a
 * win. GameCompleat pays out gold, saves, and stops the game loop. TytorPause is the single switch
 * that pauses or resumes the waves, schedule, stun effects and player together.
 */
using System;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.Game;
using Assets._Scripts.Game.AttackObjects;
using Assets._Scripts.Game.Enemies;
using Assets._Scripts.Game.UI;
using Assets._Scripts.Menu;
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets._Scripts.Game
{
    internal class GameController : All.Abstract.GameController
    {
        public WaveController WaveController;
        public Schedule Schedule;
        public GameUi GameUi;
        public CameraScaler CameraScaler;
        public TextPool TextPool;
        public StanEffectPool StanEffectPool;
        public LevelMap[] Maps;
        public TextAsset[] Datas;
        public Vector3 GameFild = new Vector3(0, 4);
        public int MonserKilled;
        public int DamageDone;
        public int Gold;
        public RectTransform BlockPos;
        /// <summary>
        /// Holds the id returned when the level-up follow-up is scheduled.
        /// </summary>
        public int? LevelUpScheduleId;

        public AudioSource[] MusicSources;
        public AudioSource[] SoundSources;

        public static GameController Instance { get; private set; }

        protected override void GameStart()
        {
            WaveController.SpawnWave();
            // Applies the saved settings once before subscribing, so the sources match from the
            // start.
            OnSoundEnableChange(Save.Instance.IsSound);
            OnMusicEnableChange(Save.Instance.IsMusic);
            Save.Instance.OnSoundSwithChange += OnSoundEnableChange;
            Save.Instance.OnMusicSwithChange += OnMusicEnableChange;
        }

        private void OnDestroy()
        {
            // Removes the handlers added in GameStart, so Save events stop calling into a
            // destroyed controller.
            Save.Instance.OnSoundSwithChange -= OnSoundEnableChange;
            Save.Instance.OnMusicSwithChange -= OnMusicEnableChange;
        }

        private void OnSoundEnableChange(bool enable)
        {
            foreach (var source in SoundSources)
            {
                source.enabled = enable;
            }
        }

        private void OnMusicEnableChange(bool enable)
        {
            foreach (var source in MusicSources)
            {
                source.enabled = enable;
            }
        }

        protected override void ButtonInitor()
        {
            //buttomInitor
        }

        protected override void SelectebleInit()
        {
            //selectebleInit
        }
        [ContextMenu("DeletAllKey")]
        public void DeletAllKey()
        {
            PlayerPrefs.DeleteAll();
        }

        protected override void GameInitor()
        {
            // Instance is set before anything else, since enemies such as Shaman reach the pool
            // through it.
            Instance = this;
            GetComponent<ClickEffectPool>().Init();
            TextPool.Init();
            var player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();

            player.Init(
                () => GameCompleat(false),
                null);

            GameUi.Init();

            player.Stats.OnExpChange += exp =>
            {
                // Nothing happens until experience reaches the current threshold.
                if (exp < player.DefaultStats.Exp)
                    return;

                // The threshold is read before ResetNeadExp, so the leftover experience is
                // measured against the level just reached.
                var needExp = player.DefaultStats.Exp;
                Save.Instance.Level++;
                Save.Instance.Pts++;
                player.ResetNeadExp();
                player.Stats.Exp -= needExp;
                Save.Instance.SaveProgress();
                Player.Instance.LevelUp.Play(true);
                GameUi.SkillBtnAnimator.enabled = true;
                GameUi.SkillBtnParticleSystem.Play(true);
                GameUi.PlayerStatsForceExpChange(player.Stats.Exp);

                // Waits for the level-up particle effect to finish, then opens the skills panel
                // and shows tutorial pop-ups on level 1 or on load level 2.
                LevelUpScheduleId = Schedule.Registrate(Player.Instance.LevelUp.main.duration, new Action(() =>
                {
                    GameUi.OnSkillsBtn_Click();
                    if (Save.Instance.Level == 1)
                        GameUi.Tytor.ShowSkillPopUp();

                    if (MenuController.LoadLevel == 2)
                    {
                        GameUi.Tytor.ShowMageSkillPopUp();
                    }
                }
                ));
            };

            player.Target = -player.transform.position;
            // The player's first attack comes after 1 second, and the first-skill hint after 14
            // seconds.
            Schedule.Registrate(1f, new Action(player.Attack));
            Schedule.Registrate(14f, new Action(GameUi.Tytor.ShowFirstSkill));
            // LoadLevel indexes both Datas and Maps, so the two arrays must line up.
            WaveController.Data = Datas[MenuController.LoadLevel];
            CameraScaler.Renderer = Instantiate(Maps[MenuController.LoadLevel], Vector3.zero, Quaternion.identity).GroundRenderer;

            CameraScaler.Init();

            WaveController.OnSpawnEnd += () =>
            {
                // When SpawnWave reports no wave left, the level counts as won.
                if (!WaveController.SpawnWave())
                    GameCompleat(true);
            };

            StanEffectPool.Init();
            WaveController.Init();
        }

        protected override void PlaginInitor()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public void LevelDone()
        {
            WaveController.Pause();

            float totalScore = WaveController.TotalScore;
            float needScore;
            // Turns leftover score into levels; with NeadExp at 100, a score of 250 gives two
            // levels and 50 experience. The comparison is strict, so a score exactly equal to the
            // threshold stays as experience.
            while (totalScore > (needScore = Player.NeadExp()))
            {
                totalScore -= needScore;
                Save.Instance.Level++;
                Save.Instance.Pts++;
            }

            Player.Instance.ResetNeadExp();
            Player.Instance.Stats.Exp = totalScore;
            GameCompleat(true);
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
                Feature.Invoke(null, CameraScaler.Init);
        }

        private void OnApplicationPause(bool pause)
        {
            if (!pause)
                Feature.Invoke(null, CameraScaler.Init);
        }

        protected void GameCompleat(bool isWin)
        {
            GameCompleat();
            if (isWin)
            {
                Analytics.BattleStats(MenuController.LoadLevel, Save.Instance.PlayerSkills.Where(skill => skill.Level > 0).Select(skill => skill.Id), true);
                // Win pay is (level + 1) × 1500 × economy perk % / 100, with a 1.5× bonus on the
                // latest unlocked level. For level 0 with a perk of 100, that is 1 × 1500 × 100 /
                // 100 × 1.5 = 2250.
                Gold = (int)((MenuController.LoadLevel + 1) * 1500 * GameData.Instance.GetPerkParams(Perks.Economy)[0] / 100 * (MenuController.LoadLevel == Save.Instance.LastLevel ? 1.5f : 1));
                // Unlocks the next level only when the latest unlocked level is beaten.
                Save.Instance.LastLevel = MenuController.LoadLevel == Save.Instance.LastLevel ? MenuController.LoadLevel + 1 : Save.Instance.LastLevel;
                GameUi.Win();
            }
            else
            {
                Analytics.BattleStats(MenuController.LoadLevel, Save.Instance.PlayerSkills.Where(skill => skill.Level > 0).Select(skill => skill.Id), false);
                // Loss pay scales with the share of monsters killed. At level 1 with a perk of 100
                // and 10 of 40 killed, it is 2 × 750 × 100 / 100 × 10 / 40 = 375.
                Gold = (int)((MenuController.LoadLevel + 1) * 750 * GameData.Instance.GetPerkParams(Perks.Economy)[0] / 100 * MonserKilled / WaveController.AllMobs);
                GameUi.Lose();
            }
            Save.Instance.Coin += Gold;
            Save.Instance.SaveProgress();

            // Invoke finds AdWait by its name, so renaming that method breaks the ad call.
            Invoke("AdWait", 3.5f);
        }

        private void AdWait()
        {
            GoogleAdMobManager.GetInstance().ShowInterstitialAd();
        }

        protected override void GameCompleat()
        {
            MusicSources[0].enabled = false;
            // The game is disabled right away and again 0.1 seconds later, and only then are the
            // schedule and wave spawning shut off.
            Feature.Invoke(null, () => GameEnable(false));
            Feature.Invoke(0.1f, () =>
            {
                GameEnable(false);
                Schedule.enabled = false;
                WaveController.StopAllCoroutines();
                WaveController.enabled = false;
            });
        }

        private bool _isPause;

        public bool TytorPause
        {
            get { return _isPause; }

            set
            {
                _isPause = value;
                // The static ranged-fighter flag is changed along with the instance flag, so
                // pooled ranged fighters follow the same pause.
                RangedFighter.IsPoolPause = value;
                if (_isPause)
                {
                    StanEffectPool.Pause();
                    WaveController.Pause();
                    Schedule.Pause();
                    Player.Instance.Pause();
                }
                else
                {
                    StanEffectPool.Restore();
                    WaveController.Restore();
                    Schedule.Restore();
                    Player.Instance.Restore();
                }
            }
        }

        public override void GameEnable(bool enable)
        {
            if (enable)
                GameUi.Restore();
            else
                GameUi.Pause();

            // UI state is switched first, then the rest of the game pauses when enable is false.
            TytorPause = !enable;
        }

        private void FixedUpdate()
        {
            // Sprite ordering is skipped while paused.
            if (_isPause)
                return;

            Enemy.Sort();

            foreach (var attackObject in Player.Instance.InUseObjects)
            {
                // For each arrow, the loop does not stop at the first match, so the last enemy
                // below it in OrderList sets its order. With enemies at indices 1 and 3 below the
                // arrow, the order becomes 150.
                if (attackObject is Arrow)
                    for (int i = 0; i < Enemy.OrderList.Count; i++)
                    {
                        Character enemy = Enemy.OrderList[i];
                        if (enemy.transform.position.y < attackObject.transform.position.y)
                        {
                            attackObject.GetComponent<SpriteRenderer>().sortingOrder = i * 50;
                        }
                    }
            }
        }
    }
}
