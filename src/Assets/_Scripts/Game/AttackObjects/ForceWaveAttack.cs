/*
 * Area attack that finds the enemies in its zone, plays the wave effect and schedules Hide. 0.2
 * seconds later it pushes each of those enemies back, damages them and cuts their speed and attack
 * force by skill percentages. The list is taken when the wave starts, so the delayed step acts on
 * those same enemies.
 */
using Assets._Scripts.All;
using Assets._Scripts.Game.Enemies;
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    class ForceWaveAttack : AreaAttack
    {
        public ParticleSystem ForceWaveEffect;

        public float Distance = 3;

        public float WaveTime = 0.5f;

        protected override string AditiveFormat => "Druid{0}|#3CE459|40";

        public override void PlayOn(Vector2 position)
        {
            transform.position = position;

            var enemies = GetEnamyInArray();

            ForceWaveEffect.Play();

            Schedule.Registrate(ForceWaveEffect.main.duration, new System.Action(Hide));

            print(enemies.Length);

            if (enemies.Length == 0)
                return;

            Schedule.Registrate(0.2f, new System.Action(() =>
            {
                var force = GameData.Instance.GetSkillParams(Skills.ForceWave);
                var exhaustion = GameData.Instance.GetSkillParams(Skills.Exhaustion);
                var debility = GameData.Instance.GetSkillParams(Skills.Debility);

                foreach (var enemy in enemies)
                {
                    enemy.Stop();

                    var direction = enemy.Target - (Vector2) enemy.transform.position;

                    // An enemy already standing at its Target would give a near-zero direction, so
                    // the push falls back to the vector toward the player.
                    if (direction.sqrMagnitude < 0.001f)
                        direction = Player.Instance.transform.position - enemy.transform.position;

                    // The enemy moves Distance units against its direction over WaveTime, and Move
                    // resumes its walk afterward.
                    enemy.transform.DOMove((Vector2) enemy.transform.position - direction.normalized * Distance, WaveTime)
                        .OnComplete(enemy.Move);

                    if (enemy.GetDamage((int)force[0], AditiveFormat))
                        Menu.AchievementPanel.RegistrateDeath(enemy.Class);

                    // Reductions are taken from the current values and so stack: exhaustion 20
                    // takes a speed of 5 to 4.
                    enemy.Stats.Speed -= (enemy.Stats.Speed * exhaustion[0] / 100);
                    enemy.Stats.AttackForce -= (enemy.Stats.AttackForce * debility[0] / 100);
                }
            }));
        }

        public override void Pause()
        {
            ForceWaveEffect.Pause();
        }

        public override void Restore()
        {
            ForceWaveEffect.Play();
        }
    }
}
