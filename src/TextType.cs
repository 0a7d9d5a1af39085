/// <summary>
/// Serializable enumeration classifying text entries, with an undefined fallback value.
/// </summary>
[System.Serializable]
public enum TextType {
    Text,
    Perk,
    Tutorial,
    Weapon,
    Undefined,
}
