// Stand-in for Unity's animation types (Animator and its controllers); a plain stand-in, not Unity.
// The Animator only stores the parameters set on it; no animation is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    /// <summary>A behaviour attached to an animator state; the stand-in never enters states.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        private string name;

        public bool IsName(string name)
        {
            return this.name == name;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetBool(string name, bool value)
        {
            this.bools[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            this.floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return this.floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            this.ints[name] = value;
        }

        /// <summary>Resets the parameters, as rebinding the animator to its controller does.</summary>
        public void Rebind()
        {
            this.floats.Clear();
            this.ints.Clear();
            this.bools.Clear();
        }

        /// <summary>The stand-in has no controller states, so no state behaviours.</summary>
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return new T[0];
        }
    }
}
