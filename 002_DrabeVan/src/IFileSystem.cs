using UnityEngine;

namespace DrabeVan
{
    /// <summary>
    /// Every member takes a path string; how it is resolved is left to each implementation.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Load bytes data by file path.
        /// </summary>
        /// <param name="path">File path.</param>
        byte[] LoadBytes(string path);

        /// <summary>
        /// Load text by file path.
        /// </summary>
        /// <param name="path">File path.</param>
        string LoadText(string path);

        /// <summary>
        /// Save bytes to file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="data">File bytes data.</param>
        void SaveBytes(string path, byte[] data);

        /// <summary>
        /// Save text to file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="text">File text.</param>
        void SaveText(string path, string text);

        void CreateDirectory(string path);

        void DeleteDirectory(string path);

        bool DirectoryExists(string path);

        /// <summary>
        /// Separate from DirectoryExists, so check the one that matches what the path names.
        /// </summary>
        bool FileExists(string path);

        void DeleteFile(string path);
    }
}
