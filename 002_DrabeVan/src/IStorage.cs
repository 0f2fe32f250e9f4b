/*
 * Abstracts key-value string storage, with a caller-supplied default on reads and an explicit
 * Save.
 */
namespace DrabeVan
{
    /// <summary>
    /// 提供儲存的抽象化介面
    /// </summary>
    public interface IStorage
    {
        void SetString(string key, string value);
        string GetString(string key, string defaultValue);
        void DeleteKey(string key);
        void Save();
    }
}
