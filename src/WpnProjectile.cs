/*
 * Resolves a shot instantly rather than as a travelling projectile. OnCreate is called by the
 * launcher right after spawning. It plays muzzle and hit flashes, spawns a WpnDetonator that
 * applies the damage, draws a beam unless melee, and destroys the projectile in the same call.
 * Target, damage multiplier, level and gun locator all come from the owner's UnitInit.
 */
using UnityEngine;

[System.Serializable]
public class WpnProjectile : MonoBehaviour 
{
	
	public GameObject fxPrefab;
	public Vector2 vFxOffset;
	private GameObject fxHit;	
	public float fxHitScale;
	public float fxOffsetZ;
	
	public float freezeMod;
	
	public BoltStyle beamStyle = BoltStyle.RedLaser;
	public float beamScale = 1;
	
	public bool melee;
	
	
	
	private UnitInit uS;
	private Transform myTransform;
	
	private bool playerWeapon;
	
	public void Awake() 
	{
		myTransform = transform;
	}

	
	public virtual void OnCreate(Transform owner)
	{
		
		uS = (UnitInit)owner.gameObject.GetComponent(typeof(UnitInit));
		
		// Player ownership is decided only by the owner's root object name.
		if (owner.root.name == "unit_player") playerWeapon = true;
		
		
		
		
		GameObject muzzleFx;		
		if (fxPrefab) 
		{
			muzzleFx = (GameObject)Instantiate(fxPrefab, myTransform.position - myTransform.forward*fxOffsetZ, Common.@object._camera.rotation);
			Common.tool.MeshCustom(muzzleFx.transform, Color.white, new Vector2(vFxOffset.x/8, -vFxOffset.y/8));
			Common.tool.StartCoroutine_Auto(Common.tool.MeshFlashAndKill(muzzleFx.transform, Color.white, 0, 0.4f, 0));
			// Parenting to the gun locator keeps the muzzle flash on the gun during its 0.4 s
			// fade.
			muzzleFx.transform.parent = uS.cS.locatorGun;			
			
			fxHit = (GameObject)Instantiate(fxPrefab, uS.vTargetPos, Common.@object._camera.rotation);
			Common.tool.MeshCustom(fxHit.transform, Color.white, new Vector2(vFxOffset.x/8, -vFxOffset.y/8));
			Common.tool.StartCoroutine_Auto(Common.tool.MeshFlashAndKill(fxHit.transform, Color.white, 0, 0.2f, 0));
			fxHit.layer = 10;
			// Under rage the hit flash is drawn 1.5× larger.
			if ((playerWeapon == true) && (Global.use.rage_cur != 0)) fxHitScale *= 1.5f;
			fxHit.transform.localScale = Vector3.one * fxHitScale;
			
		}		
		// The detonator sits at the projectile's spawn point, not at the target. playerWeapon and
		// myTarget are set before SetDamage because it reads both.
		GameObject detonator = (GameObject)Instantiate(uS.detonatorPrefab, myTransform.position, Quaternion.identity);
		WpnDetonator detonator_wS = (WpnDetonator)detonator.GetComponent(typeof(WpnDetonator));
		detonator_wS.playerWeapon = playerWeapon;
		detonator_wS.myTarget = uS.myTarget;
		detonator_wS.SetDamage(uS.cS.level, uS.damageMultiplier, freezeMod);
		
		
		if (!melee) Common.tesla.InitBolt(beamStyle, myTransform.position - myTransform.forward*fxOffsetZ, uS.vTargetPos, beamScale);
						
		Destroy(gameObject);
	}
	
	
	
}
