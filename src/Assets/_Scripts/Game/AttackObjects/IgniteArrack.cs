/*
 * Area attack that works in two stages. PlayOn drops a meteor from position + Extends onto the
 * target over Duration; on landing it shows the ignite effect and schedules Attack after that
 * effect's duration. Attack shakes the camera, vibrates if the setting is on, damages the enemies
 * in the area and may add repeating combustion damage. _tweener is held only while the meteor
 * falls, so that Pause and Restore can control it.
 */
using Assets._Scripts.All;
using Assets._Scripts.Game.Enemies;
using Assets._Scripts.Menu;
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    class IgniteArrack : AreaAttack
    {
        public ParticleSystem IgniteEffect;

        public ParticleSystem IgniteMeteor;

        public Vector2 Extends;

        public float Duration;

        public float Delay;

        public float CombustionDelta = 1;

        public int Count = 3;

        public float AditiveDelay = 0.4f;

        public Vector2 RandomExtends = new Vector2(0.3f, 0.3f);

        protected override string AditiveFormat => "Magic{0}|#FFAD3A|52";

        private Tweener _tweener;

        public override void PlayOn(Vector2 position)
        {
            transform.position = position;

            IgniteMeteor.gameObject.SetActive(true);
            IgniteMeteor.transform.position = position + Extends;

            IgniteEffect.gameObject.SetActive(false);

            _tweener = IgniteMeteor.transform.DOMove(position, Duration)
                .OnComplete(() =>
                {
                    IgniteEffect.gameObject.SetActive(true);
                    IgniteEffect.Play();

                    Schedule.Registrate(IgniteEffect.main.duration, new System.Action(Attack));

                    IgniteMeteor.gameObject.SetActive(false);

                    _tweener = null;
                });
        }

        private void Attack()
        {
            var enemies = GetEnamyInArray();

            // Hide is scheduled from the hit rather than from PlayOn, so the attack stays in place
            // for the effect duration plus Delay and Duration.
            Schedule.Registrate(IgniteEffect.main.duration + Delay + Duration, new System.Action(Hide));

            Camera.main.GetComponent<CameraShake>().Shake();

            if (Save.Instance.IsVibro)
                Handheld.Vibrate();

            if (enemies == null || enemies.Length == 0)
                return;

            var ignite = GameData.Instance.GetSkillParams(Skills.Ignite);
            var combustion = GameData.Instance.GetSkillParams(Skills.Combustion);
            var wizardzWrath = GameData.Instance.GetSkillParams(Skills.WizardsWrath);
            var burnMark = GameData.Instance.GetSkillParams(Skills.BurnMark);

            // The burn mark level is copied to the Player whenever an ignite lands on at least one
            // enemy.
            Player.Instance.BurnMark = burnMark[0];

            foreach (var enemy in enemies)
            {
                // Damage is split by Count, so ignite 90 with Count 3 deals 30.
                if (enemy.GetDamage((int)(ignite[0] / Count), AditiveFormat))
                    AchievementPanel.RegistrateDeath(enemy.Class);
            }

            if (combustion[0] > 0)
            {
                foreach (var enemy in enemies)
                {
                    enemy.RegistrateEffect(combustion[1], CombustionDelta, delegate(Enemy en)
                    {
                        // Each combustion tick deals combustion[0] plus wizardzWrath[0] percent of
                        // the current Hp, divided by Count: 6 plus 10% of 120 gives 18, and 18 / 3
                        // gives 6.
                        if (en.GetDamage((int)((combustion[0] + wizardzWrath[0] / 100 * en.Stats.Hp) / Count),
                            AditiveFormat))
                            AchievementPanel.RegistrateDeath(en.Class);
                    });
                }
            }
        }

        public override void Pause()
        {
            _tweener?.Pause();
            IgniteEffect.Pause();
        }

        public override void Restore()
        {
            _tweener?.Play();
            IgniteEffect.Play();
        }
    }
}
