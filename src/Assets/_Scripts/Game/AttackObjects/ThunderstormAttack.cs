/*
 * Plays a thunderstorm effect at the given point and strikes repeatedly: the skill's first
 * parameter sets the timing and its third sets the spacing. Each strike shakes the camera, may
 * vibrate, and damages enemies in the area.
 */
using System;
using Assets._Scripts.All;
using Assets._Scripts.Menu;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    internal class ThunderstormAttack : AreaAttack
    {
        public ParticleSystem ThunderstormEffect;

        public override void PlayOn(Vector2 position)
        {
            transform.position = position;
            var thunderstorm = GameData.Instance.GetSkillParams(Skills.Thunderstorm);
            var wizardsWrath = GameData.Instance.GetSkillParams(Skills.WizardsWrath);
            Schedule.Registrate(thunderstorm[0], new Action(Hide));
            ThunderstormEffect.Play(true);

            void Strike()
            {
                // Shake and vibration come before the enemy check, so they happen even when
                // nothing is hit.
                Camera.main.GetComponent<CameraShake>().Shake();
                if (Save.Instance.IsVibro) Handheld.Vibrate();
                var enemies = GetEnamyInArray();

                if (enemies == null || enemies.Length == 0) return;
                foreach (var enemy in enemies)
                {
                    // Damage is a flat amount plus WizardsWrath's first parameter as a percent of
                    // the enemy's Stats.Hp. With 10, 5 and Hp 200 the hit is 10 + 0.05 × 200 = 20.
                    if (enemy.GetDamage(
                        (int) (thunderstorm[1] + wizardsWrath[0] / 100 * enemy.Stats.Hp), AditiveFormat))
                        AchievementPanel.RegistrateDeath(enemy.Class, false, false, true);
                }
            }

            Schedule.Registrate(thunderstorm[0], thunderstorm[2], new Action(Strike));
        }

        public override void Pause()
        {
            ThunderstormEffect.Pause(true);
        }

        public override void Restore()
        {
            ThunderstormEffect.Play(true);
        }
    }
}
