/*
 * Drives the in-game HUD with DOTween animations: HP and XP bars, skill buttons with cooldown
 * overlays, wave progress markers, and the pause menu, level-up, win and lose panels. Init has to
 * run first, because it caches the graphics that Pause and Restore fade, subscribes to player stat
 * events and skill selection, and sets each skill slot from the save. Each skill slot is the skill
 * id divided by three, and that slot index is shared across the Hiders, Selecter, GraySkills,
 * Blicks, Enabled and Timers arrays. ShowPanel dims the game and disables GameController, and
 * HidePanel fades the dimmer back and re-enables it, then applies a deferred skill-panel refresh
 * when UpdateSkill is set.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Menu;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets._Scripts.Game.UI
{
    class GameUi : MonoBehaviour, IInitializable, IPauseble
    {
        /// <summary>
        /// Activated by ToMapBtn_Click while the Menu scene loads in the background.
        /// </summary>
        public GameObject Preloder;
        /// <summary>
        /// Seconds the lagging HP/XP mask bars wait on the game schedule before catching up to the
        /// real value.
        /// </summary>
        [Range(0.1f, 2f)]
        public float Delay = 1f;
        /// <summary>
        /// Duration of the mask bars' catch-up tween once Delay has elapsed.
        /// </summary>
        [Range(0.1f, 2f)]
        public float HideTime = 0.6f;
        /// <summary>
        /// When true, ShowGame calls UpdateSkillPanel after the dimmer has faded out, then clears
        /// the flag so the refresh runs once.
        /// </summary>
        public bool UpdateSkill { get; set; }
        /// <summary>
        /// Each main bar jumps in 0.1s while its mask follows later, so a change leaves a trailing
        /// segment. Hider is the full-screen dimmer, and WavePanel is the banner that WaveShow
        /// fills.
        /// </summary>
        public Image PlayerHp,
                     PlayerHpMask,
                     PlayerXp,
                     PlayerXpMask,
                     Hider,
                     WavePanel;
        public Text HpText,
                    XpText,
                    WaveText,
                    LevelText;
        /// <summary>
        /// Indexed by skill slot (skill id / 3). InitSkillPanel walks slots 0 to 8, so each array
        /// needs at least nine entries.
        /// </summary>
        public Image[] Hiders,
                       Selecter,
                       GraySkills,
                       Blicks,
                       Enabled;
        public Text[] Timers;
        /// <summary>
        /// Used as the menu-button slide time, the pause fade time and the wait before
        /// LevelUpPanel.Hide.
        /// </summary>
        public float Speed = 0.6f;
        public RectTransform MenuPanel;
        public LevelUpPanel LevelUpPanel;
        public SkillPopup SkillPopup;
        public EndPanel WinPanel, LosePanel;
        public Tytor Tytor;
        /// <summary>
        /// Roots whose MaskableGraphic children are collected in Init and faded by Pause and
        /// Restore.
        /// </summary>
        public Transform[] HideGraphic;
        public LikePanel LikePanel;
        public ParticleSystem SkillBtnParticleSystem;
        public Animator SkillBtnAnimator;
        /// <summary>
        /// Four wave markers; SetWaveCount assumes exactly four and hides the unused ones.
        /// </summary>
        public RectTransform[] WavaObjs;
        public Image[] WaveImages;
        public AudioSource EndAudioSource;
        public AudioClip WinClip;
        public AudioClip LoseClip;

        /// <summary>
        /// Tutorial arrow for the Volley skill, shown only when MenuController.LoadLevel is above 0
        /// and below 3.
        /// </summary>
        public GameObject villey_arrow_tutor;

        [SerializeField]
        private RectTransform[] MenuBtnsLeft;
        [SerializeField]
        private RectTransform[] MenuBtnsRight;
        [SerializeField]
        private GameObject SoundOn, SoundOff, MusicOn, MusicOff, VibroOn, VibroOff;

        private System.Collections.Generic.List<MaskableGraphic> _graphics;
        private bool _isWin;
        /// <summary>
        /// Id of the pending mask catch-up callback. While it is set, further HP changes register
        /// no new callback, so rapid hits share one delayed catch-up.
        /// </summary>
        private int? _hpSchedule;
        private int? _xpSchedule;
        /// <summary>
        /// Non-null while the wave-complete pop animation plays, which keeps SetWaveProgress from
        /// starting a second one.
        /// </summary>
        private Sequence _waveProgressSequence;

        public void Init()
        {
            if (MenuController.LoadLevel > 0 && MenuController.LoadLevel < 3)
                villey_arrow_tutor.SetActive(true);

            _graphics = new System.Collections.Generic.List<MaskableGraphic>();
            foreach (var graphic in HideGraphic)
                _graphics.AddRange(graphic.GetComponentsInChildren<MaskableGraphic>());

            LevelUpPanel.Init();
            SkillPopup.Init();
            // Applies the current HP once so the bar is right before any change event arrives.
            PlayerStats_OnHpChange(Player.Instance.Stats.Hp);
            Player.Instance.Stats.OnHpChange += PlayerStats_OnHpChange;
            Player.Instance.Stats.OnExpChange += PlayerStats_OnExpChange;
            // Sets both XP bars instantly, with no lag segment, at startup.
            PlayerStatsForceExpChange(Player.Instance.Stats.Exp);
            InitSkillPanel();
            foreach (var image in Selecter)
                image.enabled = false;
            UiSkillElement.OnSelect += OnSkillSelect;
            MusicEnable(Save.Instance.IsMusic);
            SoundEnable(Save.Instance.IsSound);
            VibroEnable(Save.Instance.IsVibro);
            // Unspent skill points make the skills button pulse and emit particles.
            if (Save.Instance.Pts > 0)
            {
                SkillBtnAnimator.enabled = true;
                SkillBtnParticleSystem.Play();
            }

            LevelText.text = Save.Instance.Level.ToString();
        }

        /// <summary>
        /// Removes the static OnSelect handler so a destroyed HUD is not called after a scene
        /// reload.
        /// </summary>
        void OnDestroy()
        {
            UiSkillElement.OnSelect -= OnSkillSelect;
        }

        private void OnSkillSelect(Skills skill)
        {
            SkillPopup.Show(skill);
        }

        /// <summary>
        /// For slot i it looks up the saved skill with id i*3 (slot 2 checks id 6). A level above
        /// zero unlocks the slot by clearing its overlay, gray cover and locked marker.
        /// </summary>
        private void InitSkillPanel()
        {
            for (var i = 0; i < 9; i++)
                if (Save.Instance.PlayerSkills.Find( skill => (int)skill.Id == i * 3).Level > 0)
                {
                    Hiders[i].fillAmount = 0;
                    Enabled[i].enabled = false;
                    GraySkills[i].enabled = false;
                }
        }

       /// <summary>
       /// Takes a raw skill id and acts only when the slot's cooldown overlay is empty.
       /// Player.UseSkill may return a previously selected skill, whose highlight is then cleared.
       /// </summary>
       public void UseSkill(int skill)
        {
            if (Hiders[skill/3].fillAmount <= 0)
            {
                Selecter[skill / 3].enabled = true;
                var replaceSkill = Player.Instance.UseSkill((Skills)skill);
                if (replaceSkill != null)
                    Selecter[(int)replaceSkill/3].enabled = false;
            }
        }

        /// <summary>
        /// Shifts the visible markers sideways and hides the rest. For example, with markers 100
        /// wide and count 2, offset = 2*100 - 100/2 = 150, so markers 0 and 1 move 150 right and 2
        /// and 3 are hidden. A count of 4 leaves the layout unchanged.
        /// </summary>
        public void SetWaveCount(int count)
        {
            if (count == 4)
                return;
            var offset = (4 - count)*WavaObjs[0].sizeDelta.x - WavaObjs[0].sizeDelta.x/2;
            for (var i = 0; i < count; i++)
                WavaObjs[i].anchoredPosition += new Vector2(offset, 0);
            for (var i = count; i < 4; i++)
                WavaObjs[i].gameObject.SetActive(false);
        }

        /// <summary>
        /// The pop animation starts only when the wave is full, no pooled enemy is still in use and
        /// no pop is already running.
        /// </summary>
        public void SetWaveProgress(int wave, float progress)
        {
            WaveImages[wave].fillAmount = progress;
            if (progress >= 1 && _waveProgressSequence == null && WaveController.Instance.EnemyPool.InUseObjects.Count == 0)
            {
                // Saved before the image jumps to the world origin, so the second step can fly it
                // back to its slot.
                var initialWaveImagePosition = WaveImages[wave].rectTransform.anchoredPosition;
                WaveImages[wave].transform.position = Vector3.zero;
                WaveImages[wave].transform.localScale = new Vector3(1f, 1f);
                _waveProgressSequence = DOTween.Sequence();
                _waveProgressSequence.Append(WaveImages[wave].transform.DOScale(new Vector3(3f,3f), 0.7f).SetEase(Ease.OutQuad));
                _waveProgressSequence.Append(WaveImages[wave].rectTransform.DOAnchorPos(initialWaveImagePosition, 0.5f));
                // Join runs the shrink back to 1x alongside the 0.5s return move, after the 0.7s
                // grow to 3x.
                _waveProgressSequence.Join(WaveImages[wave].transform.DOScale(new Vector3(1f, 1f), 0.5f).SetEase(Ease.OutQuad));
                _waveProgressSequence.OnComplete(()=>
                {
                    // Clearing the field lets the next wave play its own pop.
                    _waveProgressSequence = null;
                });
            }
        }

        public void OnSkillsBtn_Click()
        {
            SkillBtnAnimator.enabled = false;
            SkillBtnParticleSystem.Stop();
            // Cancels any level-up callback still pending on the game schedule and clears its id
            // before the panel is opened here.
            if (GameController.Instance.LevelUpScheduleId != null)
            {
                GameController.Instance.Schedule.Cancel(GameController.Instance.LevelUpScheduleId.Value);
                GameController.Instance.LevelUpScheduleId = null;
            }
            LevelUpPanel.Show();
            ShowPanel(LevelUpPanel.Panel);
        }

        public void ResetSkillsBtn_Click()
        {
            UiSkillElement.ResetSkills();
        }

        public void OnSkillsCloseBtn_Click()
        {
            HidePanel(LevelUpPanel.Panel);
            // Hide waits Speed seconds so the fade started by HidePanel can be seen first.
            Feature.Invoke(Speed, LevelUpPanel.Hide);
        }

        /// <summary>
        /// Starts a slot's cooldown by greying it, filling the overlay to 1 and tweening it
        /// linearly to 0 over the cooldown time.
        /// </summary>
        public void SkillCooldown(Skills skill)
        {
            if (MenuController.LoadLevel > 0 && MenuController.LoadLevel < 3 && skill == Skills.Volley)
                villey_arrow_tutor.SetActive(false);

            Blicks[(int) skill/3].enabled = false;
            var hider = Hiders[(int)skill/3];
            Selecter[(int) skill/3].enabled = false;
            var graySkill = GraySkills[(int) skill/3];
            // Completing any running gray fade first lets its OnComplete disable the image before
            // it is re-enabled here, not after.
            graySkill.DOKill(true);
            graySkill.enabled = true;
            graySkill.color = new Color(1, 1, 1, 1);
            hider.fillAmount = 1;
            hider.enabled = true;
            var cooldown = GameData.Instance.GetSkill(skill).Cooldown;
            // Reductions are percentages and compound for Mage. For example, a base of 10 with
            // Sorcery 20 gives 8, and Wisdom 10 then gives 7.2, shown as 7.
            switch (GameData.Instance.GetTree(skill))
            {
                case SkillTree.Ranger:
                    cooldown -= cooldown*GameData.Instance.GetSkillParams(Skills.QuickDraw)[0]/100;                 
                    break;
                case SkillTree.Mage:
                    cooldown -= cooldown*GameData.Instance.GetSkillParams(Skills.Sorcery)[0]/100;
                    cooldown -= cooldown * GameData.Instance.GetPerkParams(Perks.Wisdom)[0] / 100;
                    break;
                case SkillTree.Druid:
                    cooldown -= cooldown*GameData.Instance.GetSkillParams(Skills.Focus)[0]/100;
                    break;
            }
            Timers[(int) skill/3].enabled = true;
            Timers[(int) skill/3].text = ((int)cooldown).ToString();
            // The countdown text reads the schedule clock, while the overlay runs on DOTween time.
            var targetTime = GameController.Instance.Schedule.Time + cooldown;
            hider.DOFillAmount(0, cooldown)
                .OnComplete(() =>
                {
                    if (MenuController.LoadLevel > 0 && MenuController.LoadLevel < 3 && skill == Skills.Volley)
                        villey_arrow_tutor.SetActive(true);

                    hider.enabled = false;
                    Blicks[(int)skill / 3].enabled = true;
                    Blicks[(int)skill / 3].rectTransform.anchoredPosition = new Vector2(-77, -77);
                    Blicks[(int)skill / 3].rectTransform.DOAnchorPos(new Vector2(77, 77), 1f);
                    graySkill.DOFade(0, 0.1f)
                        .OnComplete(()=>graySkill.enabled = false);
                    Timers[(int) skill/3].enabled = false;
                })
                .SetEase(Ease.Linear)
                .OnUpdate(() =>
                {
                    Timers[(int) skill/3].text = ((int) (targetTime - GameController.Instance.Schedule.Time)).ToString();
                });
        }

        /// <summary>
        /// Resets a slot to ready at once. The tutorial check runs before the id filter, so a
        /// non-multiple-of-three id can still show the arrow.
        /// </summary>
        public void SkillUpdate(Skills skill)
        {
            if (MenuController.LoadLevel > 0 && MenuController.LoadLevel < 3 && skill == Skills.Volley)
                villey_arrow_tutor.SetActive(true);

            if ((int) skill % 3 != 0)
                return;
            var hider = Hiders[(int) skill/3];
            Enabled[(int) skill/3].enabled = false;
            // Killing without completing skips the cooldown tween's OnComplete, so the longer
            // blick sweep does not replay.
            hider.DOKill();
            Selecter[(int) skill/3].enabled = false;
            var graySkill = GraySkills[(int) skill/3];
            graySkill.DOKill(true);
            graySkill.enabled = false;
            graySkill.color = new Color(1, 1, 1, 0);
            Blicks[(int) skill/3].enabled = true;
            Blicks[(int)skill / 3].rectTransform.anchoredPosition = new Vector2(-77, -77);
            Blicks[(int)skill / 3].rectTransform.DOAnchorPos(new Vector2(77, 77), 0.3f);
            hider.fillAmount = 0;
            hider.enabled = false;
            Timers[(int) skill/3].enabled = false;
        }

        /// <summary>
        /// Relocks every slot whose saved level is zero: full overlay, gray cover, blick parked
        /// off-corner, timer hidden. Slots above zero are left as they are.
        /// </summary>
        public void UpdateSkillPanel()
        {
            foreach (var saveSkill in Save.Instance.PlayerSkills)
            {
                if ((int) saveSkill.Id%3 != 0)
                    continue;
                if (saveSkill.Level == 0)
                {
                    var i = (int) saveSkill.Id/3;
                    Hiders[i].DOKill();
                    Hiders[i].fillAmount = 1;
                    Hiders[i].enabled = true;
                    Hiders[i].DOFade(1, 0.3f);
                    Blicks[i].enabled = false;
                    Blicks[i].rectTransform.anchoredPosition = new Vector2(-77, -77);
                    Enabled[i].enabled = false;
                    GraySkills[i].DOKill();
                    GraySkills[i].enabled = true;
                    GraySkills[i].color = new Color(1, 1, 1, 1);
                    Timers[i].enabled = false;
                }
            }
        }

        public void OnMenuBtn_Click()
        {
            MenuPanel.gameObject.SetActive(true);
            ShowPanel(MenuPanel);
            foreach (var rect in MenuBtnsLeft)
            {
                // Buttons start 1300 off-screen, overshoot to 50 past their spot in Speed seconds,
                // then settle at 0 in a third of that.
                rect.anchoredPosition = new Vector2(-1300f, rect.anchoredPosition.y);
                rect.DOAnchorPosX(50, Speed)
                   .OnComplete(() =>
                   {
                       rect.DOAnchorPosX(0, Speed/3);
                   });
            }
            foreach (var rect in MenuBtnsRight)
            {
                rect.anchoredPosition = new Vector2(1300f, rect.anchoredPosition.y);
                rect.DOAnchorPosX(-50, Speed)
                   .OnComplete(() =>
                   {
                       rect.DOAnchorPosX(0, Speed / 3);
                   });
            }
        }

        public void ResumeBtn_Click()
        {
            HidePanel(MenuPanel);
            // The 0.3s wait matches HidePanel's fade before the menu is deactivated.
            Feature.Invoke(0.3f, () => { MenuPanel.gameObject.SetActive(false); });
        }

        public void RestartBtn_Click()
        {
            // Reloads the active scene by name.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        public void ToMapBtn_Click()
        {
            MenuPanel.gameObject.SetActive(false);
            WinPanel.Panel.gameObject.SetActive(false);
            LosePanel.Panel.gameObject.SetActive(false);
            Preloder.SetActive(true);
            LikePanel.Hide();
            var ao = SceneManager.LoadSceneAsync("Menu");
            // Scene activation is held back for 2 seconds, so the preloader stays visible at least
            // that long.
            ao.allowSceneActivation = false;
            Feature.Invoke(2f, () => { ao.allowSceneActivation = true; });
        }

        public void MusicEnable(bool enable)
        {
            // Stores the flag in Save and shows the matching on or off icon; the sound and
            // vibration toggles below work the same way.
            Save.Instance.IsMusic = enable;
            MusicOn.SetActive(enable);
            MusicOff.SetActive(!enable);
        }

        public void SoundEnable(bool enable)
        {
            Save.Instance.IsSound = enable;
            SoundOn.SetActive(enable);
            SoundOff.SetActive(!enable);
        }

        public void VibroEnable(bool enable)
        {
            Save.Instance.IsVibro = enable;
            VibroOn.SetActive(enable);
            VibroOff.SetActive(!enable);
        }

        public void EndBtn()
        {
            WinPanel.Hide();
            LosePanel.Hide();
            // A win on level 4 shows LikePanel instead of returning to the map.
            if (MenuController.LoadLevel == 4 && _isWin)
                LikePanel.Show();
            else ToMapBtn_Click();
        }

        /// <summary>
        /// Dims the game, then fades every graphic under the panel to full opacity over 0.3s.
        /// </summary>
        public void ShowPanel(RectTransform panel)
        {
            HideGame();
            var graphics = panel.GetComponentsInChildren<MaskableGraphic>();
            foreach (var graphic in graphics)
            {
                graphic.DOFade(1, 0.3f);
            }
        }

        public void HidePanel(RectTransform panel)
        {
            ShowGame();
            var graphics = panel.GetComponentsInChildren<MaskableGraphic>();
            foreach (var graphic in graphics)
            {
                graphic.DOFade(0, 0.3f);
            }
        }

        void HideGame()
        {
            // The game is disabled straight away, before the dimmer finishes fading in.
            GameController.Instance.GameEnable(false);
            Hider.gameObject.SetActive(true);
            Hider.DOFade(1, 0.4f);
        }
        void ShowGame()
        {
            // The game is re-enabled only after the 0.4s fade-out completes, and the pending skill
            // refresh runs then too.
            Hider.DOFade(0, 0.4f).OnComplete(()=>
            {
                Hider.gameObject.SetActive(false);
                GameController.Instance.GameEnable(true);
                if (UpdateSkill)
                {
                    UpdateSkill = false;
                    UpdateSkillPanel();
                }
            });
        }

        /// <summary>
        /// The banner fills in 0.3s, holds for 2s and then empties in 0.3s.
        /// </summary>
        public void WaveShow(string text)
        {
            WaveText.text = text;
            WavePanel.DOFillAmount(1, 0.3f).OnComplete(() =>
            {
                WavePanel.DOFillAmount(0, 0.3f).SetDelay(2);
            });
        }
        /// <summary>
        /// Negative HP is shown as zero. "{0:0}" rounds to a whole number, so 37.6 of 100 reads "38
        /// - 100".
        /// </summary>
        private void PlayerStats_OnHpChange(float hp)
        {
            if (hp <= 0)
                hp = 0;
            PlayerHp.DOFillAmount(hp/Player.Instance.DefaultStats.Hp, 0.1f);
            HpText.text = string.Format("{0:0} - {1}", hp, Player.Instance.DefaultStats.Hp);
            if (!_hpSchedule.HasValue)
                _hpSchedule = GameController.Instance.Schedule.Registrate(Delay, () =>
                {
                    PlayerHpMask.DOKill();
                    // Reads HP again when the callback fires, so the mask catches up to the latest
                    // value, not to the one that started the wait.
                    PlayerHpMask.DOFillAmount(Player.Instance.Stats.Hp/Player.Instance.DefaultStats.Hp, HideTime);
                    _hpSchedule = null;
                });
        }

        /// <summary>
        /// Same lagging-bar scheme as HP, but with no clamp and using _xpSchedule.
        /// </summary>
        public void PlayerStats_OnExpChange(float exp)
        {
            PlayerXp.DOFillAmount(exp /Player.Instance.DefaultStats.Exp, 0.1f);
            XpText.text = string.Format("{0:0} - {1}", exp, Player.Instance.DefaultStats.Exp);
            if (!_xpSchedule.HasValue)
                _xpSchedule = GameController.Instance.Schedule.Registrate(Delay, () =>
                {
                    PlayerXpMask.DOKill();
                    PlayerXpMask.DOFillAmount(Player.Instance.Stats.Exp / Player.Instance.DefaultStats.Exp, HideTime);
                    _xpSchedule = null;
                });
        }

        /// <summary>
        /// Kills both XP tweens and sets the bars equal, for jumps such as a level-up where a lag
        /// segment would mislead. Any catch-up callback already on the schedule still runs.
        /// </summary>
        public void PlayerStatsForceExpChange(float exp)
        {
            LevelText.text = Save.Instance.Level.ToString();
            PlayerXp.DOKill();
            PlayerXpMask.DOKill();
            PlayerXp.fillAmount = PlayerXpMask.fillAmount = exp / Player.Instance.DefaultStats.Exp;
            XpText.text = string.Format("{0:0} - {1}", exp, Player.Instance.DefaultStats.Exp);
        }

        /// <summary>
        /// Pauses every cooldown overlay tween and fades the HideGraphic content out over Speed.
        /// </summary>
        public void Pause()
        {
            if (SkillBtnAnimator.enabled)
            {
                SkillBtnAnimator.enabled = false;
                SkillBtnParticleSystem.Stop();
            }
            foreach (var image in Hiders)
                image.DOPause();
            foreach (var graphic in _graphics)
                graphic.DOFade(0, Speed);
        }

        public void Restore()
        {
            // Button effects come back based on remaining skill points, not on whether they were
            // running before Pause.
            if (Save.Instance.Pts > 0)
            {
                SkillBtnAnimator.enabled = true;
                SkillBtnParticleSystem.Play();
            }
            foreach (var image in Hiders)
                image.DOPlay();
            foreach (var graphic in _graphics)
                graphic.DOFade(1, Speed);
        }

        public void Win()
        {
            // Read by EndBtn to choose between LikePanel and the map.
            _isWin = true;
            EndAudioSource.clip = WinClip;
            EndAudioSource.Play();
            WinPanel.Panel.gameObject.SetActive(true);
            ShowPanel(WinPanel.Panel);
            WinPanel.Show();
        }

        public void Lose()
        {
            EndAudioSource.clip = LoseClip;
            EndAudioSource.Play();
            LosePanel.Panel.gameObject.SetActive(true);
            ShowPanel(LosePanel.Panel);
            LosePanel.Show();
        }
    }
}
