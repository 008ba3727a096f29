/*
 * Enemy magic projectile that flies straight to a target point at Stats.Speed with its particles
 * playing, and on arrival raises OnComplete and stops the particles. Pause and Restore only pause
 * and resume the transform's tweens, so the particle system keeps running.
 */
using Assets._Scripts.All;
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects.EnemyAO
{
    class Magic : AttackObject
    {
        public ParticleSystem ParticleSystem;

        private SpriteRenderer _renderer;

        public override void PlayOn(Vector2 position)
        {
            _renderer = _renderer ?? GetComponent<SpriteRenderer>();

            // As with the enemy arrow, the endpoint is shifted left by the sprite's width before
            // the rotation and travel time are worked out.
            position -= new Vector2(_renderer.bounds.size.x, 0);

            transform.localRotation = Quaternion.Euler(0, 0, transform.position.Angle2D(position) + 90);

            ParticleSystem.Play();

            transform.DOMove(position,
                Vector2.Distance(position, transform.position) / Stats.Speed)
                .OnComplete(() =>
                {
                    Complete();
                    ParticleSystem.Stop();
                })
                .SetEase(Ease.Linear);
        }

        public override void Pause()
        {
            transform.DOPause();
        }

        public override void Restore()
        {
            transform.DOPlay();
        }

        public override void Init()
        {
        }
    }
}
