/// <summary>
/// Serializable two-value enumeration giving a fade's direction, in or out.
/// </summary>
[System.Serializable]
public enum Fade {
	In,
	Out,
}
