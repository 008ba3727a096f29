/*
 * Keeps a reusable set of coin Transforms under Holder. Init creates ObjCount of them,
 * GetFreeObjects hands out coins that are not in InUseObjects and creates more when none are left,
 * and ReturnObject puts a coin back under Holder with its pose reset. Init must run before any
 * other member because it creates both lists.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.All;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Assets._Scripts.Menu
{
    class CoinPool : MonoBehaviour, IObjectsPooller<Transform>, IInitializable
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
        }
        public void RemoveObject(Transform @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }
        public Transform GetFreeObject()
        {
            // Only the first item of a one-item run is taken, and the coin is marked in use as
            // soon as MoveNext returns.
            var enumerator = GetFreeObjects(1);
            enumerator.MoveNext();
            return enumerator.Current;
        }
        public void ReturnObject(Transform @object)
        {
            // The Unity object check also skips Transforms that were already destroyed.
            if (!@object)
                return;
            @object.transform.SetParent(Holder);
            InUseObjects.Remove(@object);
            @object.transform.localPosition = Vector3.zero;
            @object.transform.localRotation = Quaternion.identity;
            // Children are recentred too, so a reused coin starts without offsets left from its
            // last use.
            for (var i = 0; i < @object.childCount; i++)
                @object.GetChild(i).localPosition = Vector3.zero;
        }
        public void Init()
        {
            AllObjects = new List<Transform>();
            InUseObjects = new List<Transform>();
            for (var i = 0; i < ObjCount; i++)
                AddObject(Instantiate(Prefab, Holder.position, Quaternion.identity));
        }

        public IEnumerator<Transform> GetFreeObjects(int countObjects)
        {
            // Free coins are collected once, when enumeration starts, and each request beyond that
            // set creates a new instance. Example: ObjCount 6 with four in use and countObjects 3
            // gives two pooled coins and one new coin, so AllObjects grows to 7.
            var objs = AllObjects.Where(pen => !InUseObjects.Contains(pen)).ToList();
            while (countObjects > 0)
            {
                if (objs.Count == 0)
                {
                    var newObj = Instantiate(Prefab, Holder.position, Quaternion.identity);
                    AddObject(newObj);

                    InUseObjects.Add(newObj);
                    yield return newObj;
                    countObjects--;
                }
                else
                {
                    var obj = objs.Some();
                    InUseObjects.Add(obj);
                    objs.Remove(obj);
                    // Pooled coins are detached from Holder when they are handed out, while newly
                    // created ones stay under it.
                    obj.transform.parent = null;
                    yield return obj;
                    countObjects--;
                }


            }
        }
    }
}
