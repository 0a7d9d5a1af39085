/*
 * Aims and fires one weapon of a unit. LauncherUpdate is called from outside each frame. It either
 * counts down the cooldown after a shot, or checks whether the predicted target lies inside the
 * aim cone. If so, it fires at once (melee in range, or missile bay) or first confirms line of
 * sight through Tracer. Fire spawns uS.transportPrefab once per charge and hands each instance to
 * a WpnProjectile or a WpnTransport, as chosen in Start. uS and myUnit must be assigned before
 * Start runs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WpnLauncher : MonoBehaviour 
{	
	public Mesh launcherMesh;

	
	
	[System.NonSerialized]
	public Transform myUnit;
	
	
	private Transform myTransform;	
	[System.NonSerialized]
	public UnitInit uS; 
	
	private WpnProjectile prj_wS;
	private WpnTransport trs_wS;
	private bool bProjectile;

	public bool missileBay;
	public float angleOfBay = 0;
	
	
	public bool melee;
	public float fireAccuracy = 5; 
	public float fireSpread;
	public int chargesPerShot = 1;
	public float chargeSpread;	
	public float fireRate = 0.15f;
	public float fireRate_bias;
	private float fireRate_cur;
	public float fireDelay;
	public float fireOffsetZ = 0.65f;
	
	public float fireDistanceMax = 10;
	public bool offTracking;
	
	public int soundIndex; 
	public float soundPitch;
	public float soundPitchBias;
	
	private bool bFired;
	
	private RaycastHit hit;
	
	private Vector3 vTraceFrom;
	private Vector3 vShotDir;
	
	public void Awake() 
	{
		myTransform = transform;
	}
	
	public IEnumerator OffTracking(float _time)
	{
		// Holds uS.offTracking for the given time. Fire passes the base fireRate here, not the
		// biased cooldown.
		uS.offTracking = true;
		yield return new WaitForSeconds(_time);
		uS.offTracking = false; 
	}
		
	public IEnumerator Fire()
	{
		
		if ((uS.myTarget) && (uS.transportPrefab))
		{
			GameObject tempBullet = null;
			
			uS.cS.animS.OnAttack();
			
			// Cooldown is added to any leftover value. For example, fireRate 0.15, bias 0.1 and a
			// roll of 0.5 add 0.2 × rofMultiplier.
			if (fireRate_bias != 0) fireRate_cur += (fireRate + fireRate_bias*Random.value) * uS.rofMultiplier;
			else fireRate_cur += fireRate * uS.rofMultiplier;
			
			// A freeze rank of 2 stretches the cooldown by 1.5×.
			if (uS.freezed == true) fireRate_cur *= (1+0.25f * uS.freeze_rank);
			// This is set before the fireDelay wait, so LauncherUpdate does not fire again while
			// this shot is pending. The cooldown already counts down during the delay.
			bFired = true;
			
			int chargeCount = 0;
			if (fireDelay != 0) yield return new WaitForSeconds(fireDelay);
			if (melee) Common.sound.OnTakeDamage(soundPitch, myTransform.position, false);
			if (offTracking) StartCoroutine( OffTracking(fireRate) );
			
			while (chargeCount < chargesPerShot)
			{
			
				Vector3 vDirection = myTransform.forward;
				Quaternion qShotDir = myTransform.rotation;
						
				if (chargeSpread != 0)
				if (chargesPerShot > 1)
				{
					// Fans the charges evenly from plus to minus half the spread, so chargeSpread
					// 30 with 3 charges gives 15, 0 and -15. Forward is bent toward ±right by
					// |angle|/90, then a random ±fireSpread jitter is added. Single-charge shots
					// get neither.
					float angle = (chargeSpread*0.5f - chargeCount* chargeSpread/(chargesPerShot-1));
					Vector3 v = Vector3.Lerp(myTransform.forward, Mathf.Sign(angle)*myTransform.right, Mathf.Abs(angle)/90);
					qShotDir = Quaternion.LookRotation(v, myTransform.up); 
					qShotDir.eulerAngles += new Vector3(Random.value*2*fireSpread - fireSpread, Random.value*2*fireSpread - fireSpread, 0);
				}
				
				
				// Every charge spawns at the same point fireOffsetZ ahead of the launcher,
				// whatever its direction.
				tempBullet = (GameObject)Instantiate(uS.transportPrefab, myTransform.position + myTransform.forward*fireOffsetZ, qShotDir);
		
				if (bProjectile) 
				{
					prj_wS = (WpnProjectile)tempBullet.GetComponent(typeof(WpnProjectile));
					prj_wS.OnCreate(myUnit);				
				}
				else 
				{
					trs_wS = (WpnTransport)tempBullet.GetComponent(typeof(WpnTransport));
					trs_wS.OnCreate(myUnit);	
					// Only the first transport charge keeps its shot effect.
					if (chargeCount > 0) trs_wS.NoShotFx();
				}
				
				chargeCount++;
			
			}
			
			if (soundIndex != 0) Common.sound.OnSound(soundIndex, soundPitch+soundPitchBias*Random.value, myTransform.position);
		}		
	}
	
	public virtual void Tracer()
	{
		// The mask covers every layer except 2, the layer Start puts this launcher on.
		int layerMask = 4; layerMask = ~layerMask;
		
		vTraceFrom = myTransform.position;
		
		if (Physics.Raycast(vTraceFrom, uS.vTargetPos - vTraceFrom, out hit, fireDistanceMax, layerMask))
		{	
			// With the default offset of 0.65, a first hit nearer than 1.3 units cancels the shot.
			if (hit.distance < fireOffsetZ*2) 
			{
				return;
			}
			
			// Fires only when the first collider hit is on layer 9 or 13.
			if (hit.collider.gameObject.layer == 9 || hit.collider.gameObject.layer == 13)
			if ((hit.distance <= fireDistanceMax) && (hit.distance > 0.4f)) 
			StartCoroutine( Fire() );

			
		}
		
	}
	
	
	
	
	public void Start() 
	{
		uS.offTracking = false;
		
		if ((WpnProjectile)uS.transportPrefab.GetComponent(typeof(WpnProjectile))) bProjectile = true;
		
		
		gameObject.layer = 2; 
		
		if (missileBay)
		myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.FromToRotation(Vector3.forward, myTransform.up), angleOfBay*0.01f);
	}
	
	
	
	public void LauncherUpdate()
	{
		
		if (bFired) //ROF CALCULATION
		if (fireRate_cur > 0) fireRate_cur -= Common.tool.gameTimeScale*Time.deltaTime; 
		else 
		{
			bFired = false;
			fireRate_cur = 0;
		}
		
		else //FIRE CALCULATION
		{
			vShotDir = (uS.vTargetPos + uS.vPrediction - myTransform.position);
					
			// This is the angle in degrees between the barrel and the predicted target direction.
			// The clamp keeps rounding from pushing the dot product outside Acos's range.
			if (Mathf.Acos(Mathf.Clamp(Vector3.Dot(myTransform.forward, vShotDir.normalized), -1f, 1f)) * Mathf.Rad2Deg < fireAccuracy)
			if (melee)
			{
				if (vShotDir.magnitude < uS.sensorDistance_min*1.4f) 
				StartCoroutine(Fire());
			}
			else if (missileBay)
			StartCoroutine( Fire() );
		
			else Tracer();
			
		}

	}
	
	
	
}
