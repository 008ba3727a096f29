/*
 * Shows a confirmation panel whose price grows by 1000 coins with each past purchase. The purchase
 * count is stored in PlayerPrefs under a key that changes with IsPerks, so the two uses are
 * counted separately.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.UI
{
    class RefinementPanel : MonoBehaviour, IPanel
    {
        [SerializeField] private float _speed = 0.2f;

        [SerializeField] private AnimationCurve _curve;
        [SerializeField] private Vector3 _panelStartScale;

        public Image BlockImage;
        public RectTransform Panel;
        public Button YesButton;
        public Text CostText;
        public bool IsPerks;

        private int Count
        {
            get { return PlayerPrefs.GetInt("RefinementPrefix_&68_" + IsPerks); }
            set { PlayerPrefs.SetInt("RefinementPrefix_&68_" + IsPerks, value); }
        }

        public void Show()
        {
            // The first purchase is free: a count of 0 shows no cost and leaves the yes button's
            // interactable state unchanged.
            if (Count == 0)
            {
                CostText.text = string.Empty;
            }
            else
            {
                CostText.text = "Cost: " + 1000*Count;
                YesButton.interactable = 1000 * Count <= Save.Instance.Coin;
            }
            BlockImage.enabled = true;
            Panel.gameObject.SetActive(true);
            Panel.localScale = _panelStartScale;
            Panel.DOScale(Vector3.one, _speed).SetEase(_curve);
        }

        public void Hide()
        {
            BlockImage.enabled = false;
            Panel.gameObject.SetActive(false);
        }

        public void OnYesBtn_Ckick()
        {
            // Charges the price for the current count and then raises the count; at count 2 this
            // takes 2000 coins, and the next Show asks for 3000.
            Save.Instance.Coin -= 1000*Count;
            Count++;            
        }
    }
}
