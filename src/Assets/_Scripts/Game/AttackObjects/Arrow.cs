/*
 * Player arrow that turns toward a target point and then flies a fixed Stats.Range along its own
 * up axis, raising OnComplete at the end of the flight. Init must run so that completion marks the
 * arrow IsInPool and kills its tweens.
 */
using Assets._Scripts.All;
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    internal class Arrow : AttackObject
    {
        [SerializeField] private ParticleSystem _particle;
        [SerializeField] private Collider2D _collider;

        public float BurnMark;

        public bool IsInPool { get; set; }

        public int Id;

        public override void PlayOn(Vector2 position)
        {
            transform.localRotation = Quaternion.Euler(0, 0, transform.position.Angle2D(position));

            // Flight time is Range / Speed, so with Range 6 and Speed 3 the arrow covers 6 units
            // in 2 seconds, however far away the clicked point is.
            transform.DOMove(transform.up * Stats.Range + transform.position, Stats.Range / Stats.Speed)
                .OnComplete(Complete)
                .SetEase(Ease.Linear);

            IsInPool = false;
        }

        public override void Pause()
        {
            _particle.Stop();
            // The collider is switched off while the arrow is frozen and switched back on in
            // Restore.
            _collider.enabled = false;
            transform.DOPause();
        }

        public override void Restore()
        {
            _particle.Play();
            _collider.enabled = true;
            transform.DOPlay();
        }

        public override void Init()
        {
            OnComplete += () =>
            {
                IsInPool = true;
                transform.DOKill();
            };
        }
    }
}
