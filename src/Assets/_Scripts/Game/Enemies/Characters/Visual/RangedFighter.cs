/*
 * RangedFighter is a ranged enemy that also owns one projectile pool shared by all ranged
 * fighters. The static pool collections are created when a scene whose name contains "Game" loads,
 * and set to null when such a scene unloads. The fighter moves to a column Range units left of the
 * player and attacks on arrival. Its attack launches a pooled projectile at the player's current
 * position. When a projectile completes, it goes back to the pool and damages the player. Thorn
 * damage then goes to the fighter recorded as its latest shooter.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.All;
using Assets._Scripts.Game.AttackObjects;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Game.Enemies
{
    internal class RangedFighter : Enemy, IObjectsPooller<AttackObject>
    {
        public AttackObject AttackObjectPrefab;
        public Transform AttackPosition;
        /// <summary>
        /// These lists are static, so every instance's AllObjects and InUseObjects properties read
        /// the same pool.
        /// </summary>
        private static List<AttackObject> _allObjects;
        private static List<AttackObject> _inUseObjects;
        /// <summary>
        /// This maps each projectile to the fighter that fired it most recently; `GetFreeObject`
        /// sets the entry.
        /// </summary>
        private static Dictionary<AttackObject, RangedFighter> _shooters;
        public List<AttackObject> AllObjects
        {
            get => _allObjects;
            set => _allObjects = value;
        }
        public List<AttackObject> InUseObjects
        {
            get => _inUseObjects;
            set => _inUseObjects = value;
        }
        /// <summary>
        /// Idle projectiles are parked at this point.
        /// </summary>
        private static readonly Vector3 _holdPlace = new Vector3(30f, 30f);
        private static bool _isPoolPause;
        public static bool IsPoolPause
        {
            [SuppressMessage("ReSharper", "InconsistentNaming")]
            get => _isPoolPause;
            [SuppressMessage("ReSharper", "InconsistentNaming")]
            set
            {
                // Only projectiles currently in use are paused or resumed.
                _isPoolPause = value;
                foreach (var item in _inUseObjects)
                    if (_isPoolPause) item.Pause();
                    else item.Restore();
            }
        }
        static RangedFighter()
        {
            SceneManager.sceneLoaded += (scene, mode) =>
                                        {
                                            if (scene.name.Contains("Game"))
                                            {
                                                _allObjects = new List<AttackObject>();
                                                _inUseObjects = new List<AttackObject>();
                                                _shooters = new Dictionary<AttackObject, RangedFighter>();
                                            }
                                        };
            SceneManager.sceneUnloaded += scene =>
                                          {
                                              if (scene.name.Contains("Game"))
                                              {
                                                  _allObjects = null;
                                                  _inUseObjects = null;
                                                  _shooters = null;
                                              }
                                          };
        }

        public override void Stop()
        {
            Animator.speed = 0;
            transform.DOKill();
        }
        public override void Death()
        {
            Animator.speed = 0;
            Stop();
            base.Death();
        }

        public override void Init(System.Action onDeath, System.Action onAttack)
        {
            // The attack aims at the player's position at launch time, and only when CanAttack
            // allows it.
            onAttack += () =>
                        {
                            if (!CanAttack) return;
                            GetFreeObject()
                               .PlayOn(Player.Instance.transform.position);
                        };
            base.Init(onDeath, onAttack);
            RestoreFromDefault();
        }
        public override void Move()
        {
            if (!IsOnScen) return;
            // The target column is centred at the player's x minus DefaultStats.Range. It is 2
            // units wide and as tall as GameFild.
            var fild = new Bounds(new Vector3(Player.Instance.transform.position.x - DefaultStats.Range, 0f, 0f), 
                                  new Vector3(2f, GameController.Instance.GameFild.y));
            // `coef` relates the enemy's height to the camera's bottom edge. At y = 2 with the
            // bottom at -5, coef is 0.4; with GameFild.y = 10 the target y becomes 2 ± 0.7,
            // keeping the same relative height.
            var coef = transform.position.y / -Camera.main.ScreenToWorldPoint(Vector3.zero).y;
            Target = fild.center + new Vector3(Random.Range(-0.5f, 0.5f), fild.extents.y * coef + Random.Range(-0.7f, 0.7f));
            // Duration is distance divided by speed, for a constant-speed linear move that ends in
            // Attack.
            transform.DOMove(Target, Vector3.Distance(Target, transform.position) / Stats.Speed)
                     .OnComplete(Attack)
                     .SetEase(Ease.Linear);
            base.Move();
        }
        public void AddObject(AttackObject @object)
        {
            // A new projectile is tagged as an enemy attack, parked, paused and given two
            // completion handlers. The first returns it to the pool; the second damages the player
            // and applies thorn damage to its shooter.
            AllObjects.Add(@object);
            @object.tag = "EnemyAttackObject";
            @object.transform.position = _holdPlace;
            @object.Pause();
            @object.Stats.Force = Stats.AttackForce;
            @object.OnComplete += () => ReturnObject(@object);
            @object.OnComplete += () =>
                                  {
                                      Player.Instance.GetDamage((int) @object.Stats.Force, "Arrow");
                                      // The shooter is looked up when the projectile completes, so
                                      // thorn damage goes to the fighter that fired it last.
                                      var shooter = _shooters[@object];
                                      shooter.GetDamage((int) (Player.Thornmail * shooter.DefaultStats.Hp), "Ignore {0}|#FD7B11|40");
                                  };
        }
        public void RemoveObject(AttackObject @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }
        public AttackObject GetFreeObject()
        {
            // The search goes over `Feature.Distinct` of both lists. Only objects whose name
            // contains this fighter's prefab name are taken, since Unity names clones after their
            // prefab.
            var free =
                Feature.Distinct(AllObjects, InUseObjects)
                          .FirstOrDefault(ao => ao.name.Contains(AttackObjectPrefab.name));
            // With no matching free object, a new one is instantiated and registered.
            if (free == null)
            {
                free = Instantiate(AttackObjectPrefab);
                AddObject(free);
            }
            InUseObjects.Add(free);
            _shooters[free] = this;
            // Force is refreshed from this shooter's current AttackForce on every launch.
            free.Stats.Force = Stats.AttackForce;
            free.transform.position = AttackPosition.position;
            // `Restore` is called only after the projectile has been moved to the attack point.
            free.Restore();
            return free;
        }
        public void ReturnObject(AttackObject @object)
        {
            // The projectile leaves the in-use list but stays in AllObjects, paused and parked
            // until it is reused.
            InUseObjects.Remove(@object);
            @object.Pause();
            @object.transform.position = _holdPlace;
        }
    }
}
