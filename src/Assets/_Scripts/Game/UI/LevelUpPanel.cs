/*
 * Shows the skill-point panel, keeps its points and level labels in step with events from the Save
 * singleton, and lets the player reset all skills. Init must run before Show, because it
 * subscribes to the save events, collects the skill elements and hooks the SkillPopup close event.
 * Each time the popup closes, the handler refreshes the reset button and skill elements. It also
 * closes the skills screen through the game UI once the points held at opening are spent, unless
 * the Tytor is active. Hide reports a skill picked through SkillPopup.SkillUp to the Tytor and
 * flags the game UI to update skills.
 */
using System.Linq;
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Assets._Scripts.Game.UI
{
    /// <summary>
    /// Панель выбора новых навыков 
    /// </summary>
    class LevelUpPanel : MonoBehaviour, IPanel, IInitializable
    {
        /// <summary>
        /// Duration in seconds of the scale tween that opens the panel.
        /// </summary>
        [SerializeField] private float _speed = 0.2f;

        [SerializeField] private AnimationCurve _curve;
        /// <summary>
        /// Scale the panel is set to before tweening up to one.
        /// </summary>
        [SerializeField] private Vector3 _panelStartScale;

        public RectTransform Panel;
        public Button ResetButton;

        public RectTransform Header;
        /// <summary>
        /// Кнопки скилов.
        /// </summary>
        public UiSkillElement[] UiSkillElements;

        public SkillPopup SkillPopup;

        public Text HederText;
        public Text AvailablePtsText;

        public Text RangerPTS;
        public Text MagePTS;
        public Text DruidPTS;

        /// <summary>
        /// Points held when the panel last opened through IPanel.Show; while it is zero the popup
        /// close handler never closes the skills screen.
        /// </summary>
        private int _startPts;

        public void Init()
        {
            Save.Instance.OnPtsChange += OnPtsChange;
            // Replaces any assigned array with the elements found under Panel.
            UiSkillElements = Panel.GetComponentsInChildren<UiSkillElement>();
            // Called once directly so the labels show current values before any change event
            // fires.
            OnPtsChange(Save.Instance.Pts);

            OnLvlChange(Save.Instance.Level);
            Save.Instance.OnLevelChange += OnLvlChange;

            SkillPopup.OnClose +=
                () =>
                    {
                        // Reset only helps when more than one level is spent in total, since a
                        // reset leaves one level on Volley; a total of 1 disables it and a total
                        // of 3 enables it.
                        ResetButton.interactable = Save.Instance.PlayerSkills.Sum(skill => skill.Level) > 1;

                        UiSkillElement.SetShortLevel();
                        UiSkillElement.IsEnable();
                        // If 2 points were held at opening and both are now spent, Pts is 0 and
                        // the skills screen closes.
                        if (_startPts != 0 && Save.Instance.Pts <= 0 && !GameController.Instance.GameUi.Tytor.IsActive)
                        {
                            GameController.Instance.GameUi.OnSkillsCloseBtn_Click();
                        }
                    };
        }

        public void OnDestroy()
        {
            Save.Instance.OnPtsChange -= OnPtsChange;
            Save.Instance.OnLevelChange -= OnLvlChange;
        }

        private void OnPtsChange(int pts)
        {
            AvailablePtsText.text = "Available points: " + pts;

            RangerPTS.text = "PTS: " + GameData.Instance.GetPtsInTree(SkillTree.Ranger);
            MagePTS.text = "PTS: " + GameData.Instance.GetPtsInTree(SkillTree.Mage);
            DruidPTS.text = "PTS: " + GameData.Instance.GetPtsInTree(SkillTree.Druid);

        }

        private void OnLvlChange(int lvl)
        {
            HederText.text = string.Format("SKILLS/{0}lvl", lvl);
        }

        private int _showCount;
        public void Show()
        {
            // Counts calls to this public Show; every second call resets the counter and schedules
            // an ad.
            _showCount++;
            if (_showCount == 2)
            {
                _showCount = 0;
                // Invoke finds the method by its string name, so renaming AdWait means changing
                // this string too.
                Invoke("AdWait", 0.5f);
            }
            this.ResetButton.interactable = Save.Instance.PlayerSkills.Sum(skill => skill.Level) > 1;
            (this as IPanel).Show();
        }

        private void AdWait()
        {
            GoogleAdMobManager.GetInstance().ShowInterstitialAd();
        }

        void IPanel.Show()
        {
            // Snapshot taken before any spending, checked by the popup close handler.
            _startPts = Save.Instance.Pts;
            UiSkillElement.SetShortLevel();
            UiSkillElement.IsEnable();
            Panel.gameObject.SetActive(true);
            Panel.localScale = _panelStartScale;
            Panel.DOScale(Vector3.one, _speed).SetEase(_curve).OnComplete(() =>
                {
                    Header.gameObject.SetActive(true);

                    // Forces every graphic in the header fully opaque before the Open animation
                    // restarts from time zero.
                    foreach (MaskableGraphic graphic in Header.GetComponentsInChildren<MaskableGraphic>())
                    {
                        graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 1);
                    }

                    var animator = Header.GetComponent<Animator>();
                    animator.Play("Open", animator.GetLayerIndex("Base Layer"), 0);
            });
        }

        public void Hide()
        {
            Header.gameObject.SetActive(false);
            Panel.gameObject.SetActive(false);

            if (SkillPopup.SkillUp != null)
            {
                var selectSkill = SkillPopup.SkillUp();

                if (selectSkill == Skills.Ignite)
                {
                    // Picking Ignite marks the Tytor magic skill popup step as done.
                    FindObjectOfType<Tytor>().IsMagicSkillPopUpDone = true;
                }

                var id = (int) selectSkill;
                // Hiders is indexed by skill id divided by three, so id 9 uses Hiders[3].
                GameController.Instance.GameUi.Tytor.ShowSecondSkill(id, GameController.Instance.GameUi.Hiders[id/3].transform.position);
            }
            GameController.Instance.GameUi.UpdateSkill = true;
        }

        public void OnResetBtn_Click()
        {
            if (Save.Instance.PlayerSkills.Exists(skill => skill.Level > 0))
            {
                Analytics.ResetSkills();
            }

            // Clears the pending skill so the next Hide reports none to the Tytor.
            SkillPopup.SkillUp = null;
            // Refund is every spent level minus the one that Volley keeps; levels 1, 2 and 2 give
            // back 4 points.
            var pts = Save.Instance.PlayerSkills.Sum(skill => skill.Level) - 1;
            foreach (Save.Skill skill in Save.Instance.PlayerSkills)
            {
                skill.Level = 0;
            }
            Save.Instance.PlayerSkills.Find(skill => skill.Id == Skills.Volley).Level = 1;
            Save.Instance.Pts += pts;
            
            Save.Instance.SaveProgress();
            ResetButton.interactable = false;

            UiSkillElement.SetShortLevel();
            UiSkillElement.IsEnable();
        }
    }
}
