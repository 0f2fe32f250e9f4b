/*
 * Exposes a sheet name and Unity object, accepts JSON data, and hears fetch end.
 */
using UnityEngine;

namespace DrabeVan
{
    public interface IGoogleDataBase
    {
        UnityEngine.Object obj { get; }

        void OnFetchDataEnd();

		string sheetName { get; }

		void SetDatas(string json);
    }
}
