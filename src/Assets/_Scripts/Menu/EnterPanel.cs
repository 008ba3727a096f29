/*
 * Shows an entry panel over a fading backdrop. On Load, it swaps the panel for a preloader while
 * the Game scene loads in the background.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.All;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace Assets._Scripts.Menu
{
    class EnterPanel : MonoBehaviour, IPanel
    {
        [SerializeField]
        private AnimationCurve _curve;
        public RectTransform Panel;
        public Image Hider;
        public GameObject Preloder;
        [SerializeField]
        private float _speed = 0.2f;
        [SerializeField]
        private Vector3 _panelStartScale;

        public void Show()
        {
            Hider.gameObject.SetActive(true);
            Hider.DOFade(1, .1f);
            Panel.gameObject.SetActive(true);
            Panel.localScale = _panelStartScale;
            Panel.DOScale(Vector3.one, _speed).SetEase(_curve);
        }

        public void Hide()
        {
            // The backdrop is switched off only once its fade-out finishes, so it stays visible
            // during the fade.
            Hider.DOFade(0, .1f).OnComplete(() =>
            {
                Hider.gameObject.SetActive(false);
            });
            Panel.gameObject.SetActive(false);
        }

        public void Load()
        {
            Panel.gameObject.SetActive(false);
            Preloder.SetActive(true);
            var ao = SceneManager.LoadSceneAsync("Game");
            // With activation held, Unity loads the scene to 90 percent and then waits. The switch
            // to Game happens only when the callback passed to 2f.Invoke sets the flag back to
            // true.
            ao.allowSceneActivation = false;
            2f.Invoke(() =>
            {
                ao.allowSceneActivation = true;
            });
        }
    }
}
