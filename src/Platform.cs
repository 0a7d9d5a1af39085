/// <summary>
/// Serializable enumeration of target platforms, one each for iOS and Android.
/// </summary>
[System.Serializable]
public enum Platform {
    iOS,
    Android,
}
