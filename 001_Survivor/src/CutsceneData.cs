/*
 * A ScriptableObject asset that holds an ordered list of cutscene cuts, each an image with
 * description strings. GetCutData hands out a cut by its position in that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor {
    [CreateAssetMenu]
    public class CutsceneData : ScriptableObject {
        public List<CutsceneCutData> cuts = new List<CutsceneCutData>();

        public CutsceneCutData GetCutData(int cutDataIdx) {
            // Any index below zero, or at or past Count, returns null instead of throwing. For
            // example, with 3 cuts, index 3 gives null.
            if (cutDataIdx < 0 || cutDataIdx >= this.cuts.Count) {
                return null;
            }
            return this.cuts[cutDataIdx];
        }
    }

    [System.Serializable]
    public class CutsceneCutData {
        public Sprite image;
        [TextArea]
        public List<string> descriptions;
    }
}
