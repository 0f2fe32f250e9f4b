/*
 * Reads a named streaming-asset file either as raw bytes or as text.
 */
using UnityEngine;

namespace DrabeVan
{
    public interface IFileLoader
    {
        byte[] GetStreaingAssetBytes(string fileName);
        string GetStreaingAssetText(string fileName);
    }
}
