/*
 * Base for animated characters. It keeps current Stats beside DefaultStats and drives Animator
 * bools from AnimState. It pauses and resumes animation, collider and DOTween movement together,
 * and raises the death and attack callbacks passed to Init. Subclasses supply trigger handling,
 * Update, damage and the restoring of animation speed. Characters are ordered by vertical
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Scripts.Game
{
    public abstract class Character : MonoBehaviour, IPauseble, IEquatable<Character>, IComparable<Character>,
        IComparer<Character>
    {
        public Stats Stats;
        public Stats DefaultStats;
        public virtual Vector2 Target { get; set; }

        /// <summary>
        /// The setter pauses the transform's tweens even when enabling, which is why Restore calls
        /// DOPlay only after setting EnableAnim.
        /// </summary>
        public virtual bool EnableAnim
        {
            get => Animator.enabled;
            set
            {
                Animator.enabled = value;
                transform.DOPause();
            }
        }

        [Range(0, 1)] [SerializeField] protected float AttackDelay;
        [Header("Damage text settings")] public Vector3 StartPosOffset;
        public AnimState AnimState;
        public FadeMode FadeMode;

        [Space(20)] [SerializeField] protected Animator Animator;

        [SerializeField] protected Collider2D Collider;
        [SerializeField] protected Rigidbody2D Rigidbody;

        public Dictionary<SpriteRenderer, int> SortingOrders;

        public float MinX = -1;
        public float MaxX = 1f;
        public float MinY = 1;
        public float MaxY = 2;

        private Keyframe _startFade;

        private float _attackTime;
        private readonly List<Tween> _list = new List<Tween>();

        protected abstract void OnTriggerEnter2D(Collider2D collision);
        protected abstract void Update();
        public abstract bool GetDamage(int damage, string description = "");

        /// <summary>
        /// Reading this property has a side effect: a true result blocks further true results for
        /// 0.1 seconds, so read it only when an attack will follow.
        /// </summary>
        protected bool CanAttack
        {
            get
            {
                if (_attackTime > Time.time)
                    return false;
                _attackTime = Time.time + 0.1f;
                return true;
            }
        }

        public virtual void Init(Action onDeath, Action onAttack)
        {
            // Assigning instead of adding replaces handlers from an earlier Init, so repeated Init
            // calls do not stack callbacks.
            _onDeath = onDeath;
            _onAttack = onAttack;
        }

        public virtual void Reinit()
        {
            AnimState = AnimState.Idle;
            Restore();
            SetAnimation(AnimState);
        }

        //запустить анимацию
        public virtual void Attack()
        {
            AnimState = AnimState.Attack;
            SetAnimation(AnimState);
        }

        #region Методы перехода состояний

        public virtual void Move()
        {
            AnimState = AnimState.Move;
            SetAnimation(AnimState);
        }

        public virtual void Death()
        {
            AnimState = AnimState.Death;
            SetAnimation(AnimState);
        }

        protected virtual void SetAnimation(AnimState state)
        {
            var anims = new List<AnimState>
            {
                AnimState.Attack,
                AnimState.Death,
                AnimState.Idle,
                AnimState.Move,
                AnimState.Heal,
                AnimState.Exhortation,
                AnimState.Teleportation,
                AnimState.Resurrection,
                AnimState.Egg
            };
            anims.Remove(state);

            // The requested state's bool is set true and every other listed state's bool is set
            // false. Names the Animator lacks are skipped, so controllers with only some of these
            // states still work.
            if (Animator.parameters.Any(parameter => parameter.name == state.ToString()))
            {
                Animator.SetBool(state.ToString(), true);
            }

            foreach (var el in anims)
            {
                if (Animator.parameters.Any(parameter => parameter.name == el.ToString()))
                {
                    Animator.SetBool(el.ToString(), false);
                }
            }
        }

        #endregion

        /// <summary>
        /// Copies the ten listed fields from DefaultStats back into Stats one by one.
        /// </summary>
        protected virtual void RestoreFromDefault()
        {
            Stats.Hp = DefaultStats.Hp;
            Stats.Speed = DefaultStats.Speed;
            Stats.AttackForce = DefaultStats.AttackForce;
            Stats.Exp = DefaultStats.Exp;
            Stats.Range = DefaultStats.Range;
            Stats.CritChance = DefaultStats.CritChance;
            Stats.CritDamage = DefaultStats.CritDamage;
            Stats.CooldownBonus = DefaultStats.CooldownBonus;
            Stats.FireRate = DefaultStats.FireRate;
            Stats.FireSpeed = DefaultStats.FireSpeed;
        }

        #region Показ текста

        protected internal virtual void ShowText(string shownText, Color main, int fontSize)
        {
            var trf = GameController.Instance.TextPool.GetFreeObject(shownText, main, fontSize);
            // The text starts at the character plus StartPosOffset, shifted sideways by a random
            // amount between MinX and MaxX. It goes back to TextPool when ActionController
            // finishes with it.
            trf.position = transform.position + StartPosOffset + new Vector3(Random.Range(MinX, MaxX), 0, 0);
            GetComponent<ActionController>().Play(trf, () => GameController.Instance.TextPool.ReturnObject(trf));
        }

        #endregion

        #region Методы перехода состояний

        public virtual void Pause()
        {
            Animator.speed = 0;
            EnableAnim = false;
            // The collider stays disabled while paused, so the character gets no trigger contacts
            // until Restore.
            Collider.enabled = false;
            transform.DOPause();
        }

        public virtual void Restore()
        {
            // Brings back the Animator speed that Pause set to zero.
            SetAnimationSpeed();
            EnableAnim = true;
            Collider.enabled = true;
            transform.DOPlay();
        }

        #endregion

        public virtual void OnAttackDelay()
        {
            // Delays under 0.01 are ignored. Otherwise the animation freezes, and
            // SetAnimationSpeed is invoked by name after AttackDelay seconds, so that method name
            // must stay as it is.
            if (AttackDelay < 0.01f) return;
            Animator.speed = 0;
            Invoke("SetAnimationSpeed", AttackDelay);
        }

        protected abstract void SetAnimationSpeed();

        #region События

        protected event Action _onDeath;
        protected event Action _onAttack;

        protected virtual void OnDeath()
        {
            _onDeath?.Invoke();
        }

        protected virtual void OnAttack()
        {
            _onAttack?.Invoke();
        }

        #endregion

        #region Методы перегрузки

        public bool Equals(Character other)
        {
            if (other == null)
                return false;

            var otherPosition = other.transform.position;
            // Characters at the same y count as equal even when they are different objects.
            return otherPosition.y.Equals(transform.position.y) || this == other;
        }

        public int CompareTo(Character other)
        {
            var otherPosition = other.transform.position;
            // The comparison is reversed, so higher y sorts first. With this at y 1 and other at y
            // 2 the result is 1, so this one goes after.
            return otherPosition.y.CompareTo(transform.position.y);
        }

        public int Compare(Character x, Character y)
        {
            return x.CompareTo(y);
        }

        #endregion
    }
}
