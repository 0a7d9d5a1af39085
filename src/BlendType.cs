/// <summary>
/// Serializable enumeration of five blend modes, from replace through alpha.
/// </summary>
[System.Serializable]
public enum BlendType {
	Replace,
	Additive,
	Modulate,
	Nothing,
	Alpha,
}
