/*
 * Declares an empty MonoBehaviour for the gameplay menu; it holds no behavior.
 */
using DrabeVan;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIGamePlayMenu : MonoBehaviour
    {
    }
}
