/*
 * Common base for player and enemy projectiles and area attacks. Each subclass implements PlayOn,
 * Pause, Restore and Init, and raises OnComplete through Complete when it finishes. AttackStats
 * holds the tunable numbers the subclasses read, such as Speed and Range.
 */
using System;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    abstract public class AttackObject : MonoBehaviour, IPauseble, IInitializable
    {
        public event Action OnComplete;

        public AttackStats Stats;

        public abstract void PlayOn(Vector2 position);

        public abstract void Pause();

        public abstract void Restore();

        public abstract void Init();

        public virtual void Complete()
        {
            OnComplete?.Invoke();
        }
    }

    [System.Serializable]
    public class AttackStats
    {
        public float Speed;
        public float Force;
        public float ActionTime;
        public float Delay;
        public float Range;
    }
}
