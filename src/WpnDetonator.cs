/*
 * Resolves one weapon hit. SetDamage rolls the damage and may freeze the target, then triggers an
 * area explosion or damages the target directly, and removes the detonator 0.2 s later. Callers
 * must set myTarget and playerWeapon before calling SetDamage, because both steer the outcome.
 */
using UnityEngine;

[System.Serializable]
public class WpnDetonator : MonoBehaviour 
{	
	[System.NonSerialized]
	public Transform myTarget;
	[System.NonSerialized]
	public kb tcS;
	
	public bool aoe;
	public float aoeScale = 1;
	public float aoeMissScale = 1;
		
	public int damage_start = 5;
	public int damageDelta = 3;
	
	[System.NonSerialized]
	public int damage;
	
	[System.NonSerialized]
	public bool playerWeapon;
	
	public virtual void SetDamage(int _level, float _multiplier) { SetDamage(_level, _multiplier, 0); }
	public virtual void SetDamage(int _level, float _multiplier, float _freezeMod)
	{
		
		if (myTarget) tcS = (kb)myTarget.GetComponent(typeof(kb));
		
		// The freeze amount is truncated to an int, so a freezeMod of 1.8 sends 1.
		if ((_freezeMod != 0) && (myTarget)) myTarget.SendMessage("OnFreeze", (int)_freezeMod, SendMessageOptions.DontRequireReceiver);
		
		// Random.Range with ints excludes its upper bound, so the +1 makes the roll inclusive.
		// With the defaults the base is 5 to 8 before scaling. Player weapons scale by rank
		// instead of the level passed in.
		damage = (int)(_multiplier * (damage_start + Random.Range(0, damageDelta+1)) * Global.use.LevelUp( (playerWeapon == false) ? _level : Global.use.rank ));
		
		if ((playerWeapon == true) && (Global.use.rage_cur != 0)) damage = (int)(damage*Global.use.rage_modifier);
		
		
		
		
		
		// The first else pairs with the playerWeapon test and the second with aoe. Direct damage
		// goes only to targets on layer 9 or 13 that are not tagged Corpse.
		if (aoe) 
		if (playerWeapon == true) 
		{  
			Global.use.Explosion(transform.position, ((myTarget) ? aoeScale : aoeMissScale), false, damage , _level);				
			if ((myTarget) && (myTarget.tag != "Corpse") && ((myTarget.gameObject.layer == 9) || (myTarget.gameObject.layer == 13))) tcS.OnPlayerDamage(damage);
		}
		else Global.use.Explosion(transform.position, ((myTarget) ? aoeScale : aoeMissScale), false, damage , _level);
			
		else
		if ((myTarget) && (myTarget.tag != "Corpse") && ((myTarget.gameObject.layer == 9) || (myTarget.gameObject.layer == 13)))
		if (playerWeapon == true) tcS.OnPlayerDamage(damage);
		else tcS.OnDamage(damage);
		
		
		
		Destroy(gameObject, 0.2f);
		
		
	}
}
