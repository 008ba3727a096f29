/*
 * Shows details for one skill and lets the player spend a point to raise it. Show stores the skill
 * and fills the texts through SetData, which uses SetHeder to set the header and the confirm
 * button. SetData shows the next-level text beside the current one only when the flag returned by
 * SkillCurrentMux is true. A confirm spends a point, raises the saved level, saves, and then
 * refreshes with an animated slide. Init must run first to record the text's starting x and to
 * subscribe to point changes, and Hide raises OnClose for the level-up panel.
 */
using System;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.UI
{
    class SkillPopup : MonoBehaviour, IPanel, IInitializable
    {
        public event Action OnClose;
        [SerializeField] private float _speed = 0.2f;

        [SerializeField] private AnimationCurve _curve;
        [SerializeField] private Vector3 _panelStartScale;

        public RectTransform Panel;
        public Text HederText;
        public Text CurrentStateText;
        public Text FeatureStateText;
        public Text PointCountText;
        public Animator Animator;
        public Button ConfirmButton;
        public Image ArrowImage;

        /// <summary>
        /// Read by LevelUpPanel.Hide and cleared by its reset; while it is null, no skill is
        /// reported.
        /// </summary>
        public Func<Skills> SkillUp;
        /// <summary>
        /// Anchored x of the current-state text while the next-level text is shown; otherwise the
        /// text sits at x 0.
        /// </summary>
        private float _startX;
        private Skills _skill;

        public void Init()
        {
            _startX = CurrentStateText.rectTransform.anchoredPosition.x;
            Save.Instance.OnPtsChange += SetPts;
        }

        private void OnDestroy()
        {
            Save.Instance.OnPtsChange -= SetPts;
        }

        public void Show(Skills skills)
        {
            _skill = skills;
            SetData(skills);
            (this as IPanel).Show();
        }

        private void SetData(Skills skills, bool immediately = true)
        {
            SetPts(Save.Instance.Pts);
            // Falls back to level 1 data when GetSkill returns null.
            var currentSkill = GameData.Instance.GetSkill(skills) ?? GameData.Instance.GetSkill(skills, 1);
            bool isOpen = SetHeder(currentSkill);
            // Immediate mode snaps the layout. Animated mode zeroes the alpha of the arrow and the
            // next-level text, slides the current text, then enables them and fades them in.
            if (immediately)
            {
                ArrowImage.enabled = FeatureStateText.enabled = isOpen;
                CurrentStateText.rectTransform.anchoredPosition = new Vector2(isOpen ? _startX : 0,
                    CurrentStateText.rectTransform.anchoredPosition.y);
            }
            else
            {
                ArrowImage.color = new Color(ArrowImage.color.r, ArrowImage.color.g, ArrowImage.color.b, 0);
                FeatureStateText.color = new Color(FeatureStateText.color.r,
                    FeatureStateText.color.g,
                    FeatureStateText.color.b,
                    0);

                CurrentStateText.rectTransform.DOAnchorPosX(isOpen ? _startX : 0, 0.4f).OnComplete(() =>
                    {
                        ArrowImage.enabled = FeatureStateText.enabled = isOpen;
                        ArrowImage.DOFade(1, 0.3f);
                        FeatureStateText.DOFade(1, 0.3f);
                    });
            }

            CurrentStateText.text = SkillText(currentSkill);
            if (isOpen)
            {
                // The next-level text describes the same skill at Level + 1.
                FeatureStateText.text = SkillText(currentSkill.Id, currentSkill.Level + 1);
            }
        }

        private string SkillText(Skills skill, int level)
        {
            Skill playerSkill = GameData.Instance.GetSkill(skill, level);
            return SkillText(playerSkill);
        }

        private string SkillText(Skill skill)
        {
            string nl = Environment.NewLine;
            int current, max;
            GameData.Instance.SkillCurrentMux(skill.Id, out current, out max);
            // The base layout shows only placeholders 4, 5 and 6 separated by newlines; 7 and 8
            // appear only in the lock notice.
            string text = "{4}{0}{5}{0}{6}";
            SkillTree skillTree = GameData.Instance.GetTree(skill.Id);
            // Adds a red notice when the points in the skill's tree are fewer than its Request.
            if (GameData.Instance.GetPtsInTree(skillTree) < skill.Request)
            {
                text += "{0}<color=red>*Requires {7} point in {8} tree to unlock</color>";
            }
            // Help is itself a format string filled from the first three Params, so Params needs
            // at least three entries.
            return string.Format(text, nl, skill.Name, current, max, 
                skill.Cooldown <= 0 ? "Passive" : string.Empty, 
                string.Format(skill.Help, skill.Params[0], skill.Params[1], skill.Params[2]),
                skill.Cooldown > 0 ? "Cooldown: " + skill.Cooldown : string.Empty,
                skill.Request,
                skillTree);
        }

        private bool SetHeder(Skill skill)
        {
            int current, max;
            var lvlInfo = GameData.Instance.SkillCurrentMux(skill.Id, out current, out max);
            HederText.text = string.Format("{0} ({1}/{2})", skill.Name, current, max);
            // Confirm needs a point, a level below max and enough points in the tree; with Request
            // 5 and 4 points spent, it stays off.
            ConfirmButton.interactable = Save.Instance.Pts > 0 && current < max &&
                                         !(
                                             (GameData.Instance.GetPtsInTree(GameData.Instance.GetTree(skill.Id)) <
                                              skill.Request)
                                         );
            // The animator runs only while a confirm is possible; otherwise its child images fade
            // out over 0.2 s.
            Animator.enabled = ConfirmButton.interactable;
            if (!Animator.enabled)
            {
                foreach (Image image in Animator.GetComponentsInChildren<Image>())
                {
                    image.DOFade(0, 0.2f);
                }
            }
            return lvlInfo;
        }

        private void SetPts(int pts)
        {
            PointCountText.text = "PTS: " + pts;
        }

        void IPanel.Show()
        {
            Panel.gameObject.SetActive(true);
            Panel.localScale = _panelStartScale;
            Panel.DOScale(Vector3.one, _speed).SetEase(_curve);
        }

        public void Hide()
        {
            Panel.gameObject.SetActive(false);
            UiSkillElement.SetShortLevel();

            // OnClose fires after the panel is hidden and the elements are refreshed.
            if (OnClose != null)
            {
                OnClose();
            }
        }

        public void OnConformBtn_Click()
        {
            // With no points, only the refresh at the end runs.
            if (Save.Instance.Pts > 0)
            {
                var id = (int) _skill;

                // Only ids of 5 or more that are multiples of three set SkillUp, so 6 and 9 do
                // while 3 and 7 don't. The lambda reads the _skill field when called, so it
                // returns the skill the popup holds at that moment.
                if (id >= 5 && id % 3 == 0)
                {
                    SkillUp = () => _skill;
                }

                var pool = GetComponent<ClickEffectPool>();
                var effect = pool.GetFreeObject();
                effect.transform.position = ConfirmButton.transform.position;
                effect.Play();
                // Returns the effect to its pool once its particle duration has passed.
                Feature.Invoke(effect.Effect.main.duration, () => pool.ReturnObject(effect));

                Analytics.SkillUp(_skill);

                // First throws if PlayerSkills has no entry for this skill.
                Save.Instance.PlayerSkills.First(skill => skill.Id == _skill).Level++;
                GameController.Instance.GameUi.SkillUpdate(_skill);
                Save.Instance.Pts--;
                Save.Instance.SaveProgress();



            }
            // Runs even without points, animating the texts to the refreshed state.
            SetData(_skill, false);
        }
    }
}
