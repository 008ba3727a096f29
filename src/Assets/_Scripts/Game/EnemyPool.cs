/*
 * Keeps a reusable set of enemies. Init creates the requested number of each prefab at an
 * off-screen hold position. GetFreeObject marks one enemy as in use and puts it on screen. On
 * death, the callback wired in AddObject fades the enemy out and hands it to ReturnObject.
 * AllObjects holds every pooled enemy and InUseObjects holds the active ones, and Pause and
 * Restore pass through to them. The class-based GetFreeObject grows the pool from the stored
 * prefab when no free enemy of that class exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.All;
using Assets._Scripts.Game.Enemies;
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game
{
    internal class EnemyPool : MonoBehaviour, IObjectsPooller<Enemy>, IPauseble
    {
        [SerializeField]
        private Vector3 _holdPlace = new Vector3(-20, -20);
        public ParticleSystem SilverArrow;

        private Enemy[] _enemiesPrefabs;

        #region Prop

        public List<Enemy> AllObjects { get; set; }
        public List<Enemy> InUseObjects { get; set; }

        #endregion

        public void Init(Dictionary<Enemy, int> enemyCountDictionary)
        {
            AllObjects = new List<Enemy>();
            InUseObjects = new List<Enemy>();

            // The prefabs are sorted by class and looked up later by GetObject.
            _enemiesPrefabs = enemyCountDictionary.Keys.OrderBy(enemy => (int)enemy.Class).ToArray();
           
            foreach (var enemyPair in enemyCountDictionary)
            {
                for (int i = 0; i < enemyPair.Value; i++)
                    AddObject(Instantiate(enemyPair.Key, _holdPlace, Quaternion.identity));
            }
        }

        public void AddObject(Enemy @object)
        {
            AllObjects.Add(@object);
            // New enemies start paused and parked at the hold place until they are handed out.
            @object.Pause();
            @object.Init(
                () =>
                {
                    // Experience is granted at once, while the return to the pool waits for the
                    // 0.5 second fade to finish.
                    @object.DOFade(0, .5f).OnComplete(() => ReturnObject(@object));
                    Player.AddExp(@object);
                }, null);
        }

        public void RemoveObject(Enemy @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }

        public Enemy GetFreeObject()
        {
            // Returns null when no enemy is free; unlike the class overload, it neither grows the
            // pool nor calls Reinit.
            Enemy enemy = Feature.Distinct(AllObjects, InUseObjects).FirstOrDefault();
            if (enemy != null)
            {
                InUseObjects.Add(enemy);
                enemy.EnableAnim = true;
                enemy.IsOnScen = true;
                enemy.IsDeath = false;
            }

            return enemy;
        }

        public Enemy GetFreeObject(EnemyClass @class)
        {
            Enemy enemy = Feature.Distinct(AllObjects, InUseObjects).FirstOrDefault(e => e.Class == @class);
            // When no free enemy of this class exists, a new one is made from the prefab, so this
            // overload never returns null.
            if (enemy == null)
            {
                var prefab = GetObject(@class);
                enemy = Instantiate(prefab, _holdPlace, Quaternion.identity);
                AddObject(enemy);
            }

            enemy.Reinit();
            InUseObjects.Add(enemy);
            enemy.EnableAnim = true;
            enemy.IsOnScen = true;
            enemy.IsDeath = false;
            return enemy;
        }

        public void ReturnObject(Enemy @object)
        {
            @object.EnableAnim = false;
            // OnReturn listeners run while the enemy is still in InUseObjects and still flagged as
            // on screen.
            if (OnReturn != null) OnReturn(@object);
            @object.IsOnScen = false;
            InUseObjects.Remove(@object);
            // Tweens on the transform are stopped before it is moved back to the hold place.
            @object.transform.DOKill();
            @object.transform.position = _holdPlace;
            @object.transform.localRotation = Quaternion.Euler(0, 0, 0);
            @object.Pause();
        }

        public event Action<Enemy> OnReturn;

        public void Pause()
        {
            foreach (var enemy in AllObjects)
            {
                enemy.Pause();
            }
        }

        public void Restore()
        {
            // Only enemies that are in use and alive resume; free or dead enemies stay paused.
            foreach (var enemy in InUseObjects)
            {
                if (!enemy.IsDeath)
                    enemy.Restore();
            }
        }

        public Enemy GetObject(EnemyClass enemyId)
        {
            // Single throws if no prefab has this class, or if two prefabs share it.
            return _enemiesPrefabs.Single(e => e.Class == enemyId);
        }
    }
}
