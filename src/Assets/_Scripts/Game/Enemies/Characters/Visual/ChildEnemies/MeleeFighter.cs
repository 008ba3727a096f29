/*
 * MeleeFighter walks at constant speed to a spot just left of the player and attacks when it
 * arrives. The attack handler it adds in `Init` damages the player. It also reflects thorn damage
 * onto the fighter itself. `Stop` freezes the animator and kills movement tweens, and `Death`
 * calls it before the shared Enemy death logic.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game.Enemies
{
    internal class MeleeFighter : Enemy
    {
        public float WidthExtends;

        public override void Stop()
        {
            Animator.speed = 0;
            transform.DOKill();
        }

        public override void Init(System.Action onDeath, System.Action onAttack)
        {
            // This handler is added before `base.Init`, so it is part of the callback the base
            // receives. For AttackForce 4.6, `Random.Range(4, 6)` on ints gives 4 or 5.
            onAttack += () =>
                        {
                            if (!CanAttack) return;
                            Player.Instance.GetDamage(Random.Range(Mathf.FloorToInt(Stats.AttackForce),
                                                                   Mathf.RoundToInt(Stats.AttackForce) + 1), string.Empty);
                            // Thorn damage is Player.Thornmail times this enemy's default HP,
                            // truncated to int. The format string is split by `GetDamage` into
                            // text, colour and size.
                            GetDamage((int) (Player.Thornmail * DefaultStats.Hp), "Ignore {0}|#FD7B11|40");
                        };
            base.Init(onDeath, onAttack);
            RestoreFromDefault();
        }
        public override void Death()
        {
            Stop();
            base.Death();
        }
        public override void Move()
        {
            // Movement is skipped while the enemy is off screen, rooted or stunned.
            if (!IsOnScen || IsRoot || IsStan) return;
            // The destination sits WidthExtends units left of the player, with a random vertical
            // jitter of ±0.3.
            Target = Player.Instance.transform.position + new Vector3(-WidthExtends, Random.Range(-0.3f, 0.3f));
            // Duration is distance divided by speed, so a distance of 6 at speed 2 gives a
            // 3-second linear move, ending in Attack.
            transform.DOMove(Target, Vector3.Distance(Target, transform.position) / Stats.Speed)
                     .OnComplete(Attack).SetEase(Ease.Linear);
            base.Move();
        }
    }
}
