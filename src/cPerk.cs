/// <summary>
/// Describes a perk: name, description, icon index and grade, an int and a float modifier, and an
/// active flag.
/// </summary>
[System.Serializable]
public class cPerk
{
	public int active;
	public int from;
	public float modifier;
	
	public int iconIndex;
	public int grade;
	
	public string name;
	public string description;
	
	public cPerk( int f, float mod, int icon_i, int icon_g, string n, string d )
	{
		// Every perk starts with active set to 0.
		active = 0;
		
		from = f;
		modifier = mod;
		
		iconIndex = icon_i;
		grade = icon_g;
		
		name = n;
		description = d;
	}
}
