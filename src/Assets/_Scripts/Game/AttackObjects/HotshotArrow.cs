/*
 * Arrow variant whose own Complete does nothing. Only the end of its flight raises OnComplete,
 * through base.Complete, so other calls to Complete do not end it.
 */
using Assets._Scripts.All;
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    class HotshotArrow : Arrow
    {
        public override void PlayOn(Vector2 position)
        {
            transform.localRotation = Quaternion.Euler(0, 0, transform.position.Angle2D(position));

            transform.DOMove(transform.up * Stats.Range + transform.position, Stats.Range / Stats.Speed)
                .OnComplete(base.Complete)
                .SetEase(Ease.Linear);

            IsInPool = false;
        }

        public override void Complete()
        {
        }
    }
}
