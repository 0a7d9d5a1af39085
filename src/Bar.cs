/// <summary>
/// Serializable enumeration of five bar kinds: health, XP, cargo, rage and target.
/// </summary>
[System.Serializable]
public enum Bar {
	Health,
	Xp,
	Cargo,
	Rage,
	Target,
}
