/// <summary>
/// Serializable enumeration of rating screens: none or KoreanGRB.
/// </summary>
[System.Serializable]
public enum RateScreen {
    None,
    KoreanGRB,
}
