/// <summary>
/// Serializable enumeration of beacon kinds: none, flashing or constant.
/// </summary>
[System.Serializable]
public enum BeaconType {
    None,
    Flash,
    Constant,
}
