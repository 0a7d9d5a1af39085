/// <summary>
/// Serializable enumeration of game event triggers; only none and on-death exist.
/// </summary>
[System.Serializable]
public enum GameEventType {
    None,
    OnDeath,
}
