/*
 * Keeps a reusable set of click particle effects so a click does not always instantiate a new
 * prefab. Init must run first: it creates both lists and prebuilds ObjCount instances, which are
 * parked at Holder with their particles stopped. GetFreeObject hands out an idle instance, records
 * it in InUseObjects and plays it. ReturnObject stops the instance and parks it at Holder again,
 * and RemoveObject drops it from both lists and destroys it.
 */
using System.Collections.Generic;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts
{
    internal class ClickEffectPool : MonoBehaviour, IObjectsPooller<ClickEffect>, IInitializable
    {
        public List<ClickEffect> AllObjects { get; set; }

        public List<ClickEffect> InUseObjects { get; set; }

        public int ObjCount = 6;

        public Vector3 Holder;

        public ClickEffect Prefab;

        public void AddObject(ClickEffect @object)
        {
            AllObjects.Add(@object);
            @object.transform.position = Holder;
            @object.GetComponent<ParticleSystem>()
                .Stop();
        }

        public void RemoveObject(ClickEffect @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }

        public ClickEffect GetFreeObject()
        {
            // A null result means no idle instance was found, so a new one is created, parked and
            // registered before it is handed out.
            var obj = AllObjects.Distinct(InUseObjects)
                .Some();

            if (obj == null)
            {
                obj = Instantiate(Prefab, Holder, Quaternion.identity);
                AddObject(obj);
            }

            InUseObjects.Add(obj);
            obj.GetComponent<ParticleSystem>()
                .Play();

            return obj;
        }

        public void ReturnObject(ClickEffect @object)
        {
            // Unity's bool check on an object is also false for a destroyed object, so a destroyed
            // effect is skipped here.
            if (!@object)
                return;

            InUseObjects.Remove(@object);

            @object.transform.position = Holder;
            @object.GetComponent<ParticleSystem>()
                .Stop();
        }

        public void Init()
        {
            AllObjects = new List<ClickEffect>();
            InUseObjects = new List<ClickEffect>();

            for (var i = 0; i < ObjCount; i++)
                AddObject(Instantiate(Prefab, Holder, Quaternion.identity));
        }
    }
}
