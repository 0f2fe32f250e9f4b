namespace Survivor
{
    /// <summary>
    /// A status lying on a tile: its kind, the flag data it applies and how many rounds it is kept.
    /// </summary>
    public class CharacterFlagDataOfTile
    {
        public TileStatusType status;
        public CharacterFlagData data;
        public int keepRoundCnt;

        public CharacterFlagDataOfTile(TileStatusType status, CharacterFlagData data, int keepRoundCnt)
        {
            this.status = status;
            this.data = data;
            this.keepRoundCnt = keepRoundCnt;
        }
    }
}
