/*
 * Area attack that slows each enemy caught in its zone and, depending on skill levels, adds poison
 * ticks and lowers attack force. Each effect is ended or undone through callbacks handed to the
 * enemy's RegistrateEffect. The particle effect plays at once, and Hide is scheduled for the
 * effect's duration even when no enemy is hit.
 */
using Assets._Scripts.Game.Enemies;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    internal class CurseAttack : AreaAttack
    {
        protected override string AditiveFormat => "Druid{0}|#3CE459|40";

        public float PoisonDeltaTime;

        public ParticleSystem CurseEffect;

        public override void PlayOn(Vector2 position)
        {
            transform.position = position;

            CurseEffect.Play();

            var enemies = GetEnamyInArray();

            Schedule.Registrate(CurseEffect.main.duration, new System.Action(Hide));

            if (enemies == null || enemies.Length == 0)
                return;

            System.Action post = null;
            var curse = GameData.Instance.GetSkillParams(Skills.Curse);
            var poison = GameData.Instance.GetSkillParams(Skills.Poison);
            var weaknes = GameData.Instance.GetSkillParams(Skills.Weakness);

            foreach (var enemy in enemies)
            {
                // Speed is scaled to curse[0] percent of its current value, so 60 turns a speed of
                // 5 into 3. Stop followed by Move restarts the walk, and the callback registered
                // with curse[1] restores DefaultStats.Speed.
                enemy.Stats.Speed *= (curse[0] / 100);

                enemy.Stop();
                enemy.Move();
                enemy.RegistrateEffect(curse[1], en =>
                {
                    en.Stats.Speed = en.DefaultStats.Speed;

                    en.Stop();
                    en.Move();
                });
            }

            Schedule.Registrate(curse[1], post);

            if (poison[0] > 0)
            {
                foreach (var enemy in enemies)
                {
                    enemy.RegistrateEffect(poison[1], PoisonDeltaTime, en =>
                    {
                        // Each tick deals poison[0] percent of the default Hp, so 5 on 200 Hp
                        // deals 10. A true result from GetDamage is counted as a kill.
                        if (en.GetDamage((int) (en.DefaultStats.Hp * poison[0] / 100f), AditiveFormat))
                            Menu.AchievementPanel.RegistrateDeath(en.Class);
                    });
                }
            }

            if (weaknes[0] > 0)
            {
                foreach (var enemy in enemies)
                {
                    // Attack force drops by weaknes[0] percent, so 10 on 50 leaves 45. The
                    // callback registered with weaknes[1] resets it to the default.
                    enemy.Stats.AttackForce -= weaknes[0] * enemy.Stats.AttackForce / 100;
                }

                foreach (var enemy in enemies)
                {
                    enemy.RegistrateEffect(weaknes[1], en =>
                    {
                        en.Stats.AttackForce = en.DefaultStats.AttackForce;
                    });
                }
            }
        }

        public override void Pause()
        {
            CurseEffect.Pause();
        }

        public override void Restore()
        {
            CurseEffect.Play();
        }
    }
}
