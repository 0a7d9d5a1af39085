/// <summary>
/// Holds an achievement's title, description and the icon offset that Messager uses to shift its
/// icon.
/// </summary>
[System.Serializable]
public class cAchievement
{
	public UnityEngine.Vector2 offset;

	public string name;
	public string description;

	public cAchievement( UnityEngine.Vector2 o, string n, string d)
	{
		offset = o;

		name = n;
		description = d;
	}
}
