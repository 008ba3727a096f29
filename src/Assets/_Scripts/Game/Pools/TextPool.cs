/*
 * Keeps a pool of prefab instances that show numbers as rows of sprites, one sprite per digit,
 * with optional icons before or after. Init must run first: it creates both lists and parks ten
 * inactive copies at HoldPlace. The explicit GetFreeObject takes an existing object through the
 * Distinct and Some helpers, or makes a new one, and marks it in use. The public overload then
 * blanks the object's child SpriteRenderers and lays out the text. ReturnObject parks the object
 * again, while RemoveObject destroys it.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets._Scripts.Game
{
    internal class TextPool : MonoBehaviour, IObjectsPooller<Transform>, IInitializable
    {
        /// <summary>
        /// Each instance's child SpriteRenderers are the letter slots, and the first one is cloned
        /// when a text needs more slots.
        /// </summary>
        public Transform TextPrefab;
        public Vector2 HoldPlace;
        /// <summary>
        /// Indexed by digit value, so '7' - '0' selects Nums[7].
        /// </summary>
        public Sprite[] Nums; //0-9
        /// <summary>
        /// GetFreeObject uses index 0 after "Crit", 1 before "+", 2 after "+" or before "+Gold", 3
        /// after "Magic" and 4 after "Druid".
        /// </summary>
        public Sprite[] SpecialSprites; //Critical //+ //Gold

        public List<Transform> AllObjects { get; set; }
        public List<Transform> InUseObjects { get; set; }

        /// <summary>
        /// Registers the object as free: it is parked and hidden but not added to InUseObjects.
        /// </summary>
        public void AddObject(Transform @object)
        {
            @object.transform.position = HoldPlace;
            AllObjects.Add(@object);
            @object.gameObject.SetActive(false);
        }

        /// <summary>
        /// Drops the object from both lists before destroying it, so neither list keeps a destroyed
        /// object.
        /// </summary>
        public void RemoveObject(Transform @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }

        Transform IObjectsPooller<Transform>.GetFreeObject()
        {
            var all = AllObjects.Distinct(InUseObjects);
            Transform require = null;
            // A new instance is created and registered only when the helper result is null or
            // empty.
            if (all != null && all.Count > 0)
                require = all.Some();
            else
            {
                require = Instantiate(TextPrefab);
                AddObject(require);
            }

            // Reused and new objects alike are marked in use and shown.
            InUseObjects.Add(require);
            require.gameObject.SetActive(true);

            return require;
        }

        public Transform GetFreeObject(string text, Color color, int fontSize)
        {
            Transform free = ((IObjectsPooller<Transform>)this).GetFreeObject();
            List<SpriteRenderer> letters = new List<SpriteRenderer>(free.GetComponentsInChildren<SpriteRenderer>());
            int index = 0;
            float space = 0f;
            Sprite additional = null;

            // Blanks every slot so that glyphs from an earlier, longer text don't stay visible.
            foreach (SpriteRenderer spriteRenderer in letters)
            {
                spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
                spriteRenderer.sprite = null;
            }
            // An "Ignore" text returns the object blank, still active and counted as in use.
            if (text.StartsWith("Ignore"))
                return free;

            // Only the first matching keyword applies and it is stripped. Icons drawn before the
            // number advance index, so for "+25" the plus is at slot 0, 2 and 5 are at 1 and 2,
            // and SpecialSprites[2] is at 3.
            if (text.StartsWith("Crit"))
            {
                additional = SpecialSprites[0];
                text = text.Remove(0, "Crit".Length);
            }
            else if (text.StartsWith("+Gold"))
            {
                SetLeter(free, letters, SpecialSprites[2], color, index, space);
                text = text.Remove(0, "+Gold".Length);
                ++index;
            }
            else if (text.StartsWith("+"))
            {
                SetLeter(free, letters, SpecialSprites[1], color, index, space);
                additional = SpecialSprites[2];
                text = text.Remove(0, 1);
                ++index;
            }
            else if (text.StartsWith("Magic"))
            {
                additional = SpecialSprites[3];
                text = text.Remove(0, "Magic".Length);
            }
            else if (text.StartsWith("Druid"))
            {
                additional = SpecialSprites[4];
                text = text.Remove(0, "Druid".Length);
            }


            // Every remaining char must be a digit or a space, since it indexes Nums directly.
            foreach (char letter in text)
            {
                // A space draws nothing but widens the gap before the next sprite by 0.01; the gap
                // resets after that sprite.
                if (letter == ' ')
                {
                    space = 0.01f;
                    continue;
                }
                SetLeter(free, letters, Nums[letter - '0'], color, index, space);
                space = 0f;
                ++index;
            }
            if (additional != null)
                SetLeter(free, letters, additional, color, index++, space);

            // Half the world width from the first sprite's left edge to the last used sprite's
            // right edge. Three 1-unit sprites spanning -0.5 to 2.5 give 1.5, so the row moves to
            // -2 to 1.
            float section = (letters[index - 1].bounds.max.x - letters[0].bounds.min.x) / 2;
            foreach (SpriteRenderer spriteRenderer in letters.GetRange(0, index))
                spriteRenderer.transform.position -= new Vector3(section, 0);

            // ReturnObject sets the scale back to one.
            free.localScale = new Vector3(.7f, .7f);
            return free;
        }

        /// <summary>
        /// Reuses slot index or clones renderers[0] under obj, then appends the clone so that later
        /// index - 1 lookups find it. Clones remain children of the pooled object and are reused on
        /// later calls.
        /// </summary>
        private void SetLeter(Transform obj, List<SpriteRenderer> renderers, Sprite sprite, Color color, int index,
            float spacing)
        {
            var renderer = renderers.Count > index
                ? renderers[index]
                : Instantiate(renderers[0], obj, false);
            renderer.sprite = sprite;
            renderer.color = color;
            if (!renderers.Contains(renderer))
                renderers.Add(renderer);

            // Later sprites sit right of the previous one by both half-widths plus spacing;
            // half-widths of 0.2 and 0.3 give an offset of 0.5.
            if (index == 0)
            {
                renderer.transform.localPosition = Vector3.zero;
                return;
            }
            var prev = renderers[index - 1];
            renderer.transform.localPosition = prev.transform.localPosition +
                                               new Vector3(
                                                   spacing + prev.bounds.extents.x +
                                                   renderer.bounds.extents.x, 0);
        }

        public void ReturnObject(Transform @object)
        {
            // Stops any DOTween tweens on this transform before it is parked.
            @object.DOKill();
            @object.position = HoldPlace;
            @object.gameObject.SetActive(false);
            @object.localScale = Vector3.one;
            InUseObjects.Remove(@object);
        }

        public void Init()
        {
            AllObjects = new List<Transform>();
            InUseObjects = new List<Transform>();

            // Prewarms ten inactive instances.
            for (int i = 0; i < 10; i++)
                AddObject(Instantiate(TextPrefab));
        }
    }
}
