/*
 * Behaviour-tree task that picks a traceable character carrying the targetCamp tag, either the
 * first found or the one nearest the AI's tile, and passes it to the AI's SetTracingTarget. It
 * succeeds when a candidate was found and fails otherwise.
 */
using UnityEngine;

namespace Survivor {
    public class AIFetchTargetFromCamp : AITask
    {
        private string targetCamp;
        private bool isFindClosest;
        private bool isReFetch;
        public AIFetchTargetFromCamp(AIBehaviourBase aiBeha, string tagOfTarget, bool isFindClosest = false, bool isReFetch = false) : base("AIFetchTargetFromCamp", aiBeha)
        {
            this.targetCamp = tagOfTarget;
            this.isFindClosest = isFindClosest;
            this.isReFetch = isReFetch;
        }

        protected override void DoStart()
        {
            // Without isReFetch, an existing target is kept and the task succeeds at once.
            if (!isReFetch && aiBeha.tracingTarget != null) {
                Stopped(true);
                return;
            }

            var dstChar = aiBeha.characterBase;
            var tagOfTarget = this.targetCamp;

            var charas = GameObject.FindGameObjectsWithTag(tagOfTarget);
            // In closest mode only candidates nearer than 100 world units can win; for example,
            // heroes at 120 and 150 units leave theTarget null and the task fails.
            var minDis = 100.0f;
            ITraceable theTarget = null;
            for (int i = 0; i < charas.Length; i++) {
                var cha = charas[i];
                if (cha == null) {
                    continue;
                }

                var traceable = cha.GetComponent<ITraceable>();
                if (traceable == null) {
                    Debug.LogWarning("AIGetTargetFromCamp Fail can't found any Hero tag CharacterBase: " + cha.name);
                    continue;
                }
                if (!traceable.canTrace) {
                    continue;
                }
                if (isFindClosest) {
                    var dis = Vector3.Distance(traceable.tile.transform.position, dstChar.locationTile.transform.position);
                    if (minDis > dis) {
                        theTarget = traceable;
                        minDis = dis;
                    }
                }
                else {
                    theTarget = traceable;
                    break;
                }
            }

            // Success means a candidate was passed on; SetTracingTarget may still reject it, for
            // example when it shares the AI's tag.
            if (theTarget != null) {
                aiBeha.SetTracingTarget(theTarget);
                Stopped(true);
                return;

            }
            Stopped(false);
        }

        /// <summary>
        /// Stopping the task from outside reports success.
        /// </summary>
        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
