/*
 * Enemy is the shared base for the game's enemies. It tracks screen presence, stun, root and curse
 * flags, an HP bar with a delayed mask, and draw order. When `IsOnScen` becomes true, the enemy is
 * inserted into the static OrderList by height; `Sort` spaces each entry's sorting orders by 50.
 * Hits from player projectiles come in through `OnTriggerEnter2D`, then `GetArrowDamage`, then
 * `GetDamage`. A hit that drops HP to zero calls `Death`. `Death` cancels pending schedules,
 * resets stats, hides the bar, disables the collider and fires `OnDeath`. Subclasses supply `Stop`
 * and the movement logic.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Assets._Scripts.All;
using Assets._Scripts.Game.AttackObjects;
using Assets._Scripts.Menu;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace Assets._Scripts.Game.Enemies
{
    public abstract class Enemy : Character
    {
        public EnemyClass Class;
        /// <summary>
        /// Delay is how many seconds pass before HpMask follows the HP bar; HideTime is how long
        /// that follow-up tween lasts.
        /// </summary>
        [Range(0.1f, 2f)] public float Delay = 1f;
        [Range(0.1f, 2f)] public float HideTime = .6f;
        public Transform Hp;
        public Transform HpHolder;
        public Transform HpMask;
        /// <summary>
        /// This list is shared by every enemy and replaced with an empty one whenever a scene
        /// unloads.
        /// </summary>
        public static List<Character> OrderList;
        public Transform Roots;
        public string DefaultAnimation;
        /// <summary>
        /// These are ids of schedules created by `RegistrateEffect`; `Death` cancels them all.
        /// </summary>
        private List<int> _scheduleIds = new List<int>();
        /// <summary>
        /// This is the speed table used by `SetAnimation` and `SetAnimationSpeed`; each state
        /// starts at speed 1.
        /// </summary>
        public List<AnimSpeed> AnimSpeedDictionary = new List<AnimSpeed>
        {
            new AnimSpeed { State = AnimState.Attack, Speed = 1f },
            new AnimSpeed { State = AnimState.Move, Speed = 1f },
            new AnimSpeed { State = AnimState.Death, Speed = 1f },
            new AnimSpeed { State = AnimState.Egg, Speed = 1f },
            new AnimSpeed { State = AnimState.Exhortation, Speed = 1f },
            new AnimSpeed { State = AnimState.Heal, Speed = 1f },
            new AnimSpeed { State = AnimState.Idle, Speed = 1f },
            new AnimSpeed { State = AnimState.Resurrection, Speed = 1f },
            new AnimSpeed { State = AnimState.Teleportation, Speed = 1f },
        };
        private Animator _stanAanim;
        private int _arrowLastId;
        private int _arrowCount;
        private Vector3 _startScale;
        private bool _isOnScen;
        private bool _isDeath = true;
        private Vector2 _target;
        /// <summary>
        /// `_hpSchedule` is non-null while the mask catch-up is pending. A non-null `_stanSchedule`
        /// is what makes `IsStan` true.
        /// </summary>
        private int? _hpSchedule;
        private int? _stanSchedule;
        public abstract void Stop();
        static Enemy()
        {
            OrderList = new List<Character>();
            SceneManager.sceneUnloaded += _ => OrderList = new List<Character>();
        }
        public bool IsDeath
        {
            get => _isDeath;
            set
            {
                _isDeath = value;
                // Marking the enemy dead kills its transform tweens, which ends any movement in
                // progress.
                if (_isDeath) transform.DOKill();
            }
        }
        public bool IsOnScen
        {
            get => _isOnScen;
            set
            {
                _isOnScen = value;
                if (value)
                {
                    var index = 0;
                    // The default animation starts immediately, with a zero-length crossfade on
                    // the base layer.
                    Animator.CrossFade(DefaultAnimation, 0, Animator.GetLayerIndex("Base Layer"), 0);
                    // OrderList runs from highest y to lowest; the enemy goes before the first
                    // entry that sits lower. For y values [3, 1, -2] and own y 0, the index is 2,
                    // giving [3, 1, 0, -2].
                    foreach (var item in OrderList)
                    {
                        if (item.transform.position.y < transform.position.y) break;
                        index++;
                    }
                    OrderList.Insert(index, this);
                    HpHolder.gameObject.SetActive(true);
                    // The enemy becomes fully opaque at once, whatever fade was left on its
                    // renderers.
                    DOFade(1f, 0);
                }
                else
                {
                    OrderList.Remove(this);
                }
            }
        }
        protected bool IsStan
        {
            get => _stanSchedule != null;

            set
            {
                // Clearing a stun that is not active does nothing.
                if (!IsStan && !value) return;
                // A new stun during an active one restarts the full Player.StunTime timer;
                // durations do not add up.
                if (value && IsStan)
                {
                    GameController.Instance.Schedule.Cancel(_stanSchedule.Value);
                    _stanSchedule = GameController.Instance.Schedule.Registrate(Player.StunTime,
                        () => IsStan = false);
                    return;
                }
                if (value) Stan(Player.StunTime);
                else
                {
                    // `_stanSchedule` is cleared before `Restore`, because `Enemy.Restore` returns
                    // early while IsStan is still true.
                    GameController.Instance.StanEffectPool.ReturnObject(_stanAanim);
                    _stanAanim = null;
                    if (IsStan) GameController.Instance.Schedule.Cancel(_stanSchedule.Value);
                    _stanSchedule = null;
                    Restore();
                    Move();
                }
            }
        }
        public bool IsRoot { get; set; }
        public bool IsCurse { get; set; }
        public override Vector2 Target
        {
            get => _target;
            set => _target = value;
        }

        private Schedule Schedule => GameController.Instance.Schedule;

        protected virtual void Awake()
        {
            // Every child SpriteRenderer, inactive ones included, is recorded with its base
            // sorting order; `Sort` offsets these and `DOFade` fades them.
            var spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            SortingOrders = new Dictionary<SpriteRenderer, int>();
            foreach (var item in spriteRenderers) SortingOrders.Add(item, item.sortingOrder);
            // This is the bar's full-HP scale, used as the reference for all later bar widths.
            _startScale = Hp.localScale;
            Stats.OnHpChange += SetHp;
        }
        public override void Init(Action onDeath, Action onAttack)
        {
            // The silver-arrow hit streak is reset on each death.
            onDeath += () => _arrowCount = 0;
            base.Init(onDeath, onAttack);
        }
        public void Stan(float time)
        {
            _stanAanim = GameController.Instance.StanEffectPool.GetFreeObject();
            _stanAanim.transform.position = transform.position + StartPosOffset + new Vector3(0, MinY);
            Stop();
            // When the stun time ends, clearing IsStan restores the enemy and starts it moving
            // again.
            _stanSchedule = GameController.Instance.Schedule.Registrate(time, () => IsStan = false);
        }
        private void SetHp(float hp)
        {
            // Bar width is proportional to HP: default 200, hp 50 and start x 1 give 0.25. Only
            // one mask catch-up is pending at a time, and when it fires it reads the latest bar
            // width.
            Hp.localScale = new Vector3(hp / DefaultStats.Hp * _startScale.x, _startScale.y, _startScale.z);
            if (_hpSchedule == null) 
                _hpSchedule = GameController.Instance.Schedule.Registrate(Delay, () =>
                                                                                     {
                                                                                         HpMask.DOKill();
                                                                                         HpMask.DOScaleX(Hp.localScale.x, HideTime);
                                                                                         _hpSchedule = null;
                                                                                     });
        }
        private bool GetArrowDamage(int damage, bool isSkill, string format = "")
        {
            var death = GetDamage(damage, format);
            if (death) AchievementPanel.RegistrateDeath(Class, true, isSkill, false);
            return death;
        }
        public override bool GetDamage(int damage, string format = "")
        {
            // Hits are ignored while the collider is disabled, as it is after `Death`. The method
            // returns true only for the hit that brings HP to zero or below.
            if (!Collider.enabled) return false;
            GameController.Instance.DamageDone += damage;
            Stats.Hp -= damage;
            if (string.IsNullOrEmpty(format)) ShowText(damage.ToString(), Color.white, 30);
            else
            {
                var parts = format.Split('|');
                ShowText(string.Format(parts[0], damage), Feature.HexToColor(parts[1]), int.Parse(parts[2]));
            }
            if (Stats.Hp <= 0f)
            {
                Death();
                return true;
            }
            return false;
        }
        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("PlayerAttackObject"))
            {
                var attackObject = collision.GetComponent<AttackObject>();
                // Hits on an enemy that is already at zero HP or marked dead are ignored.
                if (Stats.Hp <= 0 || _isDeath) return;
                var arrow = attackObject as Arrow;
                var dmg = attackObject.Stats.Force;
                var format = string.Empty;
                if (arrow != null)
                {
                    // Arrows that are sitting in the pool deal no damage.
                    if (arrow.IsInPool) return;
                    if (arrow.BurnMark > 0) format = "{0}|#A040FF|40";
                    // Probability values are percentages; `Probability` divides them by 100.
                    if (Probability(Player.StunProbability)) IsStan = true;
                    var checkPrecision = GameData.Instance.GetPerkParams(Perks.Accuracy);
                    // The perk's first value is the crit chance in percent; its second, divided by
                    // 100, scales the damage.
                    if (Probability(checkPrecision[0]))
                    {
                        dmg *= checkPrecision[1] / 100;
                        format = "Crit {0}|#ff0012|40";
                    }
                    var skill = GameData.Instance.GetSkillParams(Skills.SilverArrows);
                    // The streak counts arrows with consecutive Ids, such as 7, 8, 9. Any gap
                    // restarts the count at 1.
                    if (_arrowLastId + 1 == arrow.Id) _arrowCount++;
                    else _arrowCount = 1;
                    _arrowLastId = arrow.Id;
                    var hpDmg = 0;
                    if (skill[0] > 0 && _arrowCount == 3)
                    {
                        // On the third arrow of a streak, bonus damage is the skill's percentage
                        // of default HP. With default HP 300 and 10 percent, that is 30.
                        hpDmg = (int) (DefaultStats.Hp * skill[0] / 100);
                        dmg += hpDmg;
                        WaveController.Instance.EnemyPool.SilverArrow.transform.position = attackObject.transform.position;
                        WaveController.Instance.EnemyPool.SilverArrow.Play(true);
                        _arrowCount = 0;
                    }
                    // Life steal applies only to arrows with Force under 700, and only while the
                    // player is below full HP. It heals HpSteal percent of the player's
                    // AttackForce; 5 percent of 40 gives 2.
                    if (arrow.Stats.Force < 700f)
                        Player.Instance.Stats.Hp +=
                            (Player.Instance.Stats.Hp < Player.Instance.DefaultStats.Hp
                                 ? Player.HpSteal / 100f * Player.Instance.Stats.AttackForce
                                 : 0);
                    // Burn damage is added after the crit multiplier, so crits do not scale it.
                    dmg += arrow.BurnMark;
                    // The one-shot achievement flag needs Id ≥ 0, an enemy at full HP, and damage
                    // at least equal to its full HP.
                    if (arrow.Id >= 0 && Stats.Hp == DefaultStats.Hp &&  dmg >= DefaultStats.Hp)
                        AchievementPanel.KillAnyEnemy = true;
                }
                // An arrow with Id -1 counts as a skill hit for the death record.
                GetArrowDamage((int)dmg, arrow != null && arrow.Id == -1, format);
                attackObject.Complete();
            }
        }
        protected override void SetAnimation(AnimState state)
        {
            Animator.speed = AnimSpeedDictionary.Find(@as => @as.State == state).Speed;
            base.SetAnimation(state);
        }
        public override void Restore()
        {
            // The collider is re-enabled even while stunned, but the base restore waits until the
            // stun ends.
            Collider.enabled = true;
            if (IsStan) return;
            base.Restore();
        }
        public override void Death()
        {
            // The stun is cleared first, because doing so calls `Restore` and `Move`. The tweens
            // that `Move` may start are then killed.
            if (IsStan)
            {
                IsStan = false;
                transform.DOKill();
            }
            IsRoot = false;
            // A pending mask catch-up is cancelled, and the mask snaps back to its full width.
            if (_hpSchedule != null)
            {
                GameController.Instance.Schedule.Cancel(_hpSchedule.Value);
                _hpSchedule = null;
                HpMask.DOKill();
                HpMask.localScale = _startScale;
            }
            _isDeath = true;
            foreach (var item in _scheduleIds) Schedule.Cancel(item);
            _scheduleIds.Clear();
            CancelInvoke();
            Animator.enabled = false;
            base.Death();
            // Stats are reset here, then the bar is hidden and the collider is disabled, so the
            // body takes no further hits.
            RestoreFromDefault();
            HpHolder.gameObject.SetActive(false);
            Collider.enabled = false;
            OnDeath();
            GameController.Instance.MonserKilled++;
        }

        private bool Probability(float probability)
        {
            // Chances below 0.001 percent never succeed; otherwise 25 means a 0.25 chance.
            if (probability < 0.001f) return false;
            return UnityEngine.Random.value < probability / 100;
        }
        /// <summary>
        /// This empty override turns off the Character's per-frame Update for enemies.
        /// </summary>
        protected override void Update() { }
        protected override void SetAnimationSpeed() => Animator.speed = AnimSpeedDictionary.Find(@as => @as.State == AnimState).Speed;
        /// <summary>
        /// Each schedule id is kept so `Death` can cancel the effect; this overload passes `delta`
        /// as well as the delay.
        /// </summary>
        public void RegistrateEffect(float delay, float delta, Action<Enemy> effect)
            => _scheduleIds.Add(Schedule.Registrate(delay, delta, () => effect(this)));
        public void RegistrateEffect(float delay, Action<Enemy> effect)
            => _scheduleIds.Add(Schedule.Registrate(delay, () => effect(this)));
        /// <summary>
        /// After the list is sorted, the n-th enemy (counting from zero) gets base order plus 50·n
        /// on each renderer. A renderer with base 3 on the third enemy ends up at 103.
        /// </summary>
        public static void Sort()
        {
            OrderList.Sort();
            var index = 0;
            foreach (var item in OrderList)
            {
                foreach (var sprite in item.SortingOrders)
                    sprite.Key.sortingOrder = sprite.Value + index;
                index += 50;
            }
        }
        protected override void OnAttack()
        {
            // Attacks are skipped while the enemy is more than about 0.71 units (squared distance
            // 0.5) from its Target.
            if ((Target - (Vector2)transform.position).sqrMagnitude > 0.5f) return;
            base.OnAttack();
        }
        /// <summary>
        /// Every recorded renderer is faded. The last tweener created is returned, or null if there
        /// are none.
        /// </summary>
        public Tweener DOFade(float endVelue, float duration)
        {
            Tweener tweener = null;
            foreach (var key in SortingOrders.Keys)
                tweener = key.DOFade(endVelue, duration);
            return tweener;
        }

        [Serializable]
        public class AnimSpeed
        {
            public AnimState State;
            public float Speed;
        }
    }
}
