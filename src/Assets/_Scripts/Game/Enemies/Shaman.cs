/*
 * A ranged enemy that heals its wounded allies. Each attack checks a cooldown and whether any
 * in-use, on-screen enemy is below its default Hp. If so, it plays the heal animation, and OnHeal
 * later restores one target to full health.
 */
using System;
using System.Linq;
using Assets._Scripts.All;
using UnityEngine;

namespace Assets._Scripts.Game.Enemies
{
    class Shaman : RangedFighter
    {
        #region Data

        private float _nextHealTime;
        public float HealCooldown = 4f;

        #endregion

        #region Prop

        private bool IsPossiblyHeal { get { return GameController.Instance.WaveController.EnemyPool.InUseObjects.Any(e => e.Stats.Hp < e.DefaultStats.Hp && e.IsOnScen); } }

        #endregion

        public override void Init(Action onDeath, Action onAttack)
        {
            base.Init(onDeath, onAttack);

            _onAttack += () =>
            {
                // The cooldown is checked first, and the timer is set only when a heal really
                // starts.
                if (_nextHealTime < Time.time && IsPossiblyHeal)
                {
                    _nextHealTime = HealCooldown + Time.time;
                    Heal();
                }
            };
        }

        private void Heal()
        {
            SetAnimation(AnimState.Heal);
        }

        public bool OnHeal()
        {
            var list = GameController.Instance.WaveController.EnemyPool.InUseObjects.Where(e => e.Stats.Hp < e.DefaultStats.Hp && e.IsOnScen).ToList();

            // Returns false when nobody is hurt, so the caller can tell that no heal took place.
            if (list.Count == 0)
                return false;

            // A wounded shaman heals itself first; otherwise Some picks one damaged enemy.
            Enemy target = Stats.Hp < DefaultStats.Hp
                ? this
                : list.Some();

            // A target with default 100 and current 40 gets +60 and is set back to 100.
            var heal = (int)(target.DefaultStats.Hp - target.Stats.Hp);

            target.Stats.Hp = target.DefaultStats.Hp;
            target.ShowText("+" + heal, Color.green, 35);
            SetAnimation(AnimState.Attack);

            return true;
        }
    }
}
