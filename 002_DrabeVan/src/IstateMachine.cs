/*
 * Transition policy values and a read-only view of a state machine's host component and current
 * state.
 */
namespace DrabeVan
{
    public enum StateTransition
    {
        Safe,
        Overwrite
    }

    public interface IStateMachine
    {
        UnityEngine.MonoBehaviour Component { get; }
        StateMapping CurrentStateMap { get; }
        bool IsInTransition { get; }
    }
}
