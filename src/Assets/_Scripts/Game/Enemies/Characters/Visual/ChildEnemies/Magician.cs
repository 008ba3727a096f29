/*
 * Magician is a ranged enemy that teleports to a random point of the field, at most once per
 * Cooldown seconds. The teleport check is hooked onto the attack callback. The actual relocation
 * and the follow-up attack happen in `OnTeleportation`.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Assets._Scripts.Game.Enemies
{
    internal class Magician : RangedFighter
    {
        public float Cooldown = 7f;
        private float _nextCooldown;
        
        public override void Init(System.Action onDeath, System.Action onAttack)
        {
            base.Init(onDeath, onAttack);
            // This handler is appended to the inherited `_onAttack` delegate after `base.Init` has
            // run.
            _onAttack += () =>
                         {
                             // This is a cooldown gate: with Cooldown 7 and a teleport at time 10,
                             // the next one is allowed only after time 17.
                             if (_nextCooldown < Time.time)
                             {
                                 _nextCooldown = Cooldown + Time.time;
                                 Teleportation();
                             }
                         };
        }
        /// <summary>
        /// This only starts the Teleportation animation; the position change is done in
        /// `OnTeleportation`.
        /// </summary>
        private void Teleportation() => SetAnimation(AnimState.Teleportation);
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        public void OnTeleportation()
        {
            // The new point is uniform over GameFild, centred on the origin: for GameFild (20,
            // 10), x falls in [-10, 10] and y in [-5, 5].
            transform.position = new Vector3(Random.Range(-GameController.Instance.GameFild.x / 2, GameController.Instance.GameFild.x / 2),
                                             Random.Range(-GameController.Instance.GameFild.y / 2, GameController.Instance.GameFild.y / 2));
            // Target is set to the new position so the distance check in `Enemy.OnAttack`, which
            // skips attacks more than about 0.71 units from Target, lets the attack through.
            Target = transform.position;
            Attack();
        }
    }
}
