// Stand-in for UnityEngine.Events.UnityAction (Unity engine): written for this project, not Unity's code.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
