/*
 * Static access to one NPBehave shared blackboard, fetched by a fixed key through UnityContext,
 * through which AI trees share one global trace target and any number of named group trace
 * targets. Group keys are recorded in a static list on first set, so ResetSharedBlackboardKeys can
 * unset the global key and every group key.
 */
using System;
using System.Collections.Generic;
using NPBehave;

namespace Survivor {
    public class AISharedBlackboardController
    {
        private static readonly string sharedBlackboardKey = "SharedBlackboard";
        private static readonly string globalDstTraceObjKey = "globalDstTrace";
        /// <summary>
        /// Static, so the recorded keys persist across calls until FreeAllGroupKeys clears them.
        /// </summary>
        private static List<string> groupKeys = new List<string>();

        public static void ResetSharedBlackboardKeys()
        {
            var bb = GetSharedBlackboard();
            bb.Unset(globalDstTraceObjKey);
            FreeAllGroupKeys(bb);
        }

        static Blackboard GetSharedBlackboard()
        {
            return UnityContext.GetSharedBlackboard(sharedBlackboardKey);
        }

        public static void SetGlobalTraceObject(ITraceable traceable)
        {
            GetSharedBlackboard().Set(globalDstTraceObjKey, traceable);
        }

        public static ITraceable GetGlobalTraceObject()
        {
            return GetSharedBlackboard().Get<ITraceable>(globalDstTraceObjKey);
        }

        public static void SetGroupTraceObject(string groupTraceKey, ITraceable traceable)
        {
            if (!groupKeys.Contains(groupTraceKey)) {
                groupKeys.Add(groupTraceKey);
            }
            GetSharedBlackboard().Set(groupTraceKey, traceable);
        }

        public static ITraceable GetGroupTraceObject(string groupTraceKey)
        {
            return GetSharedBlackboard().Get<ITraceable>(groupTraceKey);
        }

        /// <summary>
        /// Unsets every recorded key on the blackboard passed in, then forgets them all, so they
        /// are no longer tracked afterward.
        /// </summary>
        public static void FreeAllGroupKeys(Blackboard bb)
        {
            foreach (var key in groupKeys) {
                bb.Unset(key);
            }
            groupKeys.Clear();
        }
    }
}
