/*
 * Pops a panel open with a scale tween, spins a background circle and opens the app's store page
 * when yes is clicked. The circle is set to 0.3 alpha and fades to full. It turns over 1.3 s, and
 * after 0.7 s an endless linear tween starts that restarts every 12 s. Hide kills the circle's
 * tweens so the loop stops before the panel is deactivated.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.UI
{
    class LikePanel : MonoBehaviour, IPanel
    {
        [SerializeField] private float _speed = 0.2f;

        [SerializeField] private AnimationCurve _curve;
        [SerializeField] private Vector3 _panelStartScale;

        public RectTransform Panel;
        public Image Circle;

        public void Show()
        {
            Panel.gameObject.SetActive(true);
            Panel.localScale = _panelStartScale;
            Circle.color = new Color(1, 1, 1, 0.3f);
            Circle.transform
                .DORotate(new Vector3(30, 0, 80), 1.3f, RotateMode.FastBeyond360)
                .SetEase(Ease.OutCubic);

            Circle.transform.DORotate(
                new Vector3(30, 0, 440),
                12,
                RotateMode.FastBeyond360)
                .SetLoops(-1, LoopType.Restart)
                .SetEase(Ease.Linear).SetDelay(0.7f);

            Circle.DOFade(1, 0.3f);
            Panel.DOScale(Vector3.one, _speed).SetEase(_curve);
        }

        public void Hide()
        {
            Circle.transform.DOKill();
            Panel.gameObject.SetActive(false);
        }

        public void OnYesBtn_Click()
        {
            Application.OpenURL("market://details?id=" + Application.identifier);
        }
    }
}
