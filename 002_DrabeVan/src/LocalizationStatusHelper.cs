/*
 * Turns a LocalizationStatus into display text: Edit and Translate give their enum names, while
 * NoInfo and every other value give an empty string.
 */
using UnityEngine;

namespace DrabeVan
{
    public class LocalizationStatusHelper
    {
        public static string GetStatusStr(LocalizationStatus status)
        {
            switch (status)
            {
                case LocalizationStatus.NoInfo: return string.Empty;
                case LocalizationStatus.Edit:
                case LocalizationStatus.Translate:
                    return status.ToString();
            }
            return string.Empty;
        }
    }
}
