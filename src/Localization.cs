/// <summary>
/// Serializable enumeration of language settings, including a multilanguage option.
/// </summary>
[System.Serializable]
public enum Localization {
    English,
    Korean,
    Japan,
    Multilanguage,
}
