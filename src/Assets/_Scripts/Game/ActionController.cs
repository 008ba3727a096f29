/*
 * Fades every SpriteRenderer and MaskableGraphic under the target toward _endAlpha while moving
 * the target by _move. All tweens share one duration and ease. The callback is tied only to the
 * move tween's completion.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game
{
    public class ActionController : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _move = new Vector3(0, 0.8f);
        [SerializeField]
        private float _duration = 0.7f;
        [SerializeField]
        private float _endAlpha;
        [SerializeField]
        private Ease _ease = Ease.OutQuad;

        public void Play(Transform target, Action onComplete = null)
        {
            foreach (var renderer in target.GetComponentsInChildren<SpriteRenderer>())
                renderer.DOFade(_endAlpha, _duration).SetEase(_ease);
            foreach (var graphic in target.GetComponentsInChildren<MaskableGraphic>())
                graphic.DOFade(_endAlpha, _duration).SetEase(_ease);
            // The move is relative: from (2, 1) with the default _move it ends at (2, 1.8).
            target.DOMove(target.position + _move, _duration).SetEase(_ease).OnComplete(() => onComplete?.Invoke());
        }
    }
}
