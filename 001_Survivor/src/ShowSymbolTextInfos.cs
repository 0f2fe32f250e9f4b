using System.Collections;
using System.Collections.Generic;

namespace Survivor
{
    /// <summary>
    /// The status texts to show over characters after an action. Adding the same flag to the
    /// same character again adds to the amount of the entry already there.
    /// </summary>
    public class ShowSymbolTextInfos : IEnumerable<ShowSymbolTextInfo>
    {
        private List<ShowSymbolTextInfo> infos = new List<ShowSymbolTextInfo>();

        public int count => this.infos.Count;

        public bool HasAny()
        {
            return this.infos.Count > 0;
        }

        public ShowSymbolTextInfo AddInfo(CharacterBase dstChara, CharacterFlagData addFlag, int addAmount, bool isForceAdd = false)
        {
            ShowSymbolTextInfo info = this.infos.Find(o => o.IsSameInfo(dstChara, addFlag, false, isForceAdd));
            if (info != null)
            {
                info.amount += addAmount;
                return info;
            }

            info = new ShowSymbolTextInfo(dstChara, addFlag, addAmount, isForceAdd);
            this.infos.Add(info);
            return info;
        }

        /// <summary>
        /// An entry telling the flag's power is off (or on again) for this round.
        /// </summary>
        public ShowSymbolTextInfo AddInfo(CharacterBase dstChara, CharacterFlagData addFlag, bool isDisablePower)
        {
            ShowSymbolTextInfo info = this.infos.Find(o => o.IsSameInfo(dstChara, addFlag, isDisablePower, false));
            if (info != null)
            {
                return info;
            }

            info = new ShowSymbolTextInfo(dstChara, addFlag, 0, false);
            info.isDisablePower = isDisablePower;
            this.infos.Add(info);
            return info;
        }

        public IEnumerator<ShowSymbolTextInfo> GetEnumerator()
        {
            return this.infos.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
