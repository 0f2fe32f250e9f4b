/*
 * UI view of an equippable card: selection and light border, enter animation, show and hide, and
 * screen points for effect text, keywords and item use.
 */
using UnityEngine;

namespace Survivor
{
    public interface IUIEquippable
    {
        Card GetCard();
        void SetSelect(float x = 0f, float y = 10f);
        void SetDeselect();
        void HideLightBorder();
        void ShowLightBorder();
        void PlayEnterAni();
        void ShowCard();
        void HideCard();

        Vector3 GetEffTextPos();
        Vector3 GetKeywordPos();
        Vector3 GetKeywordNegaPos();
        Vector3 GetUseItemPos();
    }
}
