/*
 * Area attack that drops a meteor onto a point and, after Delay, strikes each enemy inside Area.
 * When the skills allow, it also hits a wider box for overcharge and lets each kill spread
 * collateral damage to nearby live enemies. It pools the collateral particle effects itself: Init
 * prebuilds ten, and GetFreeObject creates more when none is idle. Hide is scheduled at the start
 * for the effect duration plus Duration and Delay, which covers both the fall and the wait.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.Enemies;
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Game.AttackObjects
{
    class LightningAttack : AreaAttack, IObjectsPooller<ParticleSystem>
    {
        public ParticleSystem LightningEffect;

        public ParticleSystem LightningMeteor;

        public Vector2 Extends;

        public float Duration;

        public float OverchargeRange = 0.7f;

        public float CollateralDamageRange = 0.7f;

        public float Delay;

        public ParticleSystem CollateralDamagePrefab;

        private Tweener _tweener;

        public List<ParticleSystem> AllObjects { get; set; }

        public List<ParticleSystem> InUseObjects { get; set; }

        public override void PlayOn(Vector2 position)
        {
            transform.position = position;
            LightningEffect.Play();

            Schedule.Registrate(LightningEffect.main.duration + Duration + Delay, new System.Action(Hide));

            LightningMeteor.gameObject.SetActive(true);
            LightningMeteor.transform.position = position + Extends;

            LightningEffect.gameObject.SetActive(false);

            // _tweener is set only while the meteor falls and is cleared on landing, so Pause and
            // Restore act on it only during the fall.
            _tweener = LightningMeteor.transform.DOMove(position, Duration)
                .OnComplete(() =>
                {
                    LightningEffect.gameObject.SetActive(true);
                    LightningEffect.Play();

                    Schedule.Registrate(Delay, new System.Action(Attack));

                    LightningMeteor.gameObject.SetActive(false);

                    _tweener = null;
                });
        }

        private void Attack()
        {
            var lightning = GameData.Instance.GetSkillParams(Skills.Lightning);
            var collateralDamage = GameData.Instance.GetSkillParams(Skills.CollateralDamage);
            var overcharge = GameData.Instance.GetSkillParams(Skills.Overcharge);
            var wizardsWrath = GameData.Instance.GetSkillParams(Skills.WizardsWrath);

            var enemies = GetEnamyInArray();

            Camera.main.GetComponent<CameraShake>().Shake();

            if (Save.Instance.IsVibro)
                Handheld.Vibrate();

            if (enemies == null || enemies.Length == 0)
                return;

            var killedAsDamage = new List<Enemy>();
            var overcharged = new List<Enemy>();

            foreach (var enemy in enemies)
            {
                // Strike damage is lightning[0] plus wizardsWrath[0] percent of the enemy's
                // current Hp, so 40 plus 10% of 200 gives 60. A true result is recorded as a kill.
                if (enemy.GetDamage((int)lightning[0] + (int)(wizardsWrath[0] / 100 * enemy.Stats.Hp), AditiveFormat))
                {
                    killedAsDamage.Add(enemy);
                    Menu.AchievementPanel.RegistrateDeath(enemy.Class);
                }
            }

            if (overcharge[0] > 0)
            {
                // The box grows by OverchargeRange in width and height, so 0.7 adds 0.35 on each
                // side. Enemies inside Area fall in this box as well and take overcharge[1].
                var bounds = new Bounds(Area.bounds.center, Area.bounds.size + new Vector3(OverchargeRange, OverchargeRange));

                overcharged = WaveController.Instance.EnemyPool.InUseObjects
                    .Where(enemy => bounds.Contains(enemy.transform.position))
                    .ToList();

                foreach (var enemy in overcharged)
                {
                    if (enemy.GetDamage((int)overcharge[1], AditiveFormat))
                    {
                        killedAsDamage.Add(enemy);
                        Menu.AchievementPanel.RegistrateDeath(enemy.Class);
                    }
                }
            }

            if (killedAsDamage.Count > 0 && collateralDamage[0] > 0)
            {
                // Every enemy killed in either pass gets a collateral burst registered through
                // RegistrateEffect with 0.3 seconds.
                foreach (var enemy in killedAsDamage)
                {
                    void HitNearby(Enemy killed)
                    {
                        var effect = GetFreeObject();
                        effect.transform.position = killed.transform.position;
                        effect.Play();

                        // The collateral box is centred on the killed enemy with side
                        // CollateralDamageRange, so 0.7 reaches 0.35 each way. The Hp > 0 filter
                        // skips enemies with no health left.
                        var bounds = new Bounds(killed.transform.position,
                            new Vector3(CollateralDamageRange, CollateralDamageRange));

                        var nearby = WaveController.Instance.EnemyPool.InUseObjects
                                .Where(en => bounds.Contains(en.transform.position) && en.Stats.Hp > 0);

                        foreach (var other in nearby)
                        {
                            if (other.GetDamage((int) collateralDamage[0], AditiveFormat))
                                Menu.AchievementPanel.RegistrateDeath(other.Class);
                        }
                    }

                    enemy.RegistrateEffect(0.3f, HitNearby);
                }
            }
        }

        public override void Pause()
        {
            _tweener?.Pause();
            LightningEffect.Pause();

            // Pooled effects still in use are paused and resumed along with the attack.
            foreach (var obj in InUseObjects)
                obj.Pause();
        }

        public override void Restore()
        {
            _tweener?.Play();
            LightningEffect.Play();

            foreach (var obj in InUseObjects)
                obj.Play();
        }

        public override void Init()
        {
            AllObjects = new List<ParticleSystem>();
            InUseObjects = new List<ParticleSystem>();

            // Ten collateral effects are prebuilt here, and GetFreeObject adds more on demand.
            for (var i = 0; i < 10; i++)
                AddObject(Instantiate(CollateralDamagePrefab));
        }

        public void AddObject(ParticleSystem @object)
        {
            AllObjects.Add(@object);
            @object.transform.position = transform.position;
            @object.Stop();
        }

        public void RemoveObject(ParticleSystem @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }

        public ParticleSystem GetFreeObject()
        {
            var obj = AllObjects.Distinct(InUseObjects).Some();

            if (obj == null)
            {
                obj = Instantiate(CollateralDamagePrefab);
                AddObject(obj);
            }

            InUseObjects.Add(obj);

            // Each effect that is handed out is returned through the schedule after its particle
            // duration, so callers need not call ReturnObject.
            Schedule.Registrate(obj.main.duration, new System.Action(() => ReturnObject(obj)));

            return obj;
        }

        public void ReturnObject(ParticleSystem @object)
        {
            InUseObjects.Remove(@object);

            // Idle effects are stopped and parked at the attack's own position.
            @object.transform.position = transform.position;
            @object.Stop();
        }
    }
}
