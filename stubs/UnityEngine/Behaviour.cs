// Stand-in for UnityEngine.Behaviour (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>A component that can be enabled and disabled; OnEnable/OnDisable follow it while the object is active.</summary>
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        internal bool enableNotified;

        public bool enabled
        {
            get { return this.isEnabled; }
            set
            {
                if (this.isEnabled == value)
                {
                    return;
                }
                this.isEnabled = value;
                Lifecycle.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return this.isEnabled && !this.isDestroyed && this.gameObject.activeInHierarchy; }
        }

        internal void SetEnabledSilently(bool value)
        {
            this.isEnabled = value;
        }
    }
}
