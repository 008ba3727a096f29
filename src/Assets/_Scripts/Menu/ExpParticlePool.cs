/*
 * Pools experience particle effects under Holder. Init creates ObjCount stopped instances, and
 * GetFreeObject hands one out playing, creating a new one when the lookup yields null.
 * ReturnObject moves the effect back to Holder's position and stops it. Init must run first
 * because it creates both lists.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.All;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Assets._Scripts.Menu
{
    class ExpParticlePool : MonoBehaviour, IObjectsPooller<Transform>, IInitializable
    {
        public Transform Holder;
        public Transform Prefab;
        public int ObjCount = 6;
        public List<Transform> AllObjects { get; set; }
        public List<Transform> InUseObjects { get; set; }

        public void AddObject(Transform @object)
        {
            AllObjects.Add(@object);
            @object.SetParent(Holder);
            @object.localScale = Vector3.one;
            // Stopping with true also stops child particle systems, so a newly added object stays
            // silent until it is handed out.
            @object.GetComponent<ParticleSystem>().Stop(true);
        }
        public void RemoveObject(Transform @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }
        public Transform GetFreeObject()
        {
            // The candidate comes from AllObjects, filtered by the Distinct extension against
            // InUseObjects and picked by Some(). A null result means a new instance is needed.
            var some = AllObjects.Distinct(InUseObjects).Some();

            if(some == null)
            {
                some = Instantiate(Prefab, Holder.position, Quaternion.identity);
                AddObject(some);
            }
            InUseObjects.Add(some);
            some.GetComponent<ParticleSystem>().Play(true);
            return some;
        }
        public void ReturnObject(Transform @object)
        {
            if (!@object)
                return;
            // The object stays in AllObjects and is moved rather than reparented, so it is ready
            // for reuse.
            InUseObjects.Remove(@object);
            @object.transform.position = Holder.position;
            @object.GetComponent<ParticleSystem>().Stop(true);
        }
        public void Init()
        {
            AllObjects = new List<Transform>();
            InUseObjects = new List<Transform>();
            for (var i = 0; i < ObjCount; i++)
                AddObject(Instantiate(Prefab, Holder.position, Quaternion.identity));
        }
    }
}
