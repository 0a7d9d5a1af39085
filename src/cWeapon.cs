/// <summary>
/// Describes a weapon: launcher, transport and detonator names, plus a price and display text.
/// </summary>
[System.Serializable]
public class cWeapon
{
	public string launcher;
	public string transport;
	public string detonator;

	public int price;
	
	public string name;
	public string description;
	
	/// <summary>
	/// The price comes first among the arguments but is assigned last.
	/// </summary>
	public cWeapon( int p, string l, string t, string dt, string n, string d )
	{
		launcher = l;
		transport = t;
		detonator = dt;

		name = n;
		description = d;
		
		price = p;
	}
}
