/// <summary>
/// Serializable enumeration of five weapon kinds, from magma to cluster.
/// </summary>
[System.Serializable]
public enum WeaponType {
    Magma,
    Plasma,
    Beam,
    Sonic,
    Cluster,
}
