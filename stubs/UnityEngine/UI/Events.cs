// Stand-in for Unity's UnityEngine.Events (the Unity engine cannot be had here): the actions that listeners and events take.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
