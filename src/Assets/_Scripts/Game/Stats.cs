/*
 * Holds a character's serialized numbers behind properties. Hp, Speed, AttackForce, Exp, Range and
 * FireRate store the value first, then raise their change event with it, even when the value is
 * unchanged. CritChance, CritDamage, CooldownBonus and FireSpeed raise nothing. Writing the
 * lowercase public fields directly skips every event.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Game
{
    public class Stats: MonoBehaviour
    {
        public float hp;
        public float speed;
        public float attackForce;
        public float exp;
        public float range;
        /// <summary>
        /// Code defaults; values serialized in the inspector replace them.
        /// </summary>
        public float critChance = 0.15f;
        public float critDamage = 2f;
        public float cooldownBonus = 1f;
        public float fireRate;
        public float fireSpeed; 

        /// <summary>
        /// Handlers see the new value already stored, so reading Hp inside them gives the same
        /// number.
        /// </summary>
        public float Hp
        {
            get { return hp; }
            set
            {
                hp = value;
                if (OnHpChange != null) OnHpChange(value);
            }
        }

        public float Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                if (OnSpeedChange != null) OnSpeedChange(value);
            }
        }

        public float AttackForce
        {
            get { return attackForce; }
            set
            {
                attackForce = value;
                if (OnAttackForceChange != null) OnAttackForceChange(value);
            }
        }

        public float Exp
        {
            get { return exp; }
            set
            {
                exp = value;
                if (OnExpChange != null) OnExpChange(value);
            }
        }

        public float Range
        {
            get { return range; }
            set
            {
                range = value;
                if (OnRangeChange != null) OnRangeChange(value);
            }
        }

        public float CritChance
        {
            get { return critChance; }
            set { critChance = value; }
        }

        public float CritDamage
        {
            get { return critDamage; }
            set { critDamage = value; }
        }

        public float CooldownBonus
        {
            get { return cooldownBonus; }
            set { cooldownBonus = value; }
        }

        public float FireRate
        {
            get { return fireRate; }
            set
            {
                fireRate = value;
                if (OnFireRateChange != null) OnFireRateChange(value);
            }
        }

        public float FireSpeed
        {
            get { return fireSpeed; }
            set { fireSpeed = value; }
        }

        public event Action<float> OnHpChange;
        public event Action<float> OnSpeedChange;
        public event Action<float> OnAttackForceChange;
        public event Action<float> OnExpChange;
        public event Action<float> OnRangeChange;
        public event Action<float> OnAttackSpeedChange;
        public event Action<float> OnFireRateChange;
    }
}
