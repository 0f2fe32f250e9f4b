/*
 * Contract for objects that draw static and debug information under a tab.
 */
using UnityEngine;

namespace DrabeVan
{
    public interface IDebugDrawable
    {
        string tab { get; }
        void DrawStaticInfomation();
        bool DrawDebugContent();
    }
}
