namespace Survivor
{
    /// <summary>
    /// Why the game asks the enemies to update their prepared actions.
    /// </summary>
    public enum AIUpdatePrepareActionStatus
    {
        General,
        OnTileUnitEnter,    // 預覽移動（游標進入地格），只是預覽
        FinishAction,       // 玩家完成一個行動
    }
}
