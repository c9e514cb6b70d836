/// <summary>
/// Revive reaches a checkpoint and offers the rewind; Revived has used it in this run.
/// </summary>
public enum ReviveState
{
    NoRevive,
    Revive,
    Revived
}
