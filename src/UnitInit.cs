/*
 * Unity component holding a unit's movement, aiming, freeze and death state, built around the kb
 * component that Awake fetches into cS; Awake must run before anything else here uses cS.
 * StartInit refills health, starts regeneration and shows the renderer that Awake hid. Each frame,
 * UnitUpdate keeps the animation speed and state in step and aims turret and radar. AnchorUpdate
 * steers a separate anchor transform toward myMarker and then places the unit just below it.
 * OnFreeze and KillMe are coroutines: one lowers mySpeed_max for a set time and restores it, the
 * other destroys the unit.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class UnitInit : MonoBehaviour{


	[System.NonSerialized] public Transform myTransform;
	[System.NonSerialized] public bool visible = true;
	
	//Automat
	[System.NonSerialized] public State state;
	//Common References
	[System.NonSerialized] public kb cS;
	[System.NonSerialized] public bool bMobile = true;
	
	//Weapons
    [System.NonSerialized] public bool bCanAttack;
    public float timeToFire = 0;    // waiting time
	
	//Turrets && Tracking
	[System.NonSerialized] public bool offTracking;
	[System.NonSerialized] public bool inRange;
	public Transform myTarget;
	public Transform myNode;
	public Transform myMarker;
	[System.NonSerialized] public Transform myAnchor;
	[System.NonSerialized] public Vector3 vTargetPos;
	[System.NonSerialized] public Vector3 vRadarTarget;
	[System.NonSerialized] public float target_offsetY;
	[System.NonSerialized] public Transform myGun;
	[System.NonSerialized] public Transform myRadar;
	[System.NonSerialized] public Vector3 vPrediction = Vector3.zero; //beams
	
	//Physics
    public float mySpeed_start = 1.5f;
	[System.NonSerialized] public float mySpeed_min;
	[System.NonSerialized] public float mySpeed_max;
	[System.NonSerialized] public float mySpeed_goal;
	[System.NonSerialized] public float mySpeed_cur;

    public float myAgility_start = 90;
	[System.NonSerialized] public float myAgility;

	public float myHeight_default = 0.2f;
	[System.NonSerialized] public float myHeight_goal;
	[System.NonSerialized] public float myHeight_cur;
    
    public float tracking_start = 100;
	[System.NonSerialized] public float trackingSpeed;
	[System.NonSerialized] public float tracking_cur;
	public float trackingLimit = 50;
	
    //Bonuses
    [System.NonSerialized] public float damageMultiplier = 1;
    public float rofMultiplier = 1;
	public GameObject launcherPrefab;
	public GameObject transportPrefab;
	public GameObject detonatorPrefab;
	[System.NonSerialized] public GameObject launcher;
	
	//Sensor
	public float sensorDistance_max = 7;
	public float sensorDistance_min = 0.2f;
	[System.NonSerialized] public float closingDistance;

	/// <summary>
	/// Rate at which UnitUpdate slerps the unit's rotation toward myAnchor, scaled by game time.
	/// </summary>
	private float myLerpSpeed = 5;
	
	//Graphics
	public Renderer smr;
	
	//Animation States
	[System.NonSerialized] public int myState;
	[System.NonSerialized] public int myState_new;
	
	[System.NonSerialized] public bool freezed = false;
	/// <summary>
	/// Holds mySpeed_max from before the freeze, so OnFreeze can restore it afterward.
	/// </summary>
	private float mySpeed_unfrezed;
	private float freeze_period = 1f;
	private float freeze_timer;
	[System.NonSerialized] public float freeze_rank;

	
	//Anchor stuff
	[System.NonSerialized] public bool stayOnSurface;
	[System.NonSerialized] public Vector3 vDirection_goal;
	[System.NonSerialized] public Vector3 vDirection_evade;
    private Vector3 vProjection_goal;
	private float angle;
	/// <summary>
	/// Speed change per second in AnchorUpdate; evade drift decays at twice this rate.
	/// </summary>
	private float acceleration = 3;
	private float tracking;
    
    /// <summary>
    /// Zeroing the timer makes a running OnFreeze leave its wait loop on its next frame, and the
    /// value restored afterward becomes the current mySpeed_max.
    /// </summary>
    public virtual void CorrectFreezeSpeed() {
        freeze_timer = 0;
        mySpeed_unfrezed = mySpeed_max;
    }

	public virtual IEnumerator OnFreeze(int _rank) {
        // Units that cannot move, or that are tagged Corpse, are not frozen.
        if(mySpeed_max == 0 || CompareTag("Corpse")) yield break;
        // A repeat freeze only resets the timer and rank; the speed is not cut again, so freezes
        // do not stack.
        if(freezed) {
            freeze_timer = freeze_period;
            freeze_rank = _rank;
            yield break;
        }
        freeze_rank = _rank;
		freezed = true;
        freeze_timer = freeze_period;
        mySpeed_unfrezed = mySpeed_max;
        // Each rank removes 25% of top speed: rank 1 leaves 0.75 times the speed, rank 2 leaves
        // 0.5.
        mySpeed_max *= 1 - 0.25f*freeze_rank;
		cS.animS.CorrectSpeed();
        // The effect is spawned at the unit's centre height, parented to the unit so it follows
        // it, and scaled to twice the unit size.
        GameObject fx = Instantiate(Global.use.explosionFxPrefab, myTransform.position + myTransform.up*cS.unitCenter, Quaternion.LookRotation(Common.@object._camera.position)) as GameObject;
		fx.transform.parent = myTransform;
		Vector2	vFxOffset = new Vector2(2,2);
		fx.transform.localScale = Vector3.one*cS.unitSize*2f;
        Common.tool.MeshCustom(fx.transform,Color.white,new Vector2(vFxOffset.x/8,-vFxOffset.y/8));
        Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(fx.transform,new Color(0.2f,0.2f,0.2f),0,1,1));
        // Counts down in game-scaled time, so a time scale of 0 keeps the unit frozen; the effect
        // is turned toward the camera every frame.
        while(freeze_timer > 0) {
            freeze_timer -= Common.tool.gameTimeScale * Time.deltaTime;
            fx.transform.rotation = Quaternion.LookRotation(Common.@object._camera.position);
            yield return null;
        }
        yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(fx.transform,new Color(0.2f,0.2f,0.2f),1,0.5f,0.5f));
        mySpeed_max = mySpeed_unfrezed;
        freezed = false;
        // The transform check guards against the unit being destroyed while the coroutine waited.
        if(myTransform)cS.animS.CorrectSpeed();
        yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(fx.transform,new Color(0.2f,0.2f,0.2f),0.5f,0,0.5f));
        Destroy(fx);
	}
	
	public virtual void OnRadarTarget(Vector3 v) {
		vRadarTarget = v;
	}
	
	public virtual void OnRadarReset() {
		// Resets the radar aim to the position of the object named "portal_out", which is looked
		// up by name on each call.
		vRadarTarget = GameObject.Find("portal_out").transform.position;
	}

	/// <summary>
	/// Plays the explosion, drops target and marker, and removes physics at once; after 0.3 s it
	/// schedules the destruction of the anchor and node 0.2 s after the unit itself, then
	/// deactivates the unit immediately.
	/// </summary>
	public virtual IEnumerator KillMe (float time) {
        Global.use.Explosion(myTransform,cS.explosionScale,!stayOnSurface,cS.kamikazed, cS.level);
        if(myTarget)myTarget = null;
        if(myMarker)myMarker = null;
        Destroy(collider);
        Destroy(rigidbody);
        yield return new WaitForSeconds(0.3f);
        if(myAnchor) Destroy(myAnchor.gameObject,time+0.2f);
        if(myNode) {
	        // The node is left at the spot where the unit died until it is destroyed.
	        myNode.position = myTransform.position;
            Destroy(myNode.gameObject,time+0.2f);
        }
        Destroy(gameObject,time);
		gameObject.SetActiveRecursively(false);
	}
	
	public virtual void Awake () {
		myTransform = transform;
        // A kb component is required, since the next line reads cS without a null check.
        cS = GetComponent(typeof(kb)) as kb;
		if(cS.locatorGun) myGun = cS.locatorGun;
        smr = GetComponentInChildren(typeof(Renderer)) as Renderer;
        // The renderer stays hidden until StartInit reveals it.
        if(smr) smr.enabled = false;
	}
    
    public virtual void Start() {
        // Enemy units take their damage multiplier from the perk settings instead of the default
        // of 1.
        if(CompareTag("Enemy")) damageMultiplier = Common.perks.mobDamageModifier;
    }
	
	public virtual IEnumerator StartInit() {
		cS.health_cur = cS.health_max;
		if(cS.hp_regen_start != 0) cS.StartCoroutine_Auto(cS.HealthRegen());
        // Units with bMobile false start PointBelow on the Global instance.
        if(!bMobile) Global.use.StartCoroutine_Auto(Global.use.PointBelow(myTransform));
        if(smr) {
            yield return new WaitForSeconds(0.5f);
            // The renderer is shown only if visible is still true after the 0.5 s delay.
            if(visible) smr.enabled = true;
        }
		// Keeps the unit's collider from colliding with the world collider.
		if(myTransform.collider) Physics.IgnoreCollision(myTransform.collider,Common.@object._world.collider);
	}
	
	public virtual void UnitUpdate() {
		// The animation time scale is synced only when the game scale changes, so CorrectSpeed is
		// not called every frame.
		if(cS.animS.timeScale != Common.tool.gameTimeScale) {
			cS.animS.timeScale = Common.tool.gameTimeScale;
			cS.animS.CorrectSpeed();
		}
		// Animation state changes are pushed only on change; AnchorUpdate writes myState_new.
		if(myState != myState_new) {
			myState = myState_new;
			cS.animS.StateChanged(myState);
		}
		// With offTracking set, animation syncing still happens but rotation and aiming are
		// skipped.
		if(offTracking) return;
		if(myAnchor)
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation,myAnchor.rotation,myLerpSpeed*Common.tool.gameTimeScale*Time.deltaTime);
		// The turret aims at the target plus its prediction offset, while the radar turns five
		// times faster.
		if(cS.locatorTurret) Global.use.TrackTurret(cS.locatorTurret,cS.locatorGun,vTargetPos+vPrediction,tracking_cur,trackingLimit);
		if(cS.locatorRadar) Global.use.TrackTurret(cS.locatorRadar,vRadarTarget,tracking_cur*5);
	}

	public virtual void AnchorUpdate() {
		// Without a marker the anchor does not move.
		if(!myMarker) return;

		Global.use.OrientOnSurface(stayOnSurface,myAnchor,myHeight_cur,myAnchor.forward);
		
		//Getaway
		if(vDirection_evade.magnitude > 0.03f) vDirection_evade = Vector3.Slerp(vDirection_evade,Vector3.zero,2*acceleration*Common.tool.gameTimeScale*Time.deltaTime);
		else vDirection_evade = Vector3.zero;

        // Slerps the marker and anchor positions halfway (as vectors from the origin) and
        // subtracts the anchor position to get the steering vector.
        vDirection_goal = Vector3.Slerp(myMarker.position,myAnchor.position,0.5f) - myAnchor.position;
        // The goal is taken into anchor space with height removed, so the angle measures only
        // horizontal turning.
        vProjection_goal = myAnchor.InverseTransformPoint(myAnchor.position + vDirection_goal);
        vProjection_goal.y = 0;
        angle = Vector3.Angle(vProjection_goal,Vector3.forward);
		// The goal speed drops to the minimum when the goal lies 89° or more off forward, or
		// within half of closingDistance; for example, with closingDistance 2, a goal 0.8 away
		// gives mySpeed_min.
		mySpeed_goal = (angle >= 89 || vDirection_goal.magnitude <= closingDistance*0.5f)?mySpeed_min:mySpeed_max;
		// Speed moves toward the goal by acceleration × time step, clamped to [min, max]; for
		// example, 3 × 0.02 s gives 0.06 per frame.
		if(mySpeed_cur < mySpeed_goal) mySpeed_cur = Mathf.Min(mySpeed_cur+acceleration*Common.tool.gameTimeScale*Time.deltaTime,mySpeed_max);
		else if(mySpeed_cur > mySpeed_goal) mySpeed_cur = Mathf.Max(mySpeed_cur-acceleration*Common.tool.gameTimeScale*Time.deltaTime,mySpeed_min);
		
		// The turn per frame is capped at myAgility × time step and signed by the goal's side;
		// with agility 90 and a 0.02 s step, a 10° error turns 1.8° and a 1° error turns exactly
		// 1°.
		if(angle > 0.1f && vProjection_goal.magnitude > 0.1f) {
			tracking = myAgility*Common.tool.gameTimeScale*Time.deltaTime;
	        myAnchor.Rotate(0,Mathf.Sign(vProjection_goal.x)*((angle <= tracking)?angle:tracking),0,Space.Self);
	    }
		if(mySpeed_cur != 0) {
			myAnchor.position += (myAnchor.forward + vDirection_evade)*Common.tool.gameTimeScale*Time.deltaTime*mySpeed_cur;
			// Animation state 1 means moving; when stopped, it is 2 while panicking and 0
			// otherwise.
			myState_new = 1;
		}
        else {
			myState_new = (state == State.Panic)?2:0;
		}
        // The unit sits 0.2 below the anchor along the anchor's own down axis.
        myTransform.position = myAnchor.position + myAnchor.TransformDirection(0,-0.2f,0);
	}
	
} //MonoBehaviour
