/*
 * Roots every enemy found in the attack area. Each one gets a pooled particle effect at its Roots
 * point, is stopped, flagged IsRoot and damaged, and Hide plus a release step are registered on
 * Schedule. The class is also its own particle pool: AllObjects holds every instance and
 * InUseObjects holds the ones playing. Init must run before PlayOn or GetFreeObject, because Init
 * creates both lists.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.All;
using Assets._Scripts.Game.Enemies;
using Assets._Scripts.Menu;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets._Scripts.Game.AttackObjects
{
    internal class RootsAttack : AreaAttack, All.Abstract.Interfaces.IObjectsPooller<ParticleSystem>
    {
        public ParticleSystem RootsPrefab;

        protected override string AditiveFormat => "Druid{0}|#3CE459|40";

        public List<ParticleSystem> AllObjects { get; set; }
        public List<ParticleSystem> InUseObjects { get; set; }

        public override void PlayOn(Vector2 position)
        {
            transform.position = position;
            var enemies = GetEnamyInArray();
            var rootsSkills = GameData.Instance.GetSkillParams(Skills.Roots);
            // rootsSkills[0] is the timing for both Hide and Release, and rootsSkills[1] is the
            // damage, truncated by the int cast.
            Schedule.Registrate(rootsSkills[0], new Action(Hide));
            
            // With no enemies the method stops here, so Release is registered only when something
            // was rooted.
            if (enemies == null || enemies.Length == 0) return;

            foreach (var enemy in enemies)
            {
                var root = GetFreeObject();
                root.transform.position = enemy.Roots.position;
                root.Play(true);
                
                enemy.Stop();
                enemy.IsRoot = true;
                
                if (enemy.GetDamage((int) rootsSkills[1], AditiveFormat)) AchievementPanel.RegistrateDeath(enemy.Class, false, false, true);
            }

            // Release clears IsRoot before calling Move because an enemy Move such as Druid's
            // returns early while IsRoot is set. In the opposite order the enemy would stay
            // standing.
            void Release()
            {
                foreach (var enemy in enemies)
                {
                    enemy.IsRoot = false;
                    enemy.Move();
                }
            }

            Schedule.Registrate(rootsSkills[0], new Action(Release));
        }

        /// <summary>
        /// Only effects in InUseObjects are paused; idle pool entries were already stopped when
        /// added or returned.
        /// </summary>
        public override void Pause()
        {
            foreach (var particle in InUseObjects)
            {
                particle.Pause(true);
            }
        }

        public override void Restore()
        {
            foreach (var particle in InUseObjects)
            {
                particle.Play(true);
            }
        }

        //инит
        public override void Init()
        {
            AllObjects = new List<ParticleSystem>();
            InUseObjects = new List<ParticleSystem>();

            for (int i = 0; i < 10; i++)
            {
                // Ten instances are prebuilt; GetFreeObject adds more when they run out.
                AddObject(Instantiate(RootsPrefab));
            }
        }

        //добавить в пул
        public void AddObject(ParticleSystem @object)
        {
            AllObjects.Add(@object);
            @object.transform.position = transform.position;
            @object.Stop(true);
        }

        //удалить из пула
        public void RemoveObject(ParticleSystem @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }

        //получить объект
        public ParticleSystem GetFreeObject()
        {
            // If no free instance comes back, the pool grows by one, so more than ten rooted
            // enemies still each get an effect. Every taken instance schedules its own return
            // after its main duration.
            var obj = All.Feature.Some(All.Feature.Distinct(AllObjects, InUseObjects));
            if (obj == null)
            {
                obj = Instantiate(RootsPrefab);
                AddObject(obj);
            }

            InUseObjects.Add(obj);
            Schedule.Registrate(obj.main.duration, new Action(() => ReturnObject(obj)));
            return obj;
        }

        //вернуть объект
        public void ReturnObject(ParticleSystem @object)
        {
            // The instance stays in AllObjects and is parked back at the attack's position,
            // stopped and ready for reuse.
            InUseObjects.Remove(@object);
            @object.transform.position = transform.position;
            @object.Stop(true);
        }
    }
}
