/*
 * Holds the menu scene's inspector references: map elements, AchivePopup, texts and targets.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Assets._Scripts.Menu
{
    class MenuUi : MonoBehaviour
    {
        public MapElement[] Elements;
        public AchivePopup AchivePopup;
        public Text CoinText, LevelText;
        public Transform CoinTarget, ExpTarget;
    }
}
