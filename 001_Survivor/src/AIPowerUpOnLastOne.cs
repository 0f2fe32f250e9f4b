/*
 * Grants a list of character flags to its AI once, at the point AIShareInfo reports at most one
 * active AI left. IsDoPowerUp tells whether that moment has come, and DoPowerUp applies the flags
 * and queues their visuals into the AI's visualActsCmd, so it must run while that command is open.
 */
using DrabeVan;
using UnityEngine;

namespace Survivor {
    public class AIPowerUpOnLastOne : MonoBehaviour
    {
        [SerializeField] protected AIBehaviourBase aiBeha;
        [SerializeField] public AddableCharacterFlagData[] addCharacterFlagDatas;
        public bool isDone { get; private set; } = false;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it fills aiBeha
        /// from the same object.
        /// </summary>
        private void Reset() {
            aiBeha = GetComponent<AIBehaviourBase>();
        }

        /// <summary>
        /// Re-checks the flag entries each time the inspector values change.
        /// </summary>
        private void OnValidate() {
            Validate();
        }

        public virtual void Validate()
        {
            if (addCharacterFlagDatas != null) {
                foreach (var data in addCharacterFlagDatas) {
                    if (data.flagData == null || data.amount <= 0) {
                        Debug.LogError("[AI] addCharacterFlagDatas fail: " + gameObject.name);
                    }
                }
            }
            Debug.Log("[AIPowerUpOnLastOne] Validate Done: " + gameObject.name);
        }

        /// <summary>
        /// Does not look at addCharacterFlagDatas, so it can return true even where DoPowerUp
        /// returns false for a null array.
        /// </summary>
        public bool IsDoPowerUp()
        {
            if (isDone) {
                return false;
            }

            if (!AIShareInfo.instance.IsLastOneLeft()) {
                return false;
            }

            return true;
        }

        public bool DoPowerUp()
        {
            if (isDone) {
                return false;
            }

            if (addCharacterFlagDatas == null) {
                return false;
            }

            // Marked done before the loop, so invalid entries are skipped for good and a second
            // call returns false; true is returned even if every entry was skipped.
            isDone = true;
            foreach (var data in addCharacterFlagDatas) {
                if (data.flagData == null || data.amount <= 0) {
                    Debug.LogWarning("[AIPowerUpOnLastOne] AddLastOneWithCharacterFlags fail: " + gameObject.name);
                    continue;
                }

                aiBeha.DoPlayAddCharaFlag(aiBeha.visualActsCmd, data.flagData, data.amount);
            }
            return true;
        }
    }
}
