/*
 * Two pool contracts, one over Component and one generic over T, each exposing the full object
 * list and its in-use subset, plus calls to add or remove an object, take a free one and give one
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Scripts.All.Abstract.Interfaces
{
    public interface IObjectsPooller
    {
        List<Component> AllObjects { get; set; }
        List<Component> InUseObjects { get; set; }

        void AddObject(Component @object);
        void RemoveObject(Component @object);

        Component GetFreeObject();
        void ReturnObject(Component @object);
    }

    public interface IObjectsPooller<T>
    {
        List<T> AllObjects { get; set; }
        List<T> InUseObjects { get; set; }

        void AddObject(T @object);
        void RemoveObject(T @object);

        T GetFreeObject();
        void ReturnObject(T @object);
    }
}
