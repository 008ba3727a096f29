/*
 * One selectable skill button on the level-up panel, with selection kept exclusive. Select
 * unselects every element in LevelUpPanel.UiSkillElements, marks itself, shows its SelectImage and
 * raises the static OnSelect with its SkillId. The static helpers walk that same list to read the
 * single selected skill, write each skill's current level into ShortText, and grey out buttons
 * whose requirement exceeds the points in their tree.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.UI
{
    class UiSkillElement : MonoBehaviour
    {
        public bool IsSelected { get; set; }

        public Skills SkillId;
        /// <summary>
        /// Being static, one subscription hears selections from every element.
        /// </summary>
        public static event Action<Skills> OnSelect;
        public Image SelectImage;
        public Text ShortText;

        public void ShowHelp()
        {
        }

        public void HideHelp()
        {
        }

        public void Select()
        {
            ResetSkills();
            IsSelected = true;
            SelectImage.gameObject.SetActive(IsSelected);
            if (OnSelect != null)
                OnSelect(SkillId);
        }

        public void Unselect()
        {
            IsSelected = false;
            SelectImage.gameObject.SetActive(IsSelected);
        }

        public static void ResetSkills()
        {
            foreach (var uiSkillElement in GameController.Instance.GameUi.LevelUpPanel.UiSkillElements)
            {
                uiSkillElement.Unselect();
            }
        }

        /// <summary>
        /// Returns null unless exactly one element is selected, so neither none nor several give a
        /// skill.
        /// </summary>
        public static Skills? GetActiveSkill()
        {
            var selected = GameController.Instance.GameUi.LevelUpPanel.UiSkillElements.ToList().FindAll(el => el.IsSelected);

            if (selected.Count != 1)
                return null;

            return selected[0].SkillId;
        }

        public static void SetShortLevel()
        {
            foreach (var uiSkillElement in GameController.Instance.GameUi.LevelUpPanel.UiSkillElements)
            {
                int cur, max;
                GameData.Instance.SkillCurrentMux(uiSkillElement.SkillId, out cur, out max);
                // Only cur is displayed, so cur 3 shows "3".
                uiSkillElement.ShortText.text = string.Format("{0}", cur);
            }
        }
        public static void IsEnable()
        {
            foreach (var uiSkillElement in GameController.Instance.GameUi.LevelUpPanel.UiSkillElements)
            {
				// When GetSkill without a level returns null, the level-1 entry is used, so the
				// requirement is read from that entry instead.
				var skillNow = GameData.Instance.GetSkill(uiSkillElement.SkillId) ?? GameData.Instance.GetSkill(uiSkillElement.SkillId, 1);
                // Equal counts as enough: Request 5 with 5 points in the tree stays white, and
                // Request 6 turns gray.
                if (skillNow.Request > GameData.Instance.GetPtsInTree(GameData.Instance.GetTree(uiSkillElement.SkillId)))
                {
                    uiSkillElement.GetComponent<Image>().color = Color.gray;
                } else
                {
                    uiSkillElement.GetComponent<Image>().color = Color.white;
                }
            }
        }
    }
}
