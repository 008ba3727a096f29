/*
 * Fills an achievement popup with a sprite and with the name, progress and description that
 * AchievementPanel supplies for the achievement. It then pops the panel open by scaling it from a
 * start size to full size along an animation curve. Hide closes it at once, with no animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using System;
namespace Assets._Scripts.Menu
{
    class AchivePopup : MonoBehaviour, IPanel
    {
        [SerializeField]
        private AnimationCurve _curve;
        public RectTransform Panel;
        public Image Block, ViewImage;
        public Text Name, Progress, Description;

        [SerializeField]
        private float _speed = 0.2f;
        [SerializeField]
        private Vector3 _panelStartScale = new Vector3(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// The texts are set before the explicit IPanel.Show runs, so the popup appears already
        /// filled.
        /// </summary>
        public void Show(Achievement achievement, Sprite sprite)
        {
            ViewImage.sprite = sprite;
            Name.text = AchievementPanel.AchiveNames[achievement];
            Progress.text = AchievementPanel.GetProgress(achievement);
            Description.text = AchievementPanel.AchiveDescriptions[achievement];
            ((IPanel)this).Show();
        }

        void IPanel.Show()
        {
            Block.enabled = true;
            Panel.gameObject.SetActive(true);
            Panel.localScale = _panelStartScale;
            Panel.DOScale(Vector3.one, _speed).SetEase(_curve);
        }

        public void Hide()
        {
            Block.enabled = false;
            Panel.gameObject.SetActive(false);
        }
    }
}
