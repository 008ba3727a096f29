/*
 * Necromancer is a ranged enemy that revives fallen enemies listed in
 * `WaveController.DeathEnemies`. `Init` creates one particle effect parked at (-30, -30) and
 * appends a resurrection attempt to the attack callback. `Resurrection` starts the animation and
 * the cooldown only when the list is non-empty. `OnResurrection` picks a record, preferring a dead
 * Necromancer, and removes it from the list. It then takes a pooled enemy of that id, places it at
 * the record's position and gives it half its default HP before starting its movement. `Pause` and
 * `Restore` also pause and replay the effect.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Assets._Scripts.All;
using UnityEngine;

namespace Assets._Scripts.Game.Enemies
{
    internal class Necromancer : RangedFighter
    {
        public float ResurrectionCooldown = 4f;
        private float _nextResurrectionTime;
        public ParticleSystem EffectPrefab;
        private ParticleSystem _effect;

        public override void Init(Action onDeath, Action onAttack)
        {
            // The single effect instance is kept at (-30, -30) and is sent back there after each
            // playback.
            _effect = Instantiate(EffectPrefab, new Vector3(-30f, -30f), Quaternion.identity);
            onAttack += () =>
                        {
                            // Every attack checks the resurrection cooldown.
                            if (_nextResurrectionTime < Time.time) Resurrection();
                        };
            base.Init(onDeath, onAttack);
        }
        private void Resurrection()
        {
            // With no dead enemies, neither the animation nor the cooldown is started.
            if (WaveController.Instance.DeathEnemies.Count <= 0) return;
            _nextResurrectionTime = ResurrectionCooldown + Time.time;
            SetAnimation(AnimState.Resurrection);
        }
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        public void OnResurrection()
        {
            // A dead Necromancer is preferred; otherwise `Feature.Some` is used on the whole list.
            var target = WaveController.Instance.DeathEnemies
                                       .Find(deathEnemy => deathEnemy.EnemyId == EnemyClass.Necromancer) ??
                         Feature.Some(WaveController.Instance.DeathEnemies);
            if (target == null) return;
            // The record is removed before reviving, so the same record is not used again.
            WaveController.Instance.DeathEnemies.Remove(target);
            var enemy = WaveController.Instance.EnemyPool.GetFreeObject(target.EnemyId);
            enemy.transform.position = target.Position;
            _effect.transform.position = enemy.Roots.position;
            _effect.Play(true);
            if (_effect != null)
                GameController.Instance.Schedule.Registrate(_effect.main.duration,
                                                            () => _effect.transform.position =
                                                                      new Vector3(-30f, -30f));
            // The revived enemy gets half of its default HP; a default of 100 gives 50.
            enemy.Stats.Hp = enemy.DefaultStats.Hp / 2;
            enemy.Move();
        }
        public override void Pause()
        {
            base.Pause();
            if (_effect != null) _effect.Pause(true);
        }
        public override void Restore()
        {
            base.Restore();
            if (_effect != null) _effect.Play(true);
        }
    }
}
