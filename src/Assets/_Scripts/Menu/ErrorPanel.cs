/*
 * Pops up an error panel over a fading backdrop, and IsSoftMod decides whether the player may
 * dismiss it.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace Assets._Scripts.Menu
{
    class ErrorPanel : MonoBehaviour, IPanel
    {
        [SerializeField]
        private AnimationCurve _curve;
        public RectTransform Panel;
        public Image Hider;
        public Button ExitButton, HideButton;
        [SerializeField]
        private float _speed = 0.2f;
        [SerializeField]
        private Vector3 _panelStartScale;

        public bool IsSoftMod;


        public void Show()
        {
            // Each Show hides the exit button and shows the hide button only in soft mode, so a
            // hard error leaves neither button visible.
            ExitButton.gameObject.SetActive(false);
            HideButton.gameObject.SetActive(IsSoftMod);

            Hider.gameObject.SetActive(true);
            Hider.DOFade(1, .1f);
            Panel.gameObject.SetActive(true);
            Panel.localScale = _panelStartScale;
            Panel.DOScale(Vector3.one, _speed).SetEase(_curve);
        }

        public void Hide()
        {
            // The panel goes off at once, while the backdrop fades out and is disabled when the
            // fade completes.
            Hider.DOFade(0, .1f).OnComplete(() =>
            {
                Hider.gameObject.SetActive(false);
            });
            Panel.gameObject.SetActive(false);
        }
    }
}
