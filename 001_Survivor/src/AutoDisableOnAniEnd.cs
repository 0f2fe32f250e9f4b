/*
 * Deactivates its GameObject when the bound animator enters a state named EXIT. The binder must be
 * assigned, because Awake registers the enter callback on it.
 */
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    public class AutoDisableOnAniEnd : MonoBehaviour
    {
        [SerializeField, MWRequired]
        private DrabeVan.StateMachineAutoBinder binder;

        private void Awake()
        {
            binder.Init(OnStateEnter, null);
        }

        void OnStateEnter(AnimatorStateInfo info)
        {
            if (info.IsName("EXIT"))
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
