/*
 * Runs an enemy unit's AI on top of its UnitInit and kb components. Awake caches those components
 * and a home point; Start then builds the launcher, beacon, node and anchor objects and starts
 * either the collectable-hunting loop (harvesters) or the player-hunting loop as coroutines. Each
 * loop tick writes the shared UnitInit state, target and marker; NodeReset moves the node for the
 * current state, and NodeCheck and HomeCheck decide when to move it again. Update steps the unit
 * and launcher each frame and hides the mesh when the unit is on the far side from the listener.
 * Setting the tag to "Corpse" in OnDeath ends both loops.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BrainEnemy : UnityEngine.MonoBehaviour
{
	private UnityEngine.Transform myTransform;
	/// <summary>
	/// Cosine between this unit's and the sound listener's directions from the world origin,
	/// recomputed every Update and compared with dotFactor.
	/// </summary>
	private float dot = 0;
	private UnitInit uS;
	private kb cS;
	private WpnLauncher lS;
	private float huntPeriod_default = 1.0f;
	/// <summary>
	/// Wait between HuntPlayer ticks; NodeReset restores the default for Idle and Home and cuts it
	/// to 0.2 for Evade.
	/// </summary>
	private float huntPeriod;
	/// <summary>
	/// Spawn position raised by the default height along local up, fixed in Awake; used as the Home
	/// node and as the centre of the guard radius.
	/// </summary>
	private UnityEngine.Vector3 vHomePos;
	public BoltStyle trailStyle = BoltStyle.None;
	public float trailScale = 1.0f;
	public float dotFactor = 0.1f;
	public bool ranged = false;
	public bool ghost = false;
	public bool craft = false;
	public Behavior behavior;
	public bool evasiveAttack = false;
	
	public BeaconType beaconType;
	public UnityEngine.Vector3 beaconParams = UnityEngine.Vector3.zero;
	
	/// <summary>
	/// Zero disables; a negative value also freezes the target, with the absolute value passed as
	/// the freeze rank.
	/// </summary>
	public int kamikazeDamage = 0;
	public float bonusChance = 0;
	
	private float guardDistance;
	/// <summary>
	/// haveCargo tracks whether a cargo mesh is shown; busyCargo stays true until that mesh has
	/// faded out and been destroyed, so no second mesh spawns during the fade.
	/// </summary>
	private bool haveCargo = false;
	private bool busyCargo = false;
	private UnityEngine.GameObject cargoObject;
	/// <summary>
	/// Multiplies closingDistance in NodeCheck; Start sets it to 1 for both craft and ground units.
	/// </summary>
	private float closingCoeff;
	private UnityEngine.Vector3 vTemp = new UnityEngine.Vector3();
	private UnityEngine.Quaternion qTemp = new UnityEngine.Quaternion();
	/// <summary>
	/// Updated by HuntCollectables and OffensiveCheck; SetOffence and Beacon read the last stored
	/// value.
	/// </summary>
	private float to_player = 0;
	private float to_marker = 0;
	public virtual void SetPlayerLock()
	{
		behavior = Behavior.Locked;
	}
	/// <summary>
	/// Guards are pulled back by HomeCheck when they stray past this radius.
	/// </summary>
	public virtual void SetAsGuard(float _dist)
	{
		behavior = Behavior.Guard;
		guardDistance = _dist;
	}
	public virtual void OnPush(UnityEngine.Vector3 _direction)
	{
		if (behavior != Behavior.Turret && !gameObject.CompareTag("Corpse"))
		{
			// The round trip through local space removes the component along the unit's own up
			// axis, so a push never lifts or sinks it.
			_direction = myTransform.InverseTransformDirection(_direction);
			_direction.y = 0;
			_direction = myTransform.TransformDirection(_direction);
			// Adds the push to the evade vector but caps its length at half a unit. For example, a
			// sum of (2,0,0) becomes (0.5,0,0), so repeated pushes cannot build up unbounded
			// sideways speed.
			uS.vDirection_evade = UnityEngine.Vector3.ClampMagnitude(uS.vDirection_evade + _direction, 0.5f);
		}
	}
	/// <summary>
	/// The vector is not normalised, so a contact whose centre is farther away gives a longer evade
	/// vector; units without an anchor (turrets) ignore contacts.
	/// </summary>
	public virtual void OnTriggerEnter(UnityEngine.Collider result)
	{
		if (ghost) return;
		if (result.CompareTag("Player") || result.CompareTag("Enemy"))
			if (uS.myAnchor)
				uS.vDirection_evade = myTransform.position - result.transform.position;
	}
	/// <summary>
	/// For contacts on these layers the unit-length away direction is rewritten on every physics
	/// step of the overlap.
	/// </summary>
	public virtual void OnTriggerStay(UnityEngine.Collider result)
	{
		if (ghost) return;
		if (result.gameObject.layer == 13 || result.gameObject.layer == 14 || result.gameObject.layer == 9)
			if (uS.myAnchor)
				uS.vDirection_evade = (myTransform.position - result.transform.position).normalized;
	}
	public virtual void OnLevelUp()
	{
		// Adds the current global level to the unit's own level, so each call raises it again;
		// regen is linear, e.g. hp_regen_start 0.5 at level 3 gives 1.5.
		cS.level = cS.level + Common.@object.levelCurrent;
		cS.health_max = UnityEngine.Mathf.Round(cS.health_start * Global.use.LevelUp(cS.level));
		cS.hp_regen_rate = cS.hp_regen_start * cS.level;
		uS.mySpeed_max = uS.mySpeed_start;
		uS.myAgility = uS.myAgility_start;
		uS.trackingSpeed = uS.tracking_start;
		cS.cargo_max = cS.cargo_start;
	}
	/// <summary>
	/// Compares squared distances to avoid square roots; a strict less-than keeps the earlier
	/// object on a tie. Objects not on layer 15 are skipped, and null is returned when none
	/// qualify.
	/// </summary>
	public virtual UnityEngine.Transform TargetClosestCollectable()
	{
		UnityEngine.GameObject[] _collectables = UnityEngine.GameObject.FindGameObjectsWithTag("Collectable");
		UnityEngine.GameObject closest = null;
		float distance = UnityEngine.Mathf.Infinity;
		UnityEngine.Vector3 diff;
		float curDistance;
		for (int i = 0;
		i < _collectables.Length; ++i)
			if (_collectables[i].layer == 15)
			{
				diff = _collectables[i].transform.position - myTransform.position;
				curDistance = diff.sqrMagnitude;
				if (!(curDistance >= distance))
				{
					closest = _collectables[i];
					distance = curDistance;
				}
			}
		return (bool) closest == false ? null : closest.transform;
	}
	/// <summary>
	/// Turrets have no node, so they return at once; each state places uS.myNode differently and
	/// most restore huntPeriod and closingDistance.
	/// </summary>
	public virtual void NodeReset()
	{
		if (behavior == Behavior.Turret) return;
		if (uS.state == State.Idle)
		{
			huntPeriod = huntPeriod_default;
			uS.closingDistance = closingCoeff;
			uS.myNode.position = Global.use.PointOnGround(UnityEngine.Random.onUnitSphere * 20,Common.@object._world.position, uS.myHeight_goal);
		}
		else if (uS.state == State.Home)
		{
			huntPeriod = huntPeriod_default;
			uS.closingDistance = closingCoeff;
			uS.myNode.position = vHomePos;
		}
		else if (uS.state == State.Away)
		{
			// Aims 12 units beyond this unit along the line from the player, so the node leads
			// away from the player.
			vTemp = (myTransform.position - Global.use._player.position).normalized * 12 + myTransform.position;
			uS.myNode.position = Global.use.PointOnGround(vTemp, UnityEngine.Vector3.zero, uS.myHeight_goal);
		}
		else if (uS.state == State.Evade)
		{
			// Evade re-plans five times as often; with the default of 1 the period becomes 0.2.
			huntPeriod = 0.2f * huntPeriod_default;
			vTemp = (Global.use._player.position - myTransform.position) * 0.5f;
			qTemp = UnityEngine.Quaternion.LookRotation(vTemp, myTransform.position);
			// Turns the half-way vector toward the player by 45 degrees left or right at random,
			// giving a flanking rather than direct approach.
			float angle = qTemp.eulerAngles.y + ((UnityEngine.Random.value >= 0.5f) ? - 45 : 45);
			UnityEngine.Vector3 euler = qTemp.eulerAngles;
			euler.y = angle;
			qTemp.eulerAngles = euler;
			vTemp = qTemp * UnityEngine.Vector3.forward * vTemp.magnitude;
			vTemp = (vTemp + myTransform.position).normalized * 20;
			uS.myNode.position = Global.use.PointOnGround(vTemp, Common.@object._world.position, uS.myHeight_goal);
		}
		else if (uS.state == State.Move)
		{
			qTemp = UnityEngine.Quaternion.identity;
			float angle = qTemp.eulerAngles.y + UnityEngine.Random.value * 360;
			UnityEngine.Vector3 euler = qTemp.eulerAngles;
			euler.y = angle;
			qTemp.eulerAngles = euler;
			vTemp = Global.use._player.TransformPoint(qTemp * UnityEngine.Vector3.forward * 0.5f * (uS.sensorDistance_min + uS.sensorDistance_max));
			uS.myNode.position = Global.use.PointOnGround(vTemp + vTemp * 0.5f,Common.@object._world.position, uS.myHeight_goal);
		}
	}
	public virtual void CargoCollected()
	{
		// Plays the pickup sound only when the player is within 3.6 units.
		if (UnityEngine.Vector3.Distance(myTransform.position, Global.use._player.position) < 3.6f) Common.sound.OnSound(40, 1 + 0.1f * UnityEngine.Random.value, myTransform.position);
		StartCoroutine_Auto(CargoCheck());
	}
	public virtual System.Collections.IEnumerator CargoCheck()
	{
		// Spawns the mesh only when cargo is held, none is shown and no earlier fade-out is still
		// running.
		if (!haveCargo && !(cS.cargo_cur == 0) && !busyCargo)
		{
			haveCargo = true;
			busyCargo = true;
			if (craft)
			{
				cargoObject = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(Global.use.crystalCargoPrefab, myTransform.position + myTransform.forward * 0.2f, myTransform.rotation);
				cargoObject.transform.parent = myTransform.Find("anim_node/jRoot");
				// Craft hold the cargo at the root with its up axis turned to the unit's forward;
				// other units carry it half a unit-scale above the body.
				cargoObject.transform.rotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.up, myTransform.forward);
			}
			else
			{
				cargoObject = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(Global.use.crystalCargoPrefab, myTransform.position + 0.5f * cS.unitScale * myTransform.up, myTransform.rotation);
				cargoObject.transform.parent = myTransform.Find("anim_node/jRoot/jBody");
			}
			Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(cargoObject.transform, new UnityEngine.Color(0.129f, 0.514f, 1.0f), 0, 1.0f, 0.33f));
		}
		else if (haveCargo && cS.cargo_cur == 0)
		{
			haveCargo = false;
			// Waits for the fade to finish before destroying the mesh, then one more frame before
			// busyCargo is released.
			yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(cargoObject.transform, new UnityEngine.Color(0.129f, 0.514f, 1.0f), 1.0f, 0, 0.33f));
			UnityEngine.Object.Destroy(cargoObject);
			yield return null;
			busyCargo = false;
		}
		yield break;
	}
	/// <summary>
	/// Ticks once per second until the unit becomes a corpse.
	/// </summary>
	public virtual System.Collections.IEnumerator HuntCollectables()
	{
		while (!gameObject.CompareTag("Corpse"))
		{
			yield return new UnityEngine.WaitForSeconds(1.0f);
			to_player = UnityEngine.Vector3.Distance(myTransform.position, Global.use._player.position);
			if ((bool) uS.myMarker)
			{
				to_marker = UnityEngine.Vector3.Distance(myTransform.position, uS.myMarker.position);
				// Only a craft changes height here; it drops to 0.7 while within sensor range of
				// its marker and not heading home, otherwise it returns to default.
				if (craft)
					if (!(uS.state == State.Home) && !(to_marker >= uS.sensorDistance_max))
						uS.myHeight_goal = 0.7f;
					else
						uS.myHeight_goal = uS.myHeight_default;
			}
			// A player closer than 4 units makes the harvester flee; Away ends once it is within 3
			// of its marker or has lost the marker.
			if (!(to_player >= 4.0f) && !(uS.state == State.Away))
			{
				uS.state = State.Away;
				NodeReset();
				uS.myMarker = uS.myNode;
			}
			else
			{
				if (uS.state == State.Away)
					if ((bool) uS.myMarker)
					{
						if (!(to_marker >= 3.0f))
							uS.state = State.Idle;
					}
					else
						uS.state = State.Idle;
				// While carrying, Idle switches to Home; at home, cargo is cleared once within 3
				// plus half the current height, e.g. 3.5 at height 1.
				if (!(cS.cargo_cur == 0))
				{
					if (uS.state == State.Idle)
					{
						uS.myTarget = null;
						uS.state = State.Home;
						NodeReset();
						uS.myMarker = uS.myNode;
					}
					else if (uS.state == State.Home && !(to_marker >= 3.0f + uS.myHeight_cur * 0.5f))
					{
						cS.cargo_cur = 0;
						uS.state = State.Idle;
					}
				}
				else
				{
					// Empty units keep their target or pick the nearest collectable; the marker
					// follows it even when it is null.
					if (!(bool) uS.myTarget)
						uS.myTarget = TargetClosestCollectable();
					uS.myMarker = uS.myTarget;
				}
				StartCoroutine_Auto(CargoCheck());
			}
		}
		yield break;
	}
	public virtual System.Collections.IEnumerator IdleWait(float _time)
	{
		// Craft never wait: they go straight home.
		if (craft)
		{
			uS.state = State.Home;
			NodeReset();
			uS.myMarker = uS.myNode;
			yield break;
		}
		
		// With probability 0.8 the unit waits; otherwise it returns with its state unchanged.
		if (!(UnityEngine.Random.value <= 0.2f))
		{
			uS.state = State.Wait;
			uS.myMarker = null;
			uS.myState_new = 0;
			// The countdown uses scaled time, so a time scale of 0 pauses it, and it ends early if
			// anything assigns a marker.
			while (!(_time <= 0) && !(bool) uS.myMarker)
			{
				_time -= Common.tool.gameTimeScale * UnityEngine.Time.deltaTime;
				yield return null;
			}
			uS.myState_new = 1;
			if (!(bool) uS.myMarker)
			{
				uS.state = State.Home;
				NodeReset();
				uS.myMarker = uS.myNode;
			}
		}
		yield break;
	}
	public virtual void AggroReset()
	{
		cS.aggro = false;
		uS.myTarget = null;
		uS.state = State.Idle;
		uS.myMarker = uS.myNode;
		uS.closingDistance = closingCoeff;
		cS.animS.StartCoroutine_Auto(cS.animS.AnimLostPlayer());
	}
	public virtual void AggroSet()
	{
		cS.aggro = true;
		uS.myTarget = Global.use._player;
		// Passive units still take the player as target but keep their current state and marker.
		if (!(behavior == Behavior.Passive))
		{
			uS.state = State.Attack;
			uS.myMarker = uS.myTarget;
		}
		uS.vRadarTarget = uS.myTarget.position;
		// Height of the target collider's centre in the target's local space; OnAim adds it along
		// the target's up axis.
		uS.target_offsetY = uS.myTarget.InverseTransformPoint(uS.myTarget.collider.bounds.center).y;
		uS.closingDistance = uS.sensorDistance_min;
		cS.animS.StartCoroutine_Auto(cS.animS.AnimSeePlayer());
	}
	public virtual void SetOffence()
	{
		// A guard that HomeCheck sends home does nothing offensive.
		if (behavior == Behavior.Guard)
		{
			HomeCheck();
			if (uS.state == State.Home) return;
		}
		if (!cS.aggro) AggroSet();
		// Only evasive units change state here. Craft circle the player via Move nodes while
		// inside sensor range; other units evade while between 0.33 of (min + max) and max, e.g.
		// 2.64 to 6 for 2 and 6, and attack directly otherwise.
		if (evasiveAttack)
			if (craft)
				if (!(to_player >= uS.sensorDistance_max))
					if ((uS.state == State.Move))
						NodeCheck();
					else
					{
						uS.state = State.Move;
						NodeReset();
						uS.myMarker = uS.myNode;
					}
				else
					uS.myMarker = uS.myTarget;
			else
				if (!(to_player >= uS.sensorDistance_max) && !(to_player <= (uS.sensorDistance_min + uS.sensorDistance_max) * 0.33f))
				if ((uS.state == State.Evade))
					NodeCheck();
				else
				{
					uS.state = State.Evade;
					NodeReset();
					uS.myMarker = uS.myNode;
				}
			else
			{
				uS.myMarker = uS.myTarget;
				uS.state = State.Attack;
			}
		// Triggers within 1.2 times the minimum sensor distance, e.g. 2.4 for a minimum of 2.
		if (!(kamikazeDamage == 0) && !(to_player > uS.sensorDistance_min * 1.2f))
		{
			if (kamikazeDamage < 0 && (bool) uS.myTarget)
				uS.myTarget.GetComponent<UnitInit>().StartCoroutine_Auto(uS.myTarget.GetComponent<UnitInit>().OnFreeze(UnityEngine.Mathf.Abs(kamikazeDamage)));
			cS.OnKamikaze(UnityEngine.Mathf.Abs(kamikazeDamage));
		}
	}
	public virtual void HomeCheck()
	{
		if (uS.state == State.Home)
		{
			// A unit heading home becomes Idle once inside guardDistance of the home point.
			if (!(UnityEngine.Vector3.Distance(myTransform.position, vHomePos) >= guardDistance))
				uS.state = State.Idle;
		}
		else if (!(UnityEngine.Vector3.Distance(myTransform.position, vHomePos) <= (!cS.aggro ? guardDistance : uS.sensorDistance_max + guardDistance)))
		{
			if (cS.aggro)
			{
				AggroReset();
				uS.state = State.Home;
				NodeReset();
			}
			else
				StartCoroutine_Auto(IdleWait(1.0f + UnityEngine.Random.value * 3));
		}
	}
	public virtual void NodeCheck()
	{
		// Waiting units keep a null marker so IdleWait can see when one is assigned.
		if (behavior == Behavior.Turret || uS.state == State.Wait)
			return;
		uS.myMarker = uS.myNode;
		// The node counts as reached when nearer than closingDistance times closingCoeff; Evade
		// and Move keep their state so the next NodeReset picks another flanking point.
		if (!(UnityEngine.Vector3.Distance(uS.myMarker.position, myTransform.position) >= uS.closingDistance * closingCoeff))
		{
			if (!(uS.state == State.Evade) && !(uS.state == State.Move))
				uS.state = State.Idle;
			NodeReset();
		}
		else if (behavior == Behavior.Guard)
			HomeCheck();
	}
	public virtual void OffensiveCheck()
	{
		to_player = UnityEngine.Vector3.Distance(myTransform.position, Global.use._player.position);
		// Range has hysteresis: inside max it is set, beyond max + 1 it is cleared, and between
		// them the previous value stays, e.g. 6.5 with max 6. Locked units are always in range.
		if (behavior == Behavior.Locked)
			uS.inRange = true;
		else if (!(to_player <= uS.sensorDistance_max + 1.0f))
			uS.inRange = false;
		else if (!(to_player >= uS.sensorDistance_max))
			uS.inRange = true;
		// Melee craft descend to 0.7 when the player is inside sensor range.
		if (craft)
			if (!ranged)
				if (!(to_player >= uS.sensorDistance_max))
					uS.myHeight_goal = 0.7f;
				else
					uS.myHeight_goal = uS.myHeight_default;
		if (uS.inRange)
			SetOffence();
		else
		{
			if (cS.aggro)
				AggroReset();
			NodeCheck();
		}
	}
	/// <summary>
	/// Nothing happens on a tick while the player brain is inactive, unless the unit is heading
	/// home.
	/// </summary>
	public virtual System.Collections.IEnumerator HuntPlayer()
	{
		while (!gameObject.CompareTag("Corpse"))
		{
			yield return new UnityEngine.WaitForSeconds(huntPeriod);
			if (!(behavior == Behavior.Turret) && uS.state == State.Home)
				NodeCheck();
			else if (Global.use.plr_bS.isActive)
				OffensiveCheck();
		}
		yield break;
	}
	public virtual void EventCheck(GameEventType _type)
	{
		// Runs every event whose type matches, in array order.
		if (cS.events.Length == 0) return;
		cEvent[] events = cS.events;
		int count = events.Length;
		int n = 0;
		for (;n < count; ++n)
		{
			cEvent ev = events[n];
			if (ev.type == _type)
			{
				Global.use.OnEvent(cS, ev.action);
			}
		}
	}
	public virtual System.Collections.IEnumerator OnDeath(bool _killedByPlayer)
	{
		// The tag changes first so both hunt loops and other units see this one as dead before the
		// player's sensors refresh.
		gameObject.tag = "Corpse";
		if ((bool) Global.use._player) Global.use._player.GetComponent<BrainPlayer>().OnSensorUpdate();
		yield return null;
		// Spawned units notify their spawner; units without an owner call KillMe themselves.
		if ((bool) cS.owner) cS.owner.GetComponent<SpawnerInit>().OnChildDown();
		else uS.StartCoroutine_Auto(uS.KillMe(1.0f));
		if (cS.kamikazed == 0 && Common.tool.detailOn) Common.tesla.InitBolt(BoltStyle.Spark, myTransform.position, myTransform.position + myTransform.position.normalized
			* 7);
		yield return null;
		// Rewards need a player kill and a nonzero bonusQuota; the yields spread the work over
		// frames.
		if (_killedByPlayer)
			if (!(cS.bonusQuota == 0))
			{
				if (cS.cargo_cur != 0) Global.use.StartCoroutine_Auto(Global.use.Bonus(4, myTransform.position + myTransform.up * 0.25f));
				if ((bool) Global.use._player)
				{
					// Full kill credit and XP need unit level + 3 above the player's, e.g. unit 2
					// against player 5 gives 5 > 5, false, so only 0.25 credit.
					if (3 + cS.level > Global.use.plr_bS.cS.level)
					{
						Global.use.GainKill(1.0f);
						yield return null;
						Global.use.GainXP(myTransform, cS.level * UnityEngine.Mathf.Abs(cS.bonusQuota));
						yield return null;
						if (!(UnityEngine.Random.value > bonusChance)) Global.use.StartCoroutine_Auto(Global.use.Bonus(Global.use.GetBonusType(), myTransform.position + myTransform.up * 0.25f));
					}
					else
						Global.use.GainKill(0.25f);
				}
				yield return null;
				// A level of 0 counts as 1 for the bounty.
				Global.use.GainBounty((cS.level == 0 ? 1 : cS.level) * UnityEngine.Mathf.Abs(cS.bonusQuota));
			}
		EventCheck(GameEventType.OnDeath);
		yield break;
	}
	public virtual System.Collections.IEnumerator OnAim()
	{
		// Runs every physics step until the unit's transform is destroyed.
		while ((bool) myTransform)
		{
			if ((bool) uS.myTarget)
			{
				uS.vTargetPos = uS.myTarget.position + uS.myTarget.up * uS.target_offsetY;
				uS.tracking_cur = uS.trackingSpeed;
			}
			else
			{
				// Without a target the unit aims 5 units ahead and turns at half speed.
				uS.vTargetPos = myTransform.forward * 5 + myTransform.position;
				uS.tracking_cur = uS.trackingSpeed * 0.5f;
			}
			// Each freeze rank removes a quarter of tracking speed, e.g. rank 2 halves it.
			if (uS.freezed) uS.tracking_cur = uS.tracking_cur * (1 - 0.25f * uS.freeze_rank);
			yield return new UnityEngine.WaitForFixedUpdate();
		}
	}
	public virtual void Awake()
	{
		myTransform = transform;
		uS = (UnitInit) GetComponent(typeof(UnitInit));
		cS = (kb) GetComponent(typeof(kb));
		if (behavior == Behavior.Turret) uS.bMobile = false;
		else uS.bMobile = true;
		// Taken before a craft's random height is added below, so the home point uses the
		// unmodified default.
		vHomePos = myTransform.position + myTransform.up * uS.myHeight_default;
		// Harvesters need a cargo start of at least 1 before OnLevelUp copies it into cargo_max.
		if (behavior == Behavior.Harvester && cS.cargo_start == 0) cS.cargo_start = 1;
		if (craft) uS.myHeight_default = uS.myHeight_default + UnityEngine.Random.value;
		uS.myHeight_goal = uS.myHeight_default;
		uS.state = State.Idle;
	}
	public virtual System.Collections.IEnumerator Beacon(UnityEngine.Transform _t)
	{
		while ((bool) myTransform)
		{
			// Faces the camera every pass; when flashing, the sprite is black for 0.16 s per 0.38
			// s cycle, and no flash occurs while the game time scale is 0.
			_t.rotation = Common.@object._camera.rotation;
			if (beaconType == BeaconType.Flash && !(Common.tool.gameTimeScale == 0))
			{
				if (!(to_player >= uS.sensorDistance_max) && (bool) uS.myTarget)
					Common.sound.OnSound(39, 0.5f + 0.5f * UnityEngine.Random.value, myTransform.position);
				Common.tool.MeshColor(_t, UnityEngine.Color.black);
				yield return new UnityEngine.WaitForSeconds(0.16f);
				Common.tool.MeshColor(_t, UnityEngine.Color.white);
				_t.rotation = Common.@object._camera.rotation;
			}
			yield return new UnityEngine.WaitForSeconds(0.22f);
		}
		yield break;
	}
	public virtual System.Collections.IEnumerator CraftUp()
	{
		while ((bool) myTransform)
		{
			// Eases current height toward the goal at scaled-frame speed and stops adjusting
			// within 0.02.
			if (!(UnityEngine.Mathf.Abs(uS.myHeight_cur - uS.myHeight_goal) <= 0.02f))
				uS.myHeight_cur = UnityEngine.Mathf.Lerp(uS.myHeight_cur, uS.myHeight_goal,
				1.0f * Common.tool.gameTimeScale * UnityEngine.Time.deltaTime);
			yield return null;
		}
		yield break;
	}
	
	public virtual void Start()
	{
		huntPeriod = huntPeriod_default;
		cS.CommonInit();
		cS.animS.OnStart();
		OnLevelUp();
		uS.StartCoroutine_Auto(uS.StartInit());
		StartCoroutine_Auto(OnAim());
		if ((bool) uS.launcherPrefab)
		{
			uS.launcher = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(uS.launcherPrefab, cS.locatorGun.position, UnityEngine.Quaternion.identity);
			uS.launcher.transform.parent = cS.locatorGun;
			Global.use.ResetLocalTransform(uS.launcher.transform);
			lS = (WpnLauncher) uS.launcher.GetComponent(typeof(WpnLauncher));
			lS.myUnit = myTransform;
			lS.uS = uS;
		}
		if (!(beaconType == BeaconType.None))
		{
			UnityEngine.GameObject beaconObject = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(Global.use.spriteZ, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
			// Sprite parameters come from beaconParams x and y; z scales the sprite.
			Common.tool.MeshCustom(beaconObject.transform, new UnityEngine.Vector2(beaconParams.x * 0.125f, -beaconParams.y * 0.125f));
			beaconObject.transform.parent = myTransform;
			beaconObject.transform.localPosition = new UnityEngine.Vector3(0,
				(!craft ? cS.unitCenter
				: 0),
				0);
			beaconObject.transform.localScale = beaconObject.transform.localScale * beaconParams.z;
			StartCoroutine_Auto(Beacon(beaconObject.transform));
		}
		if (craft)
		{
			// Craft start low at 0.2 and rise through CraftUp; their size is doubled.
			uS.myHeight_cur = 0.2f;
			closingCoeff = 1.0f;
			cS.unitSize = cS.unitSize * 2.0f;
			StartCoroutine_Auto(CraftUp());
		}
		else
		{
			closingCoeff = 1.0f;
			uS.myHeight_cur = uS.myHeight_default;
		}
		uS.closingDistance = closingCoeff;
		if (!(behavior == Behavior.Turret))
		{
			// The node must exist before NodeReset, which writes its position.
			uS.myNode = (UnityEngine.Transform) UnityEngine.Object.Instantiate(Global.use.nodePrefab.transform, myTransform.position, myTransform.rotation);
			uS.myNode.parent = Global.use._markers.gameObject.transform;
			NodeReset();
			uS.myAnchor = (UnityEngine.Transform) UnityEngine.Object.Instantiate(Global.use.myAnchorPrefab, myTransform.position, myTransform.rotation);
			uS.myAnchor.parent = Global.use._anchors.gameObject.transform;
			// The anchor stays visible only when debugDraw is on.
			if (!Global.use.debugDraw) uS.myAnchor.renderer.enabled = false;
			uS.vDirection_evade = UnityEngine.Vector3.zero;
			uS.stayOnSurface = !craft;
		}
		if (behavior == Behavior.Harvester)
			StartCoroutine_Auto(HuntCollectables());
		else
			StartCoroutine_Auto(HuntPlayer());
		if (!(trailStyle == BoltStyle.None)) Common.tesla.InitTrail(trailStyle, myTransform, trailScale);
	}
	
	public virtual void Update()
	{
		if (!(behavior == Behavior.Turret)) uS.AnchorUpdate();
		uS.UnitUpdate();
		// The launcher fires only with a live target, attack permission and in-range state.
		if ((bool) lS && (bool) uS.myTarget && uS.bCanAttack && uS.inRange) lS.LauncherUpdate();
		dot = UnityEngine.Vector3.Dot(myTransform.position.normalized, Common.sound.myTransform.position.normalized);
		// Strict comparisons leave visibility unchanged when dot equals dotFactor exactly.
		if (uS.visible && !(dot >= dotFactor))
		{
			uS.visible = false;
			uS.smr.enabled = false;
		}
		else if (!uS.visible && !(dot <= dotFactor))
		{
			uS.visible = true;
			uS.smr.enabled = true;
		}
		// A dead target drops aggro on the next frame.
		if ((bool) uS.myTarget && uS.myTarget.CompareTag("Corpse")) AggroReset();
	}
	
}
