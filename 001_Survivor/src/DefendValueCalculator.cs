/*
 * Computes a defend value. The character's flat bonus is added first, then each multiplying card
 * flag is applied in enumeration order, and a negative result is clamped to 0.
 */
using UnityEngine;

namespace Survivor
{
    public class DefendValueCalculator
    {
        public static int GetDefendValue(int defendPower, CharacterBase srcChara, UsingCardFlags usingCardFlags)
        {
            defendPower = UpdateAdditionalValueByCharacterFlag(defendPower, srcChara);
            defendPower = UpdateMultipliableDefendByCardFlags(defendPower, usingCardFlags, srcChara);

            if (defendPower < 0) { defendPower = 0; }

            return defendPower;
        }

        static int UpdateAdditionalValueByCharacterFlag(int defendPower, CharacterBase srcChara)
        {
            if (srcChara != null)
                defendPower += srcChara.usingCharaFlags.GetAddDefendOnDoAction();

            return defendPower;
        }

        static int UpdateMultipliableDefendByCardFlags(int defendPower, UsingCardFlags usingCardFlags, CharacterBase srcChara)
        {
            if (usingCardFlags == null)
                return defendPower;

            foreach (CardFlag flag in usingCardFlags)
            {
                var key = flag.flag;
                switch (key)
                {
                    case CardFlagType.MultiplyDefByValue:
                        var mulValue = flag.value;
                        // Mathf.RoundToInt rounds halves to the even integer: 3 times 1.5 is 4.5
                        // and gives 4, while 5 times 1.5 is 7.5 and gives 8.
                        defendPower = Mathf.RoundToInt(defendPower * mulValue);
                        break;
                    case CardFlagType.MultiplyDefByNeighbors:
                        var neighborCount = srcChara.GetCharacterCountOfNeighbors();
                        // With no neighbors the count is 0, so this flag zeroes the defense no
                        // matter what earlier steps produced.
                        defendPower = Mathf.RoundToInt(defendPower * neighborCount);
                        break;
                }
            }

            return defendPower;
        }
    }
}
