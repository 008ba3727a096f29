/*
 * Shows the end-of-game panel in stages. The panel turns on at once; after one second the header
 * appears and plays its Open animation; after 1.8 seconds the kill, damage and gold totals are
 * typed out one character per frame. Hide turns off both the header and the panel.
 */
using System;
using System.Collections;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.UI
{
    internal class EndPanel : MonoBehaviour, IPanel
    {
        public RectTransform Panel;
        public RectTransform Header;
        public Text BodyText;

        public void Show()
        {
            // The text is cleared first so a repeated Show doesn't add to old text. Invoke finds
            // methods by name, so these strings must match the method names.
            BodyText.text = string.Empty;
            Invoke("FillText", 1.8f);
            Invoke("ShowHeader", 1f);
            Panel.gameObject.SetActive(true);
        }

        private void ShowHeader()
        {
            Header.gameObject.SetActive(true);
            var animator = Header.GetComponent<Animator>();
            // Starts Open from normalized time 0, so it replays from the start on every Show.
            animator.Play("Open", animator.GetLayerIndex("Base Layer"), 0);
        }

        private void FillText()
        {
            string newLine = Environment.NewLine;
            string print = "MONSTERS KILLED:" + newLine + "{0}" + newLine +
                           "DAMAGE DONE:" + newLine + "{1}" + newLine +
                           "GOLD EARNED:" + newLine + "{2}";
            print = string.Format(print, GameController.Instance.MonserKilled, GameController.Instance.DamageDone,
                GameController.Instance.Gold);
            StartCoroutine(_PrintText(print));
        }

        private IEnumerator _PrintText(string text)
        {
            for (int index = 0; index < text.Length; index++)
            {
                char leter = text[index];
                BodyText.text += leter;
                // Yields one frame per character, so the text takes as many frames as it has
                // characters.
                yield return null;
            }
        }

        private string Time(TimeSpan span)
        {
            return string.Format("{0}:{1}:{2}", span.Hours, span.Minutes, span.Seconds);
        }

        private int LevelToExt()
        {
            return (int)GameController.Instance.WaveController.TotalScore;
        }

        public void Hide()
        {
            Header.gameObject.SetActive(false);
            Panel.gameObject.SetActive(false);
        }
    }
}
