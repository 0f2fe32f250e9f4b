namespace Survivor
{
    /// <summary>
    /// A ScriptableDatabase whose entries are looked up by an enum's member names: each asset is
    /// named after a member (the editor generates the enum from the asset names).
    /// </summary>
    public class ScriptableDatabaseCreateEnum<T> : ScriptableDatabase<T> where T : UnityEngine.Object
    {
    }
}
