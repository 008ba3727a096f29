/*
 * Runs the level-select menu. Start sets up game data and pools, gives each map element a done,
 * open or closed state from the save's last level, and makes a click store that level and show the
 * entry panel. It also mirrors the save's coin and level counts through its events and checks the
 * published version. AddCoins and AddExp fly pooled objects to the counters and credit the save
 * only when they land, and AddExp turns surplus experience into levels and points. Instance is set
 * in Awake so these calls and the static achievement handler can reach the live menu.
 */
using System;
using System.Collections;
using Assets._Scripts.Game;
using Assets._Scripts.Game.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace Assets._Scripts.Menu
{
    class MenuController : MonoBehaviour
    {
        public static int LoadLevel;
        public static MenuController Instance { get; private set; }

        public MenuUi MenuUi;
        public string VersionUrl;
        public CoinPool CoinPool;
        public ExpParticlePool ExpParticlePool;
        public AchievementPanel AchievementPanel;
        public EnterPanel EnterPanel;
        public ErrorPanel ErrorPanel;
        public Tytor Tytor;
        [SerializeField]
        private float _flyTime = 0.7f;
        [SerializeField]
        private int _coinsPerBonus = 5;

        private void Awake()
        {
            // Set in Awake, ahead of every Start, and never cleared, so after the menu's scene is
            // gone it still refers to the destroyed object.
            Instance = this;
        }

        private void Start()
        {
            new GameData().Init();
            CoinPool.Init();
            ExpParticlePool.Init();
            // Removing the handler first keeps it subscribed at most once if Start runs again, for
            // example when the menu is loaded anew.
            AchievementPanel.OnAchievement -= ShowAchievement;
            AchievementPanel.OnAchievement += ShowAchievement;
            AchievementPanel.Init();

            var lastLevel = Save.Instance.LastLevel;
            for (var i = 0; i < MenuUi.Elements.Length; i++)
            {
                // A copy for each pass, because the lambda would otherwise capture the shared i
                // and see its final value.
                var level = i;
                // With lastLevel 2, elements 0 and 1 are Done, 2 is Open, and 3 and on are Closed.
                MenuUi.Elements[i].SetState(i < lastLevel ? State.Done : i == lastLevel ? State.Open : State.Close);
                MenuUi.Elements[i].OnClick += element =>
                {
                    LoadLevel = level;
                    EnterPanel.Show();
                };
            }

            // Fills the labels with the current values before the subscriptions below take over.
            OnCoinCountChange(Save.Instance.Coin);
            OnLevelChange(Save.Instance.Level);
            Save.Instance.OnCoinCountChange += OnCoinCountChange;
            Save.Instance.OnLevelChange += OnLevelChange;

            if (lastLevel < MenuUi.Elements.Length)
                Tytor.ShowNextLevel();

            // Hiding the connection error panel retries the version check.
            GetComponent<ConnectionErrorPanel>().OnHide += () => StartCoroutine(CheckVersion());
            StartCoroutine(CheckVersion());
        }

        private void OnDestroy()
        {
            Save.Instance.OnCoinCountChange -= OnCoinCountChange;
            Save.Instance.OnLevelChange -= OnLevelChange;
        }

        private static void ShowAchievement(Achievement achievement)
        {
            // Reaches the menu through Instance, and returns when there is no live menu or when
            // the achievement is missing from AchiveNames.
            if (!Instance || !AchievementPanel.AchiveNames.ContainsKey(achievement))
                return;
            var sprite = Instance.AchievementPanel.Achievements[(int)achievement].GetComponent<Image>().sprite;
            Instance.MenuUi.AchivePopup.Show(achievement, sprite);
        }

        private void OnCoinCountChange(int coin)
        {
            MenuUi.CoinText.text = coin.ToString();
        }

        private void OnLevelChange(int level)
        {
            MenuUi.LevelText.text = level.ToString();
        }

        private IEnumerator CheckVersion()
        {
            using var www = new WWW(VersionUrl);
            yield return www;
            // A failed download shows the connection panel. A reply that parses to a higher
            // version than Application.version, such as "1.3" against "1.2", shows ErrorPanel.
            // Text that does not parse shows nothing.
            if (www.error != null)
                GetComponent<ConnectionErrorPanel>().Show();
            else if (Version.TryParse(www.text.Trim(), out var version) && version > new Version(Application.version))
                ErrorPanel.Show();
        }

        public void AddCoins(Vector3 from, int coins)
        {
            var flying = CoinPool.GetFreeObjects(_coinsPerBonus);
            for (var i = 0; flying.MoveNext(); i++)
            {
                var coin = flying.Current;
                // Only the coin with index _coinsPerBonus - 1 credits the whole amount. With 5
                // coins the delays run from 0 to 0.4 s, so with a 0.7 s flight that coin lands
                // last, at 1.1 s.
                var isLast = i == _coinsPerBonus - 1;
                coin.position = from;
                coin.DOMove(MenuUi.CoinTarget.position, _flyTime).SetDelay(i * 0.1f).OnComplete(() =>
                {
                    CoinPool.ReturnObject(coin);
                    if (isLast)
                        Save.Instance.Coin += coins;
                });
            }
        }

        public void AddExp(Vector3 from, int xp)
        {
            var particle = ExpParticlePool.GetFreeObject();
            particle.position = from;
            particle.DOMove(MenuUi.ExpTarget.position, _flyTime).OnComplete(() =>
            {
                ExpParticlePool.ReturnObject(particle);
                var save = Save.Instance;
                save.Exp += xp;
                // Converts surplus experience into levels: Exp 90 plus 30 with NeadExp 100 leaves
                // Exp 20 with Level and Pts each up by one. The loop allows several levels at
                // once, and the progress is saved after it.
                while (save.Exp >= Player.NeadExp())
                {
                    save.Exp -= Player.NeadExp();
                    save.Level++;
                    save.Pts++;
                }
                save.SaveProgress();
            });
        }
    }
}
