/*
 * Stores one enemy kind as an asset: its title, the prefab spawned for it, two sprites, and
 * settings for how the collection UI shows it.
 */
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// One enemy: its prefab (CharacterBase + AI behaviour), name and the pictures of the
    /// collection screen.
    /// </summary>
    [CreateAssetMenu]
    public class EnemyData : ScriptableObject
    {
        /// <summary>
        /// Title and sprites are private and read only through the getters below, while the prefab
        /// and UI settings are public fields that callers read directly.
        /// </summary>
        [SerializeField] private string title = string.Empty;
        [SerializeField] public GameObject prefab;
        [SerializeField] private Sprite sprite;
        [SerializeField] private Sprite shadowSprite;
        [SerializeField] public UIEnemyItem.SizeType uiSizeType;
        [SerializeField] public bool isNeverShowInUI;
        [SerializeField] public bool isHideBeforeUnlockedInUI;

        public string GetTitle()
        {
            return this.title;
        }

        public Sprite GetSprite()
        {
            return this.sprite;
        }

        public Sprite GetShadowSprite()
        {
            return this.shadowSprite;
        }
    }
}
