using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// One tutorial page. The asset is named after its TutorialType member.
    /// </summary>
    [CreateAssetMenu]
    public class TutorialData : ScriptableObject
    {
        [SerializeField] private string title = string.Empty;
        [TextArea]
        [SerializeField] private string desc = string.Empty;
        public Sprite image;
        /// <summary>
        /// Listed in the tutorial review of the options menu.
        /// </summary>
        [SerializeField] public bool isReviewable = true;

        public string GetTitle()
        {
            return this.title;
        }

        public string GetDesc()
        {
            return this.desc;
        }
    }
}
