/*
 * Displays a coin counter: an icon chosen by coin type, the amount as text, and the world position
 * of an anchor transform that callers can read.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UICoinView : UIViewBase
    {
        [SerializeField] public Image icon;
        [SerializeField] public TextMeshProUGUI coinNum;
        [SerializeField] public RectTransform addCoinAnchor;
        [SerializeField] public Sprite generalCoinIcon, killCoinIcon;

        public Vector3 GetCoinAmountPos()
        {
            return addCoinAnchor.position;
        }
        
        public void SetCoinNumber(int coinAmount)
        {
            coinNum.text = coinAmount.ToString();
        }

        public void SetIcon(CoinType coinType)
        {
            // A coin type other than Coin or KillCoin leaves the current sprite unchanged.
            switch (coinType)
            {
                case CoinType.Coin: icon.sprite = generalCoinIcon; break;
                case CoinType.KillCoin: icon.sprite = killCoinIcon; break;
            }
        }
    }
}
