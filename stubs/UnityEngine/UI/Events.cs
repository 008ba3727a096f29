// Stand-in for Unity's UnityEngine.Events (the Unity engine cannot be had here): actions and an event of listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => _calls.Add(call);

        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke()
        {
            foreach (var call in _calls.ToArray())
            {
                call();
            }
        }

        // For Instantiate: a new event of the same type with the same listeners.
        internal UnityEvent Copy()
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            copy._calls = new List<UnityAction>(_calls);
            return copy;
        }
    }
}
