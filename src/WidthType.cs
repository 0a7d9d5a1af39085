/// <summary>
/// Serializable enumeration of five width types, including constant and beam.
/// </summary>
[System.Serializable]
public enum WidthType {
	Constant,
	Synapse,
	Muscle,
	Lance,
	Beam,
}
