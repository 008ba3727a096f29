/*
 * Runs one-time guided prompts over the UI. Each Show* entry point checks a PlayerPrefs flag and
 * sets it, so that prompt never repeats. It then dims the screen with the Shadow overlay, copies a
 * target's layout onto the Area highlight, enables a clickable image from Areas and points the
 * bouncing Arrow at it. Clicks reaching this component are raycast and forwarded to the AreaEvent
 * of the enabled Areas image that was hit, so prompt steps chain through listeners on those
 * events. Show and Hide also toggle GameController's TytorPause flag, and HideAll tears down every
 * visual piece after killing its running tweens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Menu;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;


namespace Assets._Scripts.Game.UI
{
    class Tytor : MonoBehaviour, IPanel, IPointerClickHandler
    {
        /// <summary>
        /// Receives the transform of each image that EnableArray turns on, through its Play method.
        /// </summary>
        public ActionController ActionController;
        public bool IsActive { get; private set; }

        [SerializeField]
        private float _speed = 0.2f;
        [SerializeField]
        private AnimationCurve _curve;
        /// <summary>
        /// Target alpha of the Shadow overlay when Show fades it in from fully transparent over
        /// _speed along _curve.
        /// </summary>
        [SerializeField]
        private float _endFade;
        public Image Arrow;
        public Image Area;
        public Image Circle;
        public Image Shadow;
        public GameObject ResetInfo;
        /// <summary>
        /// Click targets addressed by fixed index: 0 first skill, 1 skill popup, 5 reset, 6 and 7
        /// second skill, 8 mage popup and perk, 10 next level. Any call that reaches index 10 needs
        /// at least 11 entries.
        /// </summary>
        public Image[] Areas;
        /// <summary>
        /// Glow images. ShowPerk uses only index 0, while HideAll disables every entry.
        /// </summary>
        public Image[] LightAreas;

        /// <summary>
        /// Stored by key presence only: the getter checks HasKey and never reads the stored 1, so
        /// clearing the flag deletes the key.
        /// </summary>
        public bool IsFirstSkillDone
        {
            get { return PlayerPrefs.HasKey("FirstSkillKey_OAKINb;ma987y"); }
            set
            {
                if (value)
                {
                    // The getter is read before SetInt below, so the analytics call fires only the
                    // first time the flag goes from unset to set.
                    if (value && !IsFirstSkillDone)
                        Analytics.ClickOnScill();

                    PlayerPrefs.SetInt("FirstSkillKey_OAKINb;ma987y", 1);
                }
                else PlayerPrefs.DeleteKey("FirstSkillKey_OAKINb;ma987y");
            }
        }
        /// <summary>
        /// Follows the same presence-only pattern as IsFirstSkillDone but without analytics; the
        /// flags below follow it too.
        /// </summary>
        public bool IsPerkDone
        {
            get { return PlayerPrefs.HasKey("PerkKey_hbn657687980h"); }
            set
            {
                if (value) PlayerPrefs.SetInt("PerkKey_hbn657687980h", 1);
                else PlayerPrefs.DeleteKey("PerkKey_hbn657687980h");
            }
        }

        public bool IsSkillPopUpDone
        {
            get { return PlayerPrefs.HasKey("SkillPopUpKey_Ky789)*_)HIN"); }
            set
            {
                if (value) PlayerPrefs.SetInt("SkillPopUpKey_Ky789)*_)HIN", 1);
                else PlayerPrefs.DeleteKey("SkillPopUpKey_Ky789)*_)HIN");
            }
        }
        public bool IsMagicSkillPopUpDone
        {
            get { return PlayerPrefs.HasKey("MagicSkillPopUp_9u8g76&D*F^g97"); }
            set
            {
                if (value) PlayerPrefs.SetInt("MagicSkillPopUp_9u8g76&D*F^g97", 1);
                else PlayerPrefs.DeleteKey("MagicSkillPopUp_9u8g76&D*F^g97");
            }
        }

        public bool IsAreaAttackDone
        {
            get { return PlayerPrefs.HasKey("AreaAttackKey_nayrt76*(*YVB56t7bn"); }
            set
            {
                if (value) PlayerPrefs.SetInt("AreaAttackKey_nayrt76*(*YVB56t7bn", 1);
                else PlayerPrefs.DeleteKey("AreaAttackKey_nayrt76*(*YVB56t7bn");
            }
        }
        public bool IsResetDone
        {
            get { return PlayerPrefs.HasKey("ResetKey_MOy789h&89j231"); }
            set
            {
                if (value) PlayerPrefs.SetInt("ResetKey_MOy789h&89j231", 1);
                else PlayerPrefs.DeleteKey("ResetKey_MOy789h&89j231");
            }
        }


        /// <summary>
        /// Leaves Shadow, IsActive and TytorPause alone, because Hide and HideWithoutPlay handle
        /// those. Circle has tweens on both the image (fade) and its RectTransform (Rotate), so
        /// both are killed to stop the endless rotation.
        /// </summary>
        void HideAll()
        {
            HideArea();

            if (Circle != null)
            {
                Circle.DOKill();
                Circle.rectTransform.DOKill();
                Circle.enabled = false;
            }

            // Unlike Circle and Area, these arrays are walked without null checks, so a null slot
            // would throw here.
            foreach (var image in Areas)
            {
                image.enabled = false;
            }

            foreach (var image in LightAreas)
            {
                image.enabled = false;
            }

            ResetInfo.SetActive(false);

            HideArrow();
        }

        #region Skills

        public void ShowFirstSkill()
        {
            if (IsFirstSkillDone)
                return;
            // The flag is set before anything is shown, so the prompt does not come back on a
            // later run even if this step is abandoned.
            IsFirstSkillDone = true;
            Show();
            ShowArrow(Areas[0].transform);
            ShowArea(Areas[0]);
            EnableArray(Areas[0]);
        }

        public void ShowSecondSkill(int skillId, Vector2 place)
        {
            if (IsAreaAttackDone)
                return;
            IsAreaAttackDone = true;
            // Deferred by 0.1 on GameController's Schedule. The flag is already set, so a second
            // call during that delay returns early.
            GameController.Instance.Schedule.Registrate(0.1f, () =>
            {
                Show();
                // Assigning transform.position places the area-6 target at the passed point in
                // world space.
                Areas[6].transform.position = place;
                EnableArray(Areas[6]);
                ShowArea(Areas[6]);
                ShowArrow(Areas[6].transform);
                var areaEvent = Areas[6].GetComponent<AreaEvent>();
                // Clearing listeners first stops repeated setups from stacking handlers on the
                // same AreaEvent.
                areaEvent.ClickedEvent.RemoveAllListeners();
                // A click on the area starts the spinning Circle, removes the highlight, uses the
                // given skill, then enables Areas[7] and moves the arrow to it.
                areaEvent.ClickedEvent.AddListener(() =>
                {
                    Circle.enabled = true;
                    Circle.DOFade(1, 0.3f);
                    Rotate(Circle.rectTransform);
                    HideArea();
                    GameController.Instance.GameUi.UseSkill(skillId);
                    EnableArray(Areas[7]);
                    ShowArrow(Areas[7].transform);
                });
                // WaveController.Init reserves one Wolf in the pool when no wave uses wolves and
                // IsAreaAttackDone is unset, so this fetch has an object to take.
                var plant = GameController.Instance.WaveController.EnemyPool.GetFreeObject(EnemyClass.Wolf);
                plant.transform.position = Vector3.zero;
                plant.Stan(2);
            });
        }
        #endregion
        #region Record

        public void ShowNextLevel()
        {
            // Places Areas[10] 0.6 units above the menu element for Save.Instance.LastLevel. A
            // click on it replays a click on that element with a null event. Neither Show nor any
            // flag is touched here.
            Areas[10].transform.position = MenuController.Instance.MenuUi.Elements[Save.Instance.LastLevel].transform.position + new Vector3(0,0.6f);
            var areaEvent = Areas[10].GetComponent<AreaEvent>();
            areaEvent.ClickedEvent.AddListener(() =>
            {
                MenuController.Instance.MenuUi.Elements[Save.Instance.LastLevel].OnPointerClick(null);
            });
        }
        #endregion
        #region Skill Popup
        public void ShowSkillPopUp()
        {
            if (IsSkillPopUpDone)
                return;
            IsSkillPopUpDone = true;
            Show();
            ShowArea(Areas[1]);
            EnableArray(Areas[1]);
            ShowArrow(Areas[1].transform);
        }
        #endregion
        #region Mage Skill Popup
        public void ShowMageSkillPopUp()
        {
            if(IsMagicSkillPopUpDone)
                return;
            IsMagicSkillPopUpDone = true;
            Show();
            ShowArea(Areas[8]);
            EnableArray(Areas[8]);
            ShowArrow(Areas[8].transform);
        }
        #endregion
        #region Perks

        /// <summary>
        /// Lights LightAreas[0] instead of positioning Area, and calls Show last.
        /// </summary>
        public void ShowPerk()
        {
            if (IsPerkDone)
                return;
            IsPerkDone = true;
            EnableArray(Areas[8]);
            ShowLight(LightAreas[0]);
            ShowArrow(Areas[8].transform);
            Show();
        }
        #endregion
        #region Base Features

        /// <summary>
        /// Alpha is reset to 0 first, so every Show fades from transparent up to _endFade, even
        /// after an earlier fade finished. GameController.Instance is null-checked because it may
        /// be absent.
        /// </summary>
        public void Show()
        {
            IsActive = true;
            if (GameController.Instance)
                GameController.Instance.TytorPause = true;
            Shadow.enabled = true;
            Shadow.color = new Color(0,0,0,0);
            Shadow.DOFade(_endFade, _speed).SetEase(_curve);
        }

        public void Hide()
        {
            IsActive = false;
            if (GameController.Instance)
                GameController.Instance.TytorPause = false;
            Shadow.enabled = false;
            HideAll();
        }

        /// <summary>
        /// Clears the visuals but keeps IsActive and TytorPause as they were, so a paused game
        /// stays paused.
        /// </summary>
        public void HideWithoutPlay()
        {
            Shadow.enabled = false;
            HideAll();
        }

        #endregion

        /// <summary>
        /// Raycasts all UI under the pointer and walks the hits in EventSystem order, stopping at
        /// the first one that is an enabled image in Areas. Disabled areas are skipped, so only the
        /// current step reacts. A click on no matching image, or on one without an AreaEvent, does
        /// nothing.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            List<RaycastResult> hitObjects = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, hitObjects);
            Image image = null; 
            foreach (var raycastResult in hitObjects)
            {
                image = Areas.FirstOrDefault(area => area.enabled && area.gameObject == raycastResult.gameObject);
                if (image != null)
                {
                    break;
                }
            }
            if (image != null)
            {
                var areaEvent = image.GetComponent<AreaEvent>();
                if (areaEvent) areaEvent.ClickedEvent.Invoke();
            }
        }

        /// <summary>
        /// Enables Areas[5] and the ResetInfo panel, without the Area highlight or the arrow.
        /// </summary>
        public void ShowReset()
        {
            if (IsResetDone)
                return;
            IsResetDone = true;
            Show();
            EnableArray(Areas[5]);
            ResetInfo.SetActive(true);
        }

        public void SetPlayerTerget()
        {
            // Target gets the offset from the player to Areas[7], not an absolute point; for
            // example, a player at (1,2,0) and the area at (4,6,0) give (3,4,0).
            Player.Instance.Target = Areas[7].transform.position - Player.Instance.transform.position;
        }

        /// <summary>
        /// Existing tweens are killed first so repeated calls do not stack movements. The arrow
        /// then yo-yos linearly, one second each way, between two offsets from the target.
        /// </summary>
        public void ShowArrow(Transform target)
        {
            Arrow.transform.DOKill();
            Arrow.enabled = true;
            // Offset is the sprite's half size plus one unit on every axis; with extents
            // (0.5,0.5,0) and the target at the origin, it starts at (1.5,1.5,1) and the tween
            // goes to (1,1,0.5).
            Arrow.transform.position = target.position + Arrow.sprite.bounds.extents + Vector3.one;
            Feature.Invoke(null, () => Arrow.transform.DOMove(
                target.position + Arrow.sprite.bounds.extents + Vector3.one * 0.5f, 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo));
        }

        public void HideArrow()
        {
            Arrow.transform.DOKill();
            Arrow.enabled = false;
        }

        /// <summary>
        /// Copies the target's RectTransform layout onto the shared Area highlight so it covers the
        /// same rectangle. This matches only when both sit in the same parent layout space, since
        /// anchors and offsets are parent-relative.
        /// </summary>
        public void ShowArea(Image image)
        {
            Area.gameObject.SetActive(true);
            Area.rectTransform.anchorMax = image.rectTransform.anchorMax;
            Area.rectTransform.anchorMin = image.rectTransform.anchorMin;
            Area.rectTransform.anchoredPosition = image.rectTransform.anchoredPosition;
            Area.rectTransform.offsetMax = image.rectTransform.offsetMax;
            Area.rectTransform.offsetMin = image.rectTransform.offsetMin;
            Area.rectTransform.pivot = image.rectTransform.pivot;
            Area.rectTransform.sizeDelta = image.rectTransform.sizeDelta;
        }

        /// <summary>
        /// Enables the image at once and hands its transform to ActionController.Play in a callback
        /// passed to the Invoke extension on 0.1f.
        /// </summary>
        public void EnableArray(Image image)
        {
            image.enabled = true;
            0.1f.Invoke(() =>
            {
                ActionController.Play(image.transform);
            });
        }

        /// <summary>
        /// Fades from transparent to full alpha after a 0.2 delay, then pulses forever between 1
        /// and 0.65, one second each way.
        /// </summary>
        public void ShowLight(Image image)
        {
            image.enabled = true;
            image.color = new Color(1,1,1,0);
            image.DOFade(1, 0.2f).SetDelay(0.2f).OnComplete(()=>
            {
                image.DOFade(0.65f, 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            });
        }
        /// <summary>
        /// Kills the pulse and jumps to half alpha, then scales to 2 while fading out over 0.2, and
        /// disables the image when the fade completes.
        /// </summary>
        public void HideLight(Image image)
        {
            image.DOKill();
            image.color = new Color(1,1,1, 0.5f);
            image.transform.DOScale(2, 0.2f);
            image.DOFade(0, 0.2f).OnComplete(() =>
            {
                image.enabled = false;
            });
        }

        public void HideArea()
        {
            if (Area != null)
                Area.gameObject.SetActive(false);
        }

        /// <summary>
        /// Loops forever, 5 seconds per cycle, toward 40 on x and a full 360 turn on z.
        /// FastBeyond360 lets z travel past 360 instead of taking the shortest path.
        /// </summary>
        public void Rotate(RectTransform rt)
        {
            rt.DORotate(new Vector3(40, 0, 360), 5, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        }

    }

}
