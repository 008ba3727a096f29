/*
 * Drives one level marker on the menu map. SetState picks its sprite and open flag, and for
 * finished levels it runs a timed bonus whose start time is kept in PlayerPrefs under a per-level
 * key. While the wait lasts, a countdown is shown. Once the wait ends, the marker shows gold and a
 * periodic shine, and a click collects experience and coins and restarts the wait. Clicks on open
 * markers without a ready bonus are passed on through OnClick.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Assets._Scripts.Menu
{
    class MapElement : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public int LevelId;
        public Sprite[] States;
        public Image Image;
        public GameObject TimeBonus;
        public Text TimeText;
        public Button UpdataButton;
        public Image GoldImage, Star;
        public RectTransform Blick;
        public bool IsOpen { get; set; }
        public State State { get; private set; }

        public event Action<MapElement> OnClick;

        public int XpBunus, GoldBonus, Sec;

        Coroutine _blick;
        SpriteRenderer[] _plauerRenderers;
        bool _isDone;
        DateTime _lastTime;

        private void OnDestroy()
        {
            // Saving _lastTime here keeps the countdown going across scene reloads.
            PlayerPrefs.SetString("BobusKeyPrefix_" + LevelId,_lastTime.ToString());
        }

        public void SetState(State state)
        {
            State = state;
            Star.enabled = false;
            UpdataButton.gameObject.SetActive(false);
            GoldImage.gameObject.SetActive(false);
            _plauerRenderers = GetComponentsInChildren<SpriteRenderer>();
            // States is indexed by the enum's integer value, so it needs one sprite per State in
            // enum order.
            Image.sprite = States[(int)state];
            _isDone = state == State.Done;
            IsOpen = state != State.Close;
            if (state == State.Close)
                foreach (var pen in _plauerRenderers)
                    pen.color = new Color(0.3f, 0.3f, 0.3f);
            // Replacing the click event drops every listener attached before, including any set in
            // the Inspector.
            UpdataButton.onClick = new Button.ButtonClickedEvent();
            InitTimeBonus();
        }

        void InitTimeBonus()
        {
            TimeBonus.SetActive(_isDone);
            GoldImage.gameObject.SetActive(false);
            // The previous shine loop is stopped first so that a re-init does not leave two loops
            // running.
            if (_blick != null)
            {
                StopCoroutine(_blick);
                _blick = null;
            }
            UpdataButton.interactable = false;



            if (!_isDone)
                return;

            // A missing key falls back to now, so a level that was just finished, or whose bonus
            // was just collected, starts a full wait of Sec seconds.
            _lastTime = DateTime.Parse(PlayerPrefs.GetString("BobusKeyPrefix_" + LevelId, DateTime.Now.ToString()));
            PlayerPrefs.SetString("BobusKeyPrefix_" + LevelId, _lastTime.ToString());
            if ((DateTime.Now - _lastTime).TotalSeconds < Sec)
            {
                StartCoroutine(_Timer());
            }
            else
            {
                TimeBonus.SetActive(false);
                // Both placeholders format zero, which gives 00:00.
                TimeText.text = $"{0:D2}:{0:D2}";
                UpdataButton.interactable = true;
                GoldImage.gameObject.SetActive(true);
                _blick = StartCoroutine(_Blick());
            }
        }

        IEnumerator _Blick()
        {
            while (true)
            {
                // Waits 3 to 8 seconds between sweeps, then runs the shine from x -60 to 80 in 0.6
                // seconds.
                yield return new WaitForSeconds(3 + UnityEngine.Random.Range(0f, 5f));
                Blick.anchoredPosition = new Vector2(-60, 0);
                Blick.DOAnchorPosX(80, 0.6f).SetEase(Ease.Linear);
            }
        }

        IEnumerator _Timer()
        {

            while (DateTime.Now - _lastTime is TimeSpan span && span.TotalSeconds < Sec)
            {
                // Example: with Sec at 300 and 75 seconds elapsed, 225 seconds remain, shown as
                // 03:45.
                var dt = TimeSpan.FromSeconds(Sec) - span;
                TimeText.text = $"{dt.Minutes:D2}:{dt.Seconds:D2}";
                yield return new WaitForSeconds(1);
            }

            TimeBonus.SetActive(false);
            TimeText.text = $"{0:D2}:{0:D2}";
            UpdataButton.interactable = true;


            Star.enabled = true;
            Star.color = new Color(1, 1, 1, 0);
            Star.DOFade(1, 0.3f);
            Star.DOFade(0, 0.3f).SetDelay(0.4f);
            Star.transform.localScale = Vector3.zero;
            Star.transform.DOScale(Vector3.one, 0.3f);
            Star.transform.localRotation = Quaternion.Euler(0, 0, 0);
            // 1800 degrees is five full turns in 0.7 seconds, and the star is hidden when the spin
            // ends.
            Star.transform.DORotate(new Vector3(0, 0, 1800), 0.7f, RotateMode.FastBeyond360).OnComplete(() =>
            {
                Star.enabled = false;
            });

            GoldImage.gameObject.SetActive(true);
            GoldImage.color = new Color(1, 1, 1, 0);
            GoldImage.DOFade(1, 0.4f).SetDelay(0.3f);
            GoldImage.transform.DOScale(Vector3.one, 0.3f).SetDelay(0.4f).SetEase(Ease.OutBack);


            _blick = StartCoroutine(_Blick());
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsOpen)
                return;
            // A ready bonus takes the click, so OnClick is not raised until the bonus has been
            // collected.
            if (UpdataButton.interactable)
                TimeBonus_Click();
            else OnClick?.Invoke(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!IsOpen)
                return;

            transform.GetChild(0).localScale = new Vector3(1.2f, 1.2f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!IsOpen)
                return;

            transform.GetChild(0).localScale = Vector3.one;
        }

        public void TimeBonus_Click()
        {
            MenuController.Instance.AddExp(GoldImage.transform.position, XpBunus);
            PlayerPrefs.DeleteKey("BobusKeyPrefix_" + LevelId);
            // The economy perk's first parameter acts as a percentage. GoldBonus 50 with a
            // parameter of 120 gives (int)(50 * 120 / 100) = 60 coins.
            MenuController.Instance.AddCoins(GoldImage.transform.position, (int)(GoldBonus * GameData.Instance.GetPerkParams(Perks.Economy)[0] / 100f));
            // The key was deleted above, so this re-init restarts the timer from now.
            InitTimeBonus();
        }
    }
}
