/*
 * Hover data for one game event slot: an optional sample card or character flag list.
 */
using System.Collections.Generic;

namespace Survivor
{
    public class UISelectGameEventItemInfo
    {
        public Card sampleCard;
        public List<CharacterFlagInfo> sampleCharaFlagInfos;

        public UISelectGameEventItemInfo()
        {
            
        }
    }
}
