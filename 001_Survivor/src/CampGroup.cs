/*
 * Collects the characters of one camp under a tag string. IsHeroCamp checks that tag against
 * GameTags.Hero.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Survivor
{
    public class CampGroup
    {
        #region Public Methods
        #endregion

        public string campTag;

        public List<CharacterBase> characters = new List<CharacterBase>();

        public CampGroup(string tag)
        {
            this.campTag = tag;
        }

        public bool IsHeroCamp()
        {
            return this.campTag == GameTags.Hero;
        }
    }
}
