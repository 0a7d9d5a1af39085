/// <summary>
/// Serializable enumeration of orientation modes: free, camera space, camera facing.
/// </summary>
[System.Serializable]
public enum OrientType {
	Free,
	CameraSpace,
	CameraFace,
}
