/*
 * Enemy that walks toward Target and, after Cooldown seconds, summons a Boar or Werewolf at
 * ExhortationPos if it is far enough from the player. Schedule ids of pending summon and
 * delayed-move registrations are kept so Move and Death can cancel them. _moveLock stops Move from
 * breaking the summon animation until OnExhortation clears it. One effect is created in Init and
 * moved between spawn points and the parking position (-30, -30).
 */
using System;
using Assets._Scripts.All;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets._Scripts.Game.Enemies
{
    internal class Druid : MeleeFighter
    {
        public float Cooldown = 7;
        public Transform ExhortationPos;
        public ParticleSystem EffectPrefab;
        public float SqrMagnitude = 4;
        private ParticleSystem _effect;
        private int _lastExhortationId;
        private int _lastMoveId;
        private bool _moveLock;

        public void OnExhortation()
        {
            var enemy = GameController.Instance.WaveController.EnemyPool.GetFreeObject(new[]
                {EnemyClass.Boar, EnemyClass.Werewolf}.Some());
            enemy.transform.position = ExhortationPos.position;
            if (_effect != null) _effect.transform.position = enemy.Roots.position;
            if (_effect != null) _effect.Play(true);
            // After the effect's main duration it returns to the parking position, ready for the
            // next summon.
            if (_effect != null)
                GameController.Instance.Schedule.Registrate(_effect.main.duration,
                    new Action(() => _effect.transform.position = new Vector3(-30, -30)));
            enemy.Move();
            // The lock is cleared before Move; otherwise Move would see the summon clip under the
            // lock and only restore animation speed.
            _moveLock = false;
            Move();
        }

        public override void Init(Action onDeath, Action onAttack)
        {
            base.Init(onDeath, onAttack);
            _effect = Instantiate(EffectPrefab, new Vector3(-30, -30, 0), Quaternion.identity);
        }

        public override void Move()
        {
            if (!IsOnScen || IsRoot || IsStan) return;
            var stateInfo = Animator.GetCurrentAnimatorClipInfo(Animator.GetLayerIndex("Base Layer"));
            // While a summon is under way, Move only restores animation speed, so calls to Move
            // during the summon do not start walking.
            if (_moveLock && stateInfo[0].clip.name == "Druid Summon")
            {
                SetAnimationSpeed();
                return;
            }

            base.Move();
            transform.DOKill();
            GameController.Instance.Schedule.Cancel(_lastExhortationId);
            if (stateInfo[0].clip.name != "Druid Walk")
            {
                // When the walk clip is not playing yet, the tween starts 0.6 seconds later and
                // re-checks the blocking flags, since the druid may have been rooted or stunned
                // meanwhile.
                _lastMoveId = GameController.Instance.Schedule.Registrate(0.6f, new Action(() =>
                {
                    if (!IsOnScen || IsRoot || IsStan) return;
                    // The duration is distance over speed with linear easing, so the druid moves
                    // at Stats.Speed: 6 units at speed 2 take 3 seconds, then Attack runs.
                    transform.DOMove(Target, Vector3.Distance(Target, transform.position) / Stats.Speed)
                        .OnComplete(Attack)
                        .SetEase(Ease.Linear);
                }));
            }
            else
            {
                if (!IsOnScen || IsRoot || IsStan) return;
                transform.DOMove(Target, Vector3.Distance(Target, transform.position) / Stats.Speed)
                    .OnComplete(Attack)
                    .SetEase(Ease.Linear);
            }

            InvokeExhortation();
        }

        private void Exhortation()
        {
            _moveLock = true;
            SetAnimation(AnimState.Exhortation);
            transform.DOKill();
        }

        public override void Death()
        {
            _moveLock = false;
            // Cancelling both registrations keeps a dead druid from summoning or starting a
            // delayed walk.
            GameController.Instance.Schedule.Cancel(_lastExhortationId);
            GameController.Instance.Schedule.Cancel(_lastMoveId);
            base.Death();
        }

        private void InvokeExhortation()
        {
            _lastExhortationId = GameController.Instance.Schedule.Registrate(Cooldown, new Action(() =>
            {
                if (IsOnScen && AnimState != AnimState.Attack)
                {
                    // Squared distance is compared: with SqrMagnitude 4 the summon happens only
                    // when the druid is more than 2 units from the player.
                    if ((transform.position - Player.Instance.transform.position).sqrMagnitude >
                        SqrMagnitude)
                    {
                        Exhortation();
                    }
                }
            }));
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
