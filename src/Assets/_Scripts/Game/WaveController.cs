/*
 * Loads wave definitions from the JSON in Data, sizes the enemy pool for every class the waves
 * use, and spawns one wave per SpawnWave call in a coroutine. Each wave waits WaveDelay, then
 * spawns each state's enemies one at a time, and ends only when the pool has no enemies in use,
 * raising OnSpawnEnd. After every wait the coroutine also stalls while paused, and Pause and
 * Restore forward to the pool. Enemies returned to the pool advance the progress bar and stay in
 * DeathEnemies for HoldDeathTime before Update removes them.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.Enemies;
using Assets._Scripts.Menu;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Scripts.Game
{
    class WaveController : MonoBehaviour, IPauseble 
    {
        /// <summary>
        /// Root type for JsonUtility, so the JSON in Data needs a WaveArray field.
        /// </summary>
        [Serializable]
        public class Waves
        {
            public Wave[] WaveArray;
        }
        [Serializable]
        public class Wave
        {
            public WaveStates[] States;
            public float WaveDelay;
        }

        /// <summary>
        /// One group of Count enemies of EnemyId. After each spawn it waits EnemyDelay plus a
        /// random value between RandomMin and RandomMax.
        /// </summary>
        [Serializable]
        public class WaveStates
        {
            public EnemyClass EnemyId;
            public int Count;
            public float EnemyDelay;
            public float RandomMin;
            public float RandomMax;
            public float DelayAferWave;
 
        }
        /// <summary>
        /// Records what died and where, with the Schedule time after which Update drops the record.
        /// </summary>
        public class DeathEnemy
        {
            public EnemyClass EnemyId;
            public Vector3 Position;
            public float ClearTime;
        }
        public event Action OnSpawnEnd;

        public EnemyPool EnemyPool;
        public bool IsCanSpawn { get; private set; }
        public SpawnMode SpawnMode;
        public TextAsset Data;

        [SerializeField]
        private Enemy[] _enemiesPrefabs;
        [SerializeField]
        private Wave[] _waves;
        /// <summary>
        /// Counts waves already started, so the running wave's zero-based index is _waveIndex - 1.
        /// </summary>
        int _waveIndex;
        int _sum;
        int _deathCount;
        Transform[] _spawnPoints;

        public int AllMobs
        {
            get
            {
                // Counts every enemy in all waves; for example, states of 3 and 2 plus a wave of 4
                // give 9.
                return _waves.Sum(wave => wave.States.Sum(states => states.Count));
            }
        }

        public float TotalScore
        {
            get
            {
                // Each state's Count is multiplied by Player.EnemyExp of an enemy of that class
                // taken from the pool.
                return _waves.Sum(wave => wave.States.Sum(state => state.Count * Player.EnemyExp(EnemyPool.GetObject(state.EnemyId))));
            }
        }
        public float HoldDeathTime = 7;
        public List<DeathEnemy> DeathEnemies; 

        /// <summary>
        /// Sets Instance, replaces the serialized _waves with the JSON data, and builds pool sizes
        /// from those waves.
        /// </summary>
        public void Init()
        {
            Instance = this;
            Load();
            GameController.Instance.GameUi.SetWaveCount(_waves.Length);
            EnemyPool.OnReturn += enemy =>
            {
                _deathCount++;
                // Progress is returns over the wave's total; for example, 3 returns out of 12
                // enemies give 0.25.
                GameController.Instance.GameUi.SetWaveProgress(_waveIndex - 1, (float)_deathCount / _sum);
                DeathEnemies.Add(new DeathEnemy
                {
                    ClearTime = GameController.Instance.Schedule.Time + HoldDeathTime,
                    EnemyId = enemy.Class,
                    Position = enemy.transform.position
                });
            };
            _spawnPoints = GameObject.FindGameObjectsWithTag("Respawn").Select(o => o.transform).ToArray();

            var dict = new Dictionary<Enemy, int>();
            foreach (var state in _waves.SelectMany(wave => wave.States))
            {
                // Five slots per class any wave uses, keyed by prefab, so repeated states of one
                // class share a single entry.
                dict[_enemiesPrefabs[(int)state.EnemyId]] = 5;
            }
            // If DruidSummoner is present, Boar and Werewolf get slots as well, without
            // overwriting counts already set.
            if (dict.ContainsKey(_enemiesPrefabs[(int)EnemyClass.DruidSummoner]))
            {
                if (!dict.ContainsKey(_enemiesPrefabs[(int)EnemyClass.Boar])) dict[_enemiesPrefabs[(int)EnemyClass.Boar]] = 5;
                if (!dict.ContainsKey(_enemiesPrefabs[(int)EnemyClass.Werewolf])) dict[_enemiesPrefabs[(int)EnemyClass.Werewolf]] = 5;
            }
            // Reserves the single Wolf that Tytor.ShowSecondSkill pulls from the pool, only when
            // no wave uses wolves and that prompt has not been shown.
            if (!dict.ContainsKey(_enemiesPrefabs[(int)EnemyClass.Wolf]) && !(GameController.Instance.GameUi.Tytor.IsAreaAttackDone))
            {
                dict[_enemiesPrefabs[(int)EnemyClass.Wolf]] = 1;
            }
            EnemyPool.Init(dict);
        }

        /// <summary>
        /// Returns false once every wave has started. Otherwise it resets DeathEnemies and the
        /// death count, starts the coroutine and shows a label such as "2 - 5" for the second of
        /// five waves.
        /// </summary>
        public bool SpawnWave()
        {
            if (_waveIndex >= _waves.Length)
                return false;
            DeathEnemies = new List<DeathEnemy>();
            var wave = _waves[_waveIndex++];
            StartCoroutine(_SpawnWave(wave));
            _deathCount = 0;
            GameController.Instance.GameUi.SetWaveProgress(_waveIndex - 1, _deathCount);
            GameController.Instance.GameUi.WaveShow((_waveIndex) + " - " + _waves.Length);
            return true;
        }

        private IEnumerator _SpawnWave(Wave wave)
        {
            // Stays false while a wave runs, and at the end is set to true only if more waves
            // remain.
            IsCanSpawn = false;
            yield return new WaitForSeconds(wave.WaveDelay);
            while (_pause)
            {
                yield return null;
            }
            // Taken after WaveDelay, so progress divides by this wave's own total.
            _sum = wave.States.Sum(ws => ws.Count);
            foreach (var state in wave.States)
            {
                while (_pause)
                {
                    yield return null;
                }
                for (int i = 0; i < state.Count; i++)
                {
                    var ememy = EnemyPool.GetFreeObject(state.EnemyId);
                    switch (SpawnMode)
                    {
                        case SpawnMode.InPoints:
                            // InPoints uses a spawn point picked by Some. BetweenPoints picks a
                            // random point in the x/y bounding box of all spawn points, with z
                            // left at 0.
                            ememy.transform.position = _spawnPoints.Some().position;
                            break;
                        case SpawnMode.BetweenPoints:
                            ememy.transform.position = new Vector3(Random.Range(_spawnPoints.Min(t => t.position.x), _spawnPoints.Max(t => t.position.x)), Random.Range(_spawnPoints.Min(t => t.position.y), _spawnPoints.Max(t => t.position.y)));
                            break;
                    }
                    ememy.Move();
                    yield return new WaitForSeconds(state.EnemyDelay + Random.Range(state.RandomMin, state.RandomMax));
                    while (_pause)
                    {
                        yield return null;
                    }
                }
                // Only at LoadLevel 1 does each finished state report to Analytics; _levelPos
                // keeps counting across waves because nothing here resets it.
                if (MenuController.LoadLevel == 1)
                {
                    Analytics.Wave(++_levelPos);
                }
                // One EnemyDelay has already passed after the last spawn, so DelayAferWave 3 with
                // EnemyDelay 1 waits 2 more seconds, and a smaller DelayAferWave waits zero.
                yield return new WaitForSeconds(Mathf.Clamp(state.DelayAferWave - state.EnemyDelay, 0, int.MaxValue));
                while (_pause)
                {
                    yield return null;
                }
            }
            // The wave ends only when the pool reports no enemies in use and the game is not
            // paused.
            while (EnemyPool.InUseObjects.Count != 0 || _pause)
            {
                yield return null;
            }

            GameController.Instance.GameUi.SetWaveProgress(_waveIndex - 1, 1);
            IsCanSpawn = _waveIndex < _waves.Length;
            if (OnSpawnEnd != null)
                OnSpawnEnd();
        }

        private void Load()
        {

            Waves allWaves = JsonUtility.FromJson<Waves>(Data.text);
            _waves = allWaves.WaveArray;
        }


        public void Update()
        {
            // DeathEnemies is assigned in SpawnWave, and each call there replaces it with an empty
            // list.
            DeathEnemies.RemoveAll(enemy => enemy.ClearTime < GameController.Instance.Schedule.Time);
        }

        /// <summary>
        /// Running WaitForSeconds calls still finish; the coroutine then stalls at its next pause
        /// check.
        /// </summary>
        public void Pause()
        {
            EnemyPool.Pause(); 
            _pause = true;
        }
        public void Restore()
        {
            EnemyPool.Restore(); 
            _pause = false;
        }

        private bool _pause;

        public static WaveController Instance { get; private set; }
        private int _levelPos;
    }

}
