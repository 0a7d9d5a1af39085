/*
 * Drives one enemy unit on a Unity GameObject alongside its UnitInit and kb components. Start
 * builds its steering node, anchor, optional launcher and beacon, then starts one long-running
 * loop: HuntCollectables for harvesters, HuntPlayer for all others. These loops check the player
 * distance on a timer and move uS.state between Idle, Home, Away, Evade, Move, Attack and Wait.
 * Each time the state changes, NodeReset picks a new position for uS.myNode, and uS.myMarker is
 * pointed at the node, the target or null. Update runs the per-frame unit and launcher updates,
 * culls the renderer by a dot-product test and drops aggro once the target is tagged Corpse.
 */
using UnityEngine;
using System;
using System.Collections;
using Random = UnityEngine.Random;

[Serializable]
public class BrainDrone : MonoBehaviour {
	private Transform	myTransform;
	private float		dot;
	private UnitInit	uS;
	private kb			cS;
	private WpnLauncher lS;

	/// <summary>
	/// Seconds between HuntPlayer checks; NodeReset's Evade case shortens huntPeriod to a fifth of
	/// this, 0.2 s with the default of 1.
	/// </summary>
	private float huntPeriod_default = 1;
	private float huntPeriod;

	public	BoltStyle	trailStyle = BoltStyle.None;
	public	float 		trailScale = 1;
	/// <summary>
	/// Update compares this with the cosine between this unit's position direction and that of
	/// Common.sound.myTransform; 0.1 hides units more than about 84 degrees apart around the world
	/// origin.
	/// </summary>
	public	float 		dotFactor = 0.1f;
	public	bool 		ranged;
	public	bool 		ghost;
	public	bool 		craft;
	public	Behavior 	behavior;
	public	bool 		evasiveAttack;
	public	BeaconType 	beaconType;
	public	Vector3 	beaconParams;
	/// <summary>
	/// Nonzero makes SetOffence call cS.OnKamikaze near the player; a negative value also calls
	/// OnFreeze on the target, passing its absolute value.
	/// </summary>
	public	int			kamikazeDamage;
	/// <summary>
	/// OnDeath grants the extra bonus when Random.value is at most this, so 1 always grants it.
	/// </summary>
	public	float		bonusChance;
	/// <summary>
	/// Radius around vHomePos used by HomeCheck; set only through SetAsGuard.
	/// </summary>
	private	float		guardDistance;

	/// <summary>
	/// Fixed once in Awake, before craft units add their random height.
	/// </summary>
	private Vector3 vHomePos;

	private bool haveCargo;
	/// <summary>
	/// Set when the cargo object is spawned and cleared only after its fade-out and Destroy finish,
	/// so overlapping CargoCheck runs cannot spawn a second one.
	/// </summary>
	private bool busyCargo;
	private GameObject cargoObject;

	/// <summary>
	/// Set to 1 in both Start branches; scales closingDistance in NodeCheck's arrival test.
	/// </summary>
	private float closingCoeff;

	private Vector3 	vTemp;
	private	Quaternion	qTemp;

	/// <summary>
	/// Cached by OffensiveCheck and HuntCollectables; SetOffence and Beacon read the latest cached
	/// value.
	/// </summary>
	private float 		to_player;
	/// <summary>
	/// Refreshed only while a marker exists, so it can keep an older distance otherwise.
	/// </summary>
	private float 		to_marker;

	/// <summary>
	/// Locked makes OffensiveCheck treat the player as always in range.
	/// </summary>
	public virtual void	SetPlayerLock(){				behavior = Behavior.Locked; }
	public virtual void	SetAsGuard(float _dist){		behavior = Behavior.Guard; guardDistance = _dist; }

	public virtual void OnPush (Vector3 _direction) {
		// Turrets and units tagged Corpse ignore pushes.
		if (behavior != Behavior.Turret && !CompareTag("Corpse")) {
			_direction = myTransform.InverseTransformDirection (_direction);
			_direction.y = 0;
			_direction = myTransform.TransformDirection (_direction);
			// Drops the push's component along the drone's local up axis so pushes only shift it
			// sideways. The sum is then capped at half length, e.g. a sum of (2,0,0) becomes
			// (0.5,0,0).
			uS.vDirection_evade = Vector3.ClampMagnitude (uS.vDirection_evade + _direction, 0.5f);
		}
	}

	public virtual void OnTriggerEnter (Collider result) {
		if (ghost)
			return;
		// The evade vector points away from the touching Player or Enemy and is left unnormalised,
		// unlike in OnTriggerStay. Only units with an anchor react, and Start creates one for
		// non-turrets only.
		if (result.CompareTag ("Player") || result.CompareTag ("Enemy"))
			if (uS.myAnchor)
				uS.vDirection_evade = myTransform.position - result.transform.position;
	}

	public virtual void OnTriggerStay (Collider result) {
		if (ghost)
			return;
		// While touching objects on layers 13, 14 or 9, the evade vector is replaced each physics
		// step with a unit vector pointing away from them.
		if (result.gameObject.layer == 13 || result.gameObject.layer == 14 || result.gameObject.layer == 9)
			if (uS.myAnchor)
				uS.vDirection_evade = (myTransform.position - result.transform.position).normalized;
	}

	public virtual void OnLevelUp () {
		// Adds to the existing level, so each call raises it again; e.g. level 1 with levelCurrent
		// 3 becomes 4. Regen then grows linearly with that level.
		cS.level += Common.@object.levelCurrent;
		cS.health_max = Mathf.Round (cS.health_start * Global.use.LevelUp (cS.level));
		cS.hp_regen_rate = cS.hp_regen_start * cS.level;

		uS.mySpeed_max = uS.mySpeed_start;
		uS.myAgility = uS.myAgility_start;
		uS.trackingSpeed = uS.tracking_start;

		cS.cargo_max = cS.cargo_start;
	}

	/// <summary>
	/// Scans every object tagged Collectable, keeps those on layer 15 and picks the smallest
	/// squared distance, which orders them the same as true distance. Returns null when none
	/// qualify.
	/// </summary>
	public virtual Transform		TargetClosestCollectable(){
		var	_collectables = GameObject.FindGameObjectsWithTag ("Collectable");
		GameObject _closest = null;
		float _mag = Mathf.Infinity;
		foreach (GameObject _g in _collectables)
			if (_g.layer == 15) {
				var	_difference = _g.transform.position - myTransform.position;
				var	_curDistance = _difference.sqrMagnitude;
				if (_curDistance < _mag) {
					_closest = _g;
					_mag = _curDistance;
				}
			}
		return !_closest ? null : _closest.transform;
	}

	/// <summary>
	/// Callers set uS.state first and usually point uS.myMarker at the node afterwards. Attack and
	/// Wait leave the node where it is.
	/// </summary>
	public virtual void 			NodeReset(){
		if (behavior == Behavior.Turret)
			return;

		if (uS.state == State.Idle) {
			huntPeriod = huntPeriod_default;
			uS.closingDistance = closingCoeff;
			// Idle wanders: a random vector of length 20 is passed to PointOnGround together with
			// the world position and the goal height.
			uS.myNode.position = Global.use.PointOnGround (Random.onUnitSphere * 20, Common.@object._world.position, uS.myHeight_goal);

		} else if (uS.state == State.Home) {
			huntPeriod = huntPeriod_default;
			uS.closingDistance = closingCoeff;
			uS.myNode.position = vHomePos;

		} else if (uS.state == State.Away) {
			// Flees 12 units further along the line from the player through the drone; e.g. player
			// at the origin and drone at (3,0,4) gives (10.2,0,13.6).
			vTemp = (myTransform.position - Global.use._player.position).normalized * 12 + myTransform.position;
			uS.myNode.position = Global.use.PointOnGround (vTemp, Vector3.zero, uS.myHeight_goal);

		} else if (uS.state == State.Evade) {
			huntPeriod = 0.2f * huntPeriod_default;
			vTemp = (Global.use._player.position - myTransform.position) * 0.5f;
			// Heads toward the halfway point to the player, using the drone's position as the up
			// hint, then yaws that heading 45 degrees left or right at random.
			qTemp = Quaternion.LookRotation (vTemp, myTransform.position);

			var angle = qTemp.eulerAngles.y + (Random.value >= 0.5f ? -45 : 45);
			var euler = qTemp.eulerAngles;
			euler.y = angle;
			qTemp.eulerAngles = euler;
			vTemp = qTemp * Vector3.forward * vTemp.magnitude;
			// The offset point is normalised and scaled to 20, so the node lands 20 units from the
			// origin in that direction rather than near the drone.
			vTemp = (vTemp + myTransform.position).normalized * 20;
			uS.myNode.position = Global.use.PointOnGround (vTemp, Common.@object._world.position, uS.myHeight_goal);

		} else if (uS.state == State.Move) {
			qTemp = Quaternion.identity;
			var angle = qTemp.eulerAngles.y + Random.value * 360;
			var euler = qTemp.eulerAngles;
			euler.y = angle;
			qTemp.eulerAngles = euler;
			// A random yaw around the player, at the mean of the min and max sensor distances in
			// player space; e.g. min 2 and max 6 give radius 4. 1.5 times that world point is then
			// passed on.
			vTemp = Global.use._player.TransformPoint (qTemp * Vector3.forward * 0.5f * (uS.sensorDistance_min + uS.sensorDistance_max));
			uS.myNode.position = Global.use.PointOnGround (vTemp + vTemp * 0.5f, Common.@object._world.position, uS.myHeight_goal);
		}
	}

	public virtual void			CargoCollected(){
		// Plays a sound only within 3.6 units of the player. CargoCheck then brings the visual
		// cargo in line with cS.cargo_cur.
		if (Vector3.Distance (myTransform.position, Global.use._player.position) < 3.6f)
			Common.sound.OnSound (40, 1 + 0.1f * Random.value, myTransform.position);
		StartCoroutine (CargoCheck());
	}

	public virtual IEnumerator		CargoCheck(){
		// Spawns the cargo model only when none is shown and no earlier removal is still running,
		// fading it in over 0.33 s. Craft units attach it to jRoot facing forward; others place it
		// above jBody, scaled by unitScale.
		if (!haveCargo && cS.cargo_cur != 0 && !busyCargo) {
			haveCargo = true;
			busyCargo = true;

			if (craft) {
				cargoObject = (GameObject)Instantiate(Global.use.crystalCargoPrefab, myTransform.position + myTransform.forward * 0.2f, myTransform.rotation);
				cargoObject.transform.parent = myTransform.Find("anim_node/jRoot");
				cargoObject.transform.rotation = Quaternion.FromToRotation(Vector3.up, myTransform.forward);

			} else {
				cargoObject = (GameObject)Instantiate(Global.use.crystalCargoPrefab, myTransform.position + 0.5f * cS.unitScale * myTransform.up, myTransform.rotation);
				cargoObject.transform.parent = myTransform.Find("anim_node/jRoot/jBody");
			}
			Common.tool.StartCoroutine (Common.tool.MeshColorFade (cargoObject.transform, new Color(0.129f, 0.514f, 1f), 0, 1, 0.33f));

		} else if (haveCargo && cS.cargo_cur == 0) {
			haveCargo = false;

			// Waits for the fade-out to finish before destroying, and waits one more frame before
			// allowing a new spawn.
			yield return Common.tool.StartCoroutine (Common.tool.MeshColorFade (cargoObject.transform, new Color(0.129f, 0.514f, 1f), 1, 0, 0.33f));
			Destroy (cargoObject);
			yield return null;

			busyCargo = false;
		}
	}

	public virtual IEnumerator HuntCollectables(){
		// One tick per second until the unit is tagged Corpse.
		while (!CompareTag("Corpse")) {
			yield return new WaitForSeconds (1);
			to_player = Vector3.Distance (myTransform.position, Global.use._player.position);
			if (uS.myMarker) {
				to_marker = Vector3.Distance (myTransform.position, uS.myMarker.position);
				// Craft harvesters drop to height 0.7 within sensor range of their marker, except
				// while heading home.
				if (craft)
					if (uS.state != State.Home && to_marker < uS.sensorDistance_max)
						uS.myHeight_goal = 0.7f;
					else
						uS.myHeight_goal = uS.myHeight_default;
			}
			// The player within 4 units interrupts everything with a flee node. Cargo handling
			// waits for the next tick.
			if (to_player < 4 && uS.state != State.Away) {
				uS.state = State.Away;
				NodeReset ();
				uS.myMarker = uS.myNode;

			} else {
				if (uS.state == State.Away)
					if (uS.myMarker) {
						// Away ends within 3 units of the marker, or at once if no marker exists.
						if (to_marker < 3)
							uS.state = State.Idle;
					} else
						uS.state = State.Idle;
				// CARGO
				if (cS.cargo_cur != 0) {
					// GO HOME TO UNLOAD
					if (uS.state == State.Idle) {
						// Cleared so the next empty trip picks the nearest collectable afresh.
						uS.myTarget = null;
						uS.state = State.Home;
						NodeReset ();
						uS.myMarker = uS.myNode;

					// UNLOADING
					} else if (uS.state == State.Home && to_marker < 3 + uS.myHeight_cur*0.5f){
						// Unloading is just zeroing cargo. The 3-unit radius grows by half the
						// current height, e.g. 4 units at height 2.
						cS.cargo_cur = 0;
						uS.state = State.Idle;
					}
				// NO CARGO
				} else {
					// NO TARGET
					if (!uS.myTarget)
						uS.myTarget = TargetClosestCollectable();
					// May be null when no collectable is found.
					uS.myMarker = uS.myTarget;
				}
				// Runs on every tick that is not a flee, so the visual cargo catches up within a
				// second.
				StartCoroutine (CargoCheck());
			}
		}
	}

	public virtual IEnumerator		IdleWait(float _time){
		// Craft units go straight home. Other units wait about 80% of the time and otherwise
		// change nothing.
		if (craft) {
			uS.state = State.Home;
			NodeReset ();
			uS.myMarker = uS.myNode;
			yield break;
		}
		if (Random.value > 0.2f) {
			uS.state = State.Wait;
			uS.myMarker = null;
			uS.myState_new = 0;
			// The wait counts down scaled game time, so a time scale of 0 freezes it. Anything
			// that sets a marker ends it early.
			while (_time > 0 && !uS.myMarker){
				_time -= Common.tool.gameTimeScale * Time.deltaTime;
				yield return null;
			}
			uS.myState_new = 1;
			if (!uS.myMarker){
				uS.state = State.Home;
				NodeReset ();
				uS.myMarker = uS.myNode;
			}
		}
	}

	public virtual void 	AggroReset(){
		// Returns the unit to Idle on its node with the normal closing distance.
		cS.aggro = false;
		uS.myTarget = null;
		uS.state = State.Idle;
		uS.myMarker = uS.myNode;
		uS.closingDistance = closingCoeff;
		cS.animS.StartCoroutine(cS.animS.AnimLostPlayer());
	}

	public virtual void 	AggroSet(){	
		cS.aggro = true;
		uS.myTarget = Global.use._player;
		// Passive units target the player but keep their current state and marker.
		if (behavior != Behavior.Passive) {
			uS.state = State.Attack;
			uS.myMarker = uS.myTarget;
		}
		uS.vRadarTarget = uS.myTarget.position;
		// Height of the player's collider centre in the player's own space; OnAim adds it to aim
		// at the body rather than the pivot.
		uS.target_offsetY = uS.myTarget.InverseTransformPoint(uS.myTarget.collider.bounds.center).y;
		uS.closingDistance = uS.sensorDistance_min;
		cS.animS.StartCoroutine(cS.animS.AnimSeePlayer());
	}

	public virtual	void	SetOffence(){
		// If HomeCheck sends a guard home, it does nothing else this tick.
		if (behavior == Behavior.Guard) {
			HomeCheck ();
			if (uS.state == State.Home)
				return;
		}

		if (!cS.aggro)
			AggroSet ();

		// EVASIVE ATTACKFROM SURROUNDING
		if (evasiveAttack)
		if (craft) {
			// Evasive craft orbit the player on Move nodes inside max sensor range and chase it
			// directly beyond.
			if (to_player < uS.sensorDistance_max)
				if (uS.state == State.Move)
					NodeCheck();
				else {
					uS.state = State.Move;
					NodeReset();
					uS.myMarker = uS.myNode;
				}
			else
				uS.myMarker = uS.myTarget;
		} else {
			// Ground units evade between a third of min+max and max, e.g. 2.97 to 7 for min 2 and
			// max 7. Closer or farther, they attack directly.
			if (to_player < uS.sensorDistance_max && to_player > (uS.sensorDistance_min + uS.sensorDistance_max) * 0.33f)
					if (uS.state == State.Evade)
						NodeCheck();
					else {
						uS.state = State.Evade;
						NodeReset();
						uS.myMarker = uS.myNode;
					}
				else
				{
					uS.myMarker = uS.myTarget;
					uS.state = State.Attack;
				}
		}

		if (kamikazeDamage != 0)
		if (to_player <= uS.sensorDistance_min * 1.2f) {
			if (kamikazeDamage < 0 && uS.myTarget)
				uS.myTarget.GetComponent<UnitInit>().StartCoroutine(uS.myTarget.GetComponent<UnitInit>().OnFreeze(Mathf.Abs(kamikazeDamage)));
			cS.OnKamikaze (Mathf.Abs(kamikazeDamage));
		}
	}

	public virtual void	HomeCheck(){
		// While Home, the unit turns Idle once within guardDistance of vHomePos. Otherwise the
		// leash is guardDistance when calm and guardDistance plus sensorDistance_max when aggroed,
		// e.g. 5 + 8 = 13. An aggroed unit past it drops aggro and heads home; a calm one starts a
		// wait of 1 to 4 seconds.
		if (uS.state == State.Home) {
			if (Vector3.Distance (myTransform.position, vHomePos) < guardDistance)
				uS.state = State.Idle;
		} else if (Vector3.Distance(myTransform.position, vHomePos) > (cS.aggro ? uS.sensorDistance_max : 0) + guardDistance)
			if (cS.aggro) {
				AggroReset();
				uS.state = State.Home;
				NodeReset();
			} else
				StartCoroutine (IdleWait(1 + Random.value * 3));
	}

	public virtual void	NodeCheck(){
		if (behavior == Behavior.Turret || uS.state == State.Wait)
			return;

		uS.myMarker = uS.myNode;
		// On arrival, Evade and Move keep their state, so NodeReset picks a fresh evasive or orbit
		// point. Any other state falls back to Idle and a wander node.
		if (Vector3.Distance (uS.myMarker.position, myTransform.position) < uS.closingDistance * closingCoeff) {
			if (uS.state != State.Evade && uS.state != State.Move)
				uS.state = State.Idle;
			NodeReset();
		} else if (behavior == Behavior.Guard)
			HomeCheck();
	}

	public virtual	void	OffensiveCheck(){
		to_player = Vector3.Distance(myTransform.position, Global.use._player.position);

		// Range uses a band: it turns on below sensorDistance_max and off only above
		// sensorDistance_max + 1. With max 8, 7.5 enters, 8.5 keeps the previous value and 9.2
		// leaves.
		if (behavior == Behavior.Locked)
			uS.inRange = true;
		else if (to_player > uS.sensorDistance_max + 1)
			uS.inRange = false;
		else if (to_player < uS.sensorDistance_max)
			uS.inRange = true;

		// Non-ranged craft drop to height 0.7 near the player.
		if (craft && !ranged)
			if (to_player < uS.sensorDistance_max)
				uS.myHeight_goal = 0.7f;
			else
				uS.myHeight_goal = uS.myHeight_default;

		if (uS.inRange)
			SetOffence ();
		else {
			if (cS.aggro)
				AggroReset ();
			NodeCheck ();
		}
	}

	public virtual		IEnumerator HuntPlayer(){
		while (!CompareTag("Corpse")) {
			// The period is re-read on each loop, so the Evade case speeds checks up. Non-turrets
			// heading home ignore the player until they arrive.
			yield return new WaitForSeconds (huntPeriod);
				if (behavior != Behavior.Turret && uS.state == State.Home)
					NodeCheck ();
				else
					OffensiveCheck ();
		}
	}
	
	public virtual void	EventCheck(GameEventType _type){
		if (cS.events.Length == 0)
			return;

		// Every matching event runs, in array order.
		foreach (cEvent _ev in cS.events)
			if (_ev.type == _type)
				Global.use.OnEvent (cS, _ev.action);
	}

	public virtual IEnumerator OnDeath(bool _killedByPlayer){
		// Tagging first stops the hunt loops at their next tick and lets other units drop this one
		// as a target; the yields spread the work over frames.
		tag = "Corpse";

		// UPDATE PLAYER SENSOR ON BODY REMOVE
		if (Global.use._player)
			Global.use._player.GetComponent<BrainPlayer>().OnSensorUpdate();
		
		
		yield return null;

		if (cS.owner)
			cS.owner.GetComponent<SpawnerInit>().OnChildDown();
		else
			uS.StartCoroutine(uS.KillMe(1));
			
		// EXPLOSI0N
		if (cS.kamikazed == 0)
			Common.tesla.InitBolt(BoltStyle.Spark, myTransform.position, myTransform.position + myTransform.position.normalized*7);
		yield return null;
			
		if (_killedByPlayer && cS.bonusQuota != 0) {
			if (cS.cargo_cur != 0)
				Global.use.StartCoroutine (Global.use.Bonus (4, myTransform.position + myTransform.up*0.25f));
			
			if (Global.use._player)
			if ((3 + cS.level) > Global.use.plr_bS.cS.level) {
				Global.use.GainKill(1);
				
				yield return null;
				Global.use.GainXP (myTransform, cS.level * Mathf.Abs(cS.bonusQuota));
				yield return null;
				
				if (Random.value <= bonusChance)
					Global.use.StartCoroutine (Global.use.Bonus (Global.use.GetBonusType(), myTransform.position + myTransform.up*0.25f));

			} else
				Global.use.GainKill (0.25f);

			yield return null;
			// Level 0 counts as 1 for the bounty, while the XP above uses the raw level.
			Global.use.GainBounty (((cS.level == 0 ? 1 : cS.level) * Mathf.Abs(cS.bonusQuota)));
		}
		EventCheck(GameEventType.OnDeath);
	}
	
	public virtual IEnumerator		OnAim(){
		// Each physics step, a missing target means aiming 5 units ahead at half tracking speed.
		while (myTransform){
			if (uS.myTarget){
				uS.vTargetPos = uS.myTarget.position + uS.myTarget.up * uS.target_offsetY;
				uS.tracking_cur = uS.trackingSpeed;
			} else {
				uS.vTargetPos = myTransform.forward * 5 + myTransform.position;
				uS.tracking_cur = uS.trackingSpeed * 0.5f;
			}
			if (uS.freezed)
				uS.tracking_cur *= 1f - (0.25f * uS.freeze_rank);
			yield return new WaitForFixedUpdate();
		}
	}

	public virtual void 	Awake(){
		myTransform = transform;
		uS = (UnitInit)GetComponent(typeof(UnitInit));
		cS = (kb)GetComponent(typeof(kb));
		
		if (behavior == Behavior.Turret)
			uS.bMobile = false;
		else
			uS.bMobile = true;

		// Taken before craft add their random height.
		vHomePos = myTransform.position + myTransform.up * uS.myHeight_default;
		
		// Harvesters always get a cargo capacity of at least 1.
		if (behavior == Behavior.Harvester && cS.cargo_start == 0)
			cS.cargo_start = 1;

		if (craft)
			uS.myHeight_default += Random.value;
		uS.myHeight_goal = uS.myHeight_default;

		uS.state = State.Idle;
	}

	public virtual IEnumerator Beacon(Transform _t){
		// Keeps the sprite facing the camera. Flash beacons blink black for 0.16 s in a 0.38 s
		// cycle, and this blink pauses while game time is stopped.
		while (myTransform) {
			_t.rotation = Common.@object._camera.rotation;
			if (beaconType == BeaconType.Flash && Common.tool.gameTimeScale != 0) {
				if (to_player < uS.sensorDistance_max && uS.myTarget)
					Common.sound.OnSound (39, 0.5f + 0.5f * Random.value, myTransform.position);
				Common.tool.MeshColor (_t, Color.black);
				yield return new WaitForSeconds (0.16f);
				Common.tool.MeshColor (_t, Color.white);
				_t.rotation = Common.@object._camera.rotation;
			}
			yield return new WaitForSeconds (0.22f);
		}
	}

	public virtual	IEnumerator	CraftUp(){
		while (myTransform) {
			// Moves toward the goal height each frame and stops adjusting once within 0.02.
			if (Mathf.Abs (uS.myHeight_cur - uS.myHeight_goal) > 0.02f)
				uS.myHeight_cur = Mathf.Lerp (uS.myHeight_cur, uS.myHeight_goal, 1 * Common.tool.gameTimeScale * Time.deltaTime);
			yield return null;
		}
	}

	public virtual		void		Start(){
		// Order matters: closingCoeff is set before it is copied into closingDistance, and the
		// node exists before NodeReset and the hunt loops use it.
		huntPeriod = huntPeriod_default;

		cS.CommonInit();
		cS.animS.OnStart();
		OnLevelUp();
		
		uS.StartCoroutine(uS.StartInit());
		StartCoroutine (OnAim());

		
		if (uS.launcherPrefab) {
			uS.launcher = (GameObject)Instantiate(uS.launcherPrefab, cS.locatorGun.position, Quaternion.identity);
			uS.launcher.transform.parent = cS.locatorGun;
			Global.use.ResetLocalTransform(uS.launcher.transform);
			lS = (WpnLauncher)uS.launcher.GetComponent(typeof(WpnLauncher));
			lS.myUnit = myTransform;
			lS.uS = uS;
		}

		if (beaconType != BeaconType.None) {
			GameObject _g = (GameObject)Instantiate (Global.use.spriteZ, Vector3.zero, Quaternion.identity);
			// beaconParams x and y go in as eighths, with y negated; z scales the sprite.
			Common.tool.MeshCustom(_g.transform, new Vector2(beaconParams.x * 0.125f, -beaconParams.y * 0.125f));
			_g.transform.parent = myTransform;
			_g.transform.localPosition = new Vector3 (0, craft ? 0 : cS.unitCenter, 0);
			_g.transform.localScale = _g.transform.localScale * beaconParams.z;
			StartCoroutine (Beacon (_g.transform));
		}

		// CRAFT SETUP
		if (craft) {
			// Craft start low at 0.2 and rise through CraftUp, with unitSize doubled.
			uS.myHeight_cur = 0.2f;
			closingCoeff = 1;
			cS.unitSize *= 2;
			StartCoroutine(CraftUp());

		// GRAV SETUP
		} else {
			closingCoeff = 1;
			uS.myHeight_cur = uS.myHeight_default;
		}
		uS.closingDistance = closingCoeff;

		if (behavior != Behavior.Turret) {
			uS.myNode = (Transform)Instantiate (Global.use.nodePrefab.transform, myTransform.position, myTransform.rotation);
			uS.myNode.parent = Global.use._markers.transform;
			NodeReset ();
			
			uS.myAnchor = (Transform)Instantiate (Global.use.myAnchorPrefab, myTransform.position, myTransform.rotation);
			uS.myAnchor.parent = Global.use._anchors.transform;
			if (!Global.use.debugDraw)
				uS.myAnchor.renderer.enabled = false;
			uS.vDirection_evade = Vector3.zero;
			uS.stayOnSurface = !craft;
		}

		if (behavior == Behavior.Harvester)
			StartCoroutine (HuntCollectables());
		else
			StartCoroutine (HuntPlayer());
		
		if (trailStyle != BoltStyle.None)
			Common.tesla.InitTrail(trailStyle, myTransform, trailScale);
	}

	public virtual void Update () {
		if (behavior != Behavior.Turret)
			uS.AnchorUpdate();
		uS.UnitUpdate();
		
		// The launcher updates only with a target, attack permission and range all present.
		if (lS)
		if (uS.myTarget)
		if (uS.bCanAttack)
		if (uS.inRange)
			lS.LauncherUpdate();

		#region CULLING
		// Visibility flips only when the value crosses dotFactor; exactly equal leaves it
		// unchanged.
		dot = Vector3.Dot (myTransform.position.normalized, Common.sound.myTransform.position.normalized);
		if (uS.visible) {
			if (dot < dotFactor) {
				uS.visible = false;
				uS.smr.enabled = false;
			}
		} else {
			if (dot > dotFactor) {
				uS.visible = true;
				uS.smr.enabled = true;
			}
		}
		#endregion
		// Drops aggro as soon as the target is tagged Corpse.
		if (uS.myTarget)
		if (uS.myTarget.CompareTag("Corpse"))
			AggroReset();
	}
}
