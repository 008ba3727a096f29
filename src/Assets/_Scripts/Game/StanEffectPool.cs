/*
 * Pools Animator instances made from AnimatorPrefab. Init must run first: it creates both lists
 * and pre-creates three. Idle animators sit inactive at HoldPlace; GetFreeObject activates one and
 * ReturnObject parks it again. Pause and Restore change speed only on animators in use.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game
{
    class StanEffectPool : MonoBehaviour, IObjectsPooller<Animator>, IInitializable, IPauseble
    {
        public Animator AnimatorPrefab;
        #region Implementation of IObjectPooller<Animator>

        public List<Animator> AllObjects
        {
            get;
            set;
        }
        public List<Animator> InUseObjects { get; set; }

        public Vector2 HoldPlace;
        public void AddObject(Animator @object)
        {
            @object.transform.position = HoldPlace;
            AllObjects.Add(@object);
            @object.gameObject.SetActive(false);
        }

        public void RemoveObject(Animator @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }

        /// <summary>
        /// Takes an object through Some() when the Distinct result is non-empty, else instantiates
        /// one. Speed is reset to 1 because an animator returned while paused keeps speed 0.
        /// </summary>
        public Animator GetFreeObject()
        {
            var objs = AllObjects.Distinct(InUseObjects);
            Animator free = null; 
            if(objs!=null && objs.Count>0)
            {
                free = objs.Some();
            }
            else
            {
                free = Instantiate(AnimatorPrefab);
                AddObject(free);
            }

            InUseObjects.Add(free);
            free.gameObject.SetActive(true);
            free.enabled = true;
            free.speed = 1;
            return free;
        }

        /// <summary>
        /// Does not reset speed; GetFreeObject does that on reuse.
        /// </summary>
        public void ReturnObject(Animator @object)
        {
            @object.transform.position = HoldPlace;
            @object.gameObject.SetActive(false);
            @object.enabled = false;
            InUseObjects.Remove(@object);
        }

        public void Init()
        {
            AllObjects = new List<Animator>();
            InUseObjects = new List<Animator>();
            for (int i = 0; i < 3; i++)
            {
                AddObject(Instantiate(AnimatorPrefab));
            }
        }

        public void Pause()
        {
            foreach (var animator in InUseObjects)
            {
                animator.speed = 0;
            }
        }

        public void Restore()
        {
            foreach (var animator in InUseObjects)
            {
                animator.speed = 1;
            }
        }
        #endregion
    }
}
