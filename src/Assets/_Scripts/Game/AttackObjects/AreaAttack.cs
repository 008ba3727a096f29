/*
 * Base for attacks that hit the active enemies inside the Area collider. GetEnamyInArray keeps
 * each in-use pool enemy whose position overlaps Area, and Hide parks the attack at _place once it
 * is done. Subclasses time their steps through the shared Schedule taken from GameController.
 */
using System.Linq;
using Assets._Scripts.Game.Enemies;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    abstract internal class AreaAttack : AttackObject
    {
        public Collider2D Area;

        public Vector2 _place = new Vector2(20, 30);

        protected virtual string AditiveFormat => "Magic{0}|#84F3FF|40";

        protected static Schedule Schedule => GameController.Instance.Schedule;

        protected virtual Enemy[] GetEnamyInArray()
        {
            return WaveController.Instance.EnemyPool.InUseObjects
                .Where(enemy => Area.OverlapPoint(enemy.transform.position))
                .ToArray();
        }

        protected virtual void Hide()
        {
            transform.position = _place;
        }

        public override void Init()
        {
        }
    }
}
