/// <summary>
/// Serializable enumeration of actions a game event can trigger, none included.
/// </summary>
[System.Serializable]
public enum GameEventAction {
    None,
    OpenPortal,
    StopSpawner,
    SpawnerZerg,
    ParasiteKickback,
}
