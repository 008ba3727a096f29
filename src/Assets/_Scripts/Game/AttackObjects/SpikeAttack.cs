/*
 * Places a spike trap whose layout has one, two or three collider areas, chosen by the skill's
 * first parameter. Repeated registered strikes then damage each in-use enemy standing inside an
 * active area. The second parameter times both Hide and the strikes, TrapDeltaTime spaces the
 * strikes, and the third parameter is the damage.
 */
using System;
using System.Linq;
using Assets._Scripts.Game.Enemies;
using Assets._Scripts.Menu;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    internal class SpikeAttack : AreaAttack
    {
        public Collider2D[] Area;
        public float TrapDeltaTime = 1;

        public override void PlayOn(Vector2 position)
        {
            transform.position = position;
            var spikeTrap = GameData.Instance.GetSkillParams(Skills.SpikeTrap);
            Schedule.Registrate(spikeTrap[1], new Action(Hide));
            // Offsets are reset first so each layout starts from the trap centre. A count other
            // than 1, 2 or 3 leaves the areas' active states as they were.
            Area[0].transform.localPosition = Vector3.zero;
            Area[1].transform.localPosition = Vector3.zero;
            Area[2].transform.localPosition = Vector3.zero;
            // The count is matched with a 0.01 tolerance instead of exact equality.
            if (Math.Abs(spikeTrap[0] - 1) < 0.01f)
            {
                Area[0].gameObject.SetActive(true);
                Area[0].transform.localPosition = Vector3.zero;
                Area[1].gameObject.SetActive(false);
                Area[2].gameObject.SetActive(false);
            }

            if (Math.Abs(spikeTrap[0] - 2) < 0.01f)
            {
                Area[0].gameObject.SetActive(true);
                // With two areas, one sits above the centre and one below it, each shifted by half
                // its own height.
                Area[0].transform.localPosition = new Vector3(0, Area[0].bounds.extents.y);
                Area[1].gameObject.SetActive(true);
                Area[1].transform.localPosition = new Vector3(0, -Area[1].bounds.extents.y);
                Area[2].gameObject.SetActive(false);
            }

            if (Math.Abs(spikeTrap[0] - 3) < 0.01f)
            {
                Area[0].gameObject.SetActive(true);
                // With three areas, two sit on the left (one above, one below) and the third sits
                // on the right at centre height, each shifted by its own bounds extents.
                Area[0].transform.localPosition = new Vector3(-Area[0].bounds.extents.x, Area[0].bounds.extents.y);
                Area[1].gameObject.SetActive(true);
                Area[1].transform.localPosition = new Vector3(-Area[1].bounds.extents.x, -Area[1].bounds.extents.y);
                Area[2].gameObject.SetActive(true);
                Area[2].transform.localPosition = new Vector3(Area[2].bounds.extents.x, 0);
            }

            void Strike()
            {
                // Enemies are looked up on every strike, so enemies that walk in after placement
                // are also hit.
                var enemies = GetEnamyInArray();
                if (enemies == null || enemies.Length == 0) return;
                foreach (var enemy in enemies)
                {
                    if (enemy.GetDamage((int) spikeTrap[2], string.Empty))
                        AchievementPanel.RegistrateDeath(enemy.Class, false, true, false);
                }
            }

            Schedule.Registrate(spikeTrap[1], TrapDeltaTime, new Action(Strike));
        }

        protected override Enemy[] GetEnamyInArray()
        {
            // An enemy counts when its position lies inside any active area. Because of Any, an
            // enemy inside two overlapping areas is still hit once per strike.
            return WaveController.Instance.EnemyPool.InUseObjects
                .Where(enemy => Area.Any(d => d.gameObject.activeSelf && d.OverlapPoint(enemy.transform.position)))
                .ToArray();
        }

        public override void Pause()
        {
        }

        public override void Restore()
        {
        }
    }
}
