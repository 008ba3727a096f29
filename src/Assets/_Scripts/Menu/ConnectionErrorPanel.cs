/*
 * Shows a blocking connection-error panel and keeps requesting the version URL of the
 * MenuController on the same GameObject until a request succeeds. It then hides itself and raises
 * OnHide. Show starts the polling, so a MenuController component must be present there.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace Assets._Scripts.Menu
{
    class ConnectionErrorPanel : MonoBehaviour, IPanel
    {
        public event Action OnHide;
        [SerializeField]
        private AnimationCurve _curve;
        public RectTransform Panel;
        public Image Hider;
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
            StartCoroutine(CheckConnect());
        }

        public void Hide()
        {
            // OnHide fires only after the fade-out of the hider completes, not when the panel is
            // switched off.
            Hider.DOFade(0, .1f).OnComplete(() =>
            {
                Hider.gameObject.SetActive(false);
                OnHide?.Invoke();
            });
            Panel.gameObject.SetActive(false);
        }

        IEnumerator CheckConnect()
        {
            using var www = new WWW(GetComponent<MenuController>().VersionUrl);
            yield return www;
            // A failed request starts a fresh one at once, with no delay between attempts.
            if (www.error != null)
                StartCoroutine(CheckConnect());
            else
                Hide();
        }
    }
}
