// Stand-in for UnityEngine.ImageConversion (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>Loads PNG bytes into a texture: the size is read from the header and the bytes are kept; no pixels are decoded.</summary>
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                return false;
            }
            tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            tex.encoded = data;
            return true;
        }
    }
}
